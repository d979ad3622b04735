/*
 * Data model that XmlSerializer fills from an XML document whose root element is ErrorClassifier.
 * Each category pairs search strings for logs with an overview and a solution text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ErrorLogAnalysis.DataModels
{
    public class ErrorCategory
    {
        // properties
        public string Name { get; set; }
        
        /// <summary>
        /// Substrings looked for in log text; a match on any one of them selects the category.
        /// </summary>
        public List<string> ErrorStrings { get; set; }

        public string ErrorOverview { get; set; }

        public string Solution { get; set; }
    }

    [XmlRoot("ErrorClassifier")]
    public class ErrorClassifier
    {
        public List<ErrorCategory> ErrorCategories { get; set; }
    }
}
