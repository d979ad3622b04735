/*
 * Describes a Windows Installer package read from XML and turns the serialized strings into typed
 * values when they are read. Version is parsed from VersionString on every read. UpgradeStrategy
 * is parsed from UpgradeStrategyString and falls back to SingleVersionInstalled. DetectionInfo is
 * built once from ProductCode. AdditionalParameters is parsed when AdditionalParametersString is
 * set, so the dictionary reflects the last string assigned.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.Detection;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Xml;

namespace Telerik.CommonInstaller.DataModels
{
    public class MsiInstallerInfo : InstallerInfo, IMsiInstallerInfo
    {
       private DetectionInfoBase detectionInfo;
       /// <summary>
       /// Null until AdditionalParametersString is assigned; after that it holds an empty or filled
       /// dictionary.
       /// </summary>
       private IDictionary<string, string> additionalParameters;
       private string additionalParametersString;

       [XmlElement("Version")]
       public string VersionString
       {
           get;
           set;
       }

       [XmlIgnore]
       public Version Version
       {
           get
           {
               // A new Version is parsed on each read, and null or malformed text throws. For
               // example, "2.1.3" gives Major 2, Minor 1 and Build 3.
               return new Version(this.VersionString);
           }
       }

       [XmlAttribute]
       public Guid ProductCode
       {
           get;
           set;
       }

       /// <summary>
       /// Unlike ProductCode, this is written as an element, not an attribute.
       /// </summary>
       public Guid UpgradeCode
       {
           get;
           set;
       }

       public string Arguments
       {
           get;
           set;
       }

       /// <summary>
       /// Upgrade codes of other products whose installed versions this one takes the place of.
       /// </summary>
       [XmlArrayItem("UpgradeCode")]
       public List<Guid> RelatedInstallersUpgradeCodes
       {
           get;
           set;
       }

       public override DetectionInfoBase DetectionInfo
       {
           get
           {
               // Built from ProductCode on the first read and then cached, so a later change to
               // ProductCode is not reflected.
               if (this.detectionInfo == null)
               {
                   this.detectionInfo = new ProductCodeDetectionInfo()
                   {
                       ProductCode = this.ProductCode
                   };
               }

               return this.detectionInfo;
           }
       }

       [XmlElement("UpgradeStrategy")]
       public string UpgradeStrategyString
       {
           get;
           set;
       }

       [XmlIgnore]
       public UpgradeStrategy UpgradeStrategy
       {
           get
           {
               // Enum.Parse is case-sensitive and also accepts the alias names; for example,
               // "SimpleUpgrade" yields SingleVersionInstalled. An unknown name throws
               // ArgumentException.
               if (!string.IsNullOrEmpty(this.UpgradeStrategyString))
               {
                   return (UpgradeStrategy)Enum.Parse(typeof(UpgradeStrategy), this.UpgradeStrategyString);
               }

               // Covers both a missing element and an empty one.
               return UpgradeStrategy.SingleVersionInstalled;
           }
       }

       [XmlElement("AdditionalParameters")]
       public string AdditionalParametersString
       {
           get
           {
               return this.additionalParametersString;
           }

           set
           {
               this.additionalParametersString = value;
               // Parsing runs on every set, so invalid markup throws from the setter. During
               // deserialization, that surfaces as an error from XmlSerializer.
               this.additionalParameters = GetAdditionalParameters(value);
           }
       }

        /// <summary>
        /// Returns the dictionary built by the last AdditionalParametersString assignment, or null
        /// if none was made.
        /// </summary>
        public IDictionary<string, string> AdditionalParameters
        {
            get
            {
                return this.additionalParameters;
            }
        }

        /// <summary>
        /// Treats the text as a run of sibling XML elements and maps each element's name to its
        /// inner text. For example, "&lt;A&gt;1&lt;/A&gt;&lt;B&gt;x&lt;/B&gt;" gives A=1 and B=x.
        /// </summary>
        private static IDictionary<string, string> GetAdditionalParameters(string additionalParametersString)
        {
            var retVal = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(additionalParametersString))
            {
                return retVal;
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, external entities and DTD references are not fetched while
            // loading.
            document.XmlResolver = null;
            // Wrapping the text in one root lets several sibling elements parse as a single
            // document; text that is not well formed throws XmlException.
            document.LoadXml("<xmlRoot>" + additionalParametersString + "</xmlRoot>");
            // Each child is cast to XmlElement, so bare text or a comment between elements throws
            // InvalidCastException.
            foreach (XmlElement element in document.FirstChild.ChildNodes)
            {
                // Add throws ArgumentException on a repeated element name, so each name may appear
                // only once.
                retVal.Add(element.Name, element.InnerText);
            }

            return retVal;
        }

       /// <summary>
       /// Virtual, so a subclass can compute repair support instead of storing it.
       /// </summary>
       public virtual bool HasRepair
       {
           get;
           set;
       }
    }
}
