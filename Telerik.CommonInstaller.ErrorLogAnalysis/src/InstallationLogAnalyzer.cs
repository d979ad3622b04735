/*
 * Matches installation log text against error categories read from an XML file in the assembly's
 * directory. The shared Instance reads and deserializes that file on first access, while the
 * constructor also accepts a ready list. Each public getter runs the same first-match search and
 * returns one field of the matched category, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using Telerik.CommonInstaller.ErrorLogAnalysis.DataModels;

namespace Telerik.CommonInstaller.ErrorLogAnalysis
{
	public class InstallationLogAnalyzer
	{
		private static readonly string errorCategoriesFile = @"Resources\ErrorCategories.xml";

		// Fields
		private IList<ErrorCategory> errorCategories;
		private static InstallationLogAnalyzer instance;

		public virtual string GetErrorOverview(string logFileContent)
		{
			ErrorCategory category = this.GetErrorCategory(logFileContent);
			if (category == null)
			{
				return null;
			}
			return category.ErrorOverview;
		}
		public virtual string GetSolution(string logFileContent)
		{
			ErrorCategory category = this.GetErrorCategory(logFileContent);
			if (category == null)
			{
				return null;
			}
			return category.Solution;
		}

		/// <summary>
		/// Name of the first category whose error strings occur in the log, or null when none does.
		/// </summary>
		public virtual string GetErrorCategoryName(string logFileContent)
		{
			ErrorCategory category = this.GetErrorCategory(logFileContent);
			if (category == null)
			{
				return null;
			}
			return category.Name;
		}

		public InstallationLogAnalyzer(IList<ErrorCategory> errorCategories)
		{
			this.errorCategories = errorCategories;
		}

		/// <summary>
		/// Categories are checked in list order, and each category's strings in their order, so the
		/// XML order sets priority: a log that contains strings of two categories yields the one
		/// listed first. Contains is ordinal and case-sensitive, and an empty search string matches
		/// any log.
		/// </summary>
		private ErrorCategory GetErrorCategory(string error)
		{
			// iterate over all the error categories and look for a match
			foreach (ErrorCategory category in this.errorCategories)
			{
				foreach (string errorString in category.ErrorStrings)
				{
					if (error.Contains(errorString))
					{
						return category;
					}
				}
			}
			return null;
		}

		public static InstallationLogAnalyzer Instance
		{
			get
			{
				// Built once and reused; if reading the file throws, instance stays null and the
				// next access tries again.
				if (instance == null)
				{
					instance = CreateErrorReportAnalyzer();
				}
				return instance;
			}
		}

		private static InstallationLogAnalyzer CreateErrorReportAnalyzer()
		{
			string assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string configFilePath = System.IO.Path.Combine(assemblyPath, errorCategoriesFile);

			using (FileStream fileStream = File.OpenRead(configFilePath))
			{
				XmlTextReader reader = new XmlTextReader(fileStream);
				// Stops the reader from resolving external resources such as DTDs.
				reader.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(typeof(ErrorClassifier));
				ErrorClassifier errorClassifier = (ErrorClassifier)serializer.Deserialize(reader);
				List<ErrorCategory> errorCategories = errorClassifier.ErrorCategories;

				return new InstallationLogAnalyzer(errorCategories: errorCategories);
			}
		}
	}
}
