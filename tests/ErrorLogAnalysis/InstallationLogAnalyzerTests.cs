using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Telerik.CommonInstaller.ErrorLogAnalysis;
using Telerik.CommonInstaller.ErrorLogAnalysis.DataModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.ErrorLogAnalysis
{
    public class InstallationLogAnalyzerTests
    {
        private const string Categories = @"<ErrorClassifier>
  <ErrorCategories>
    <ErrorCategory>
      <Name>InstallerBusy</Name>
      <ErrorStrings><string>Error 1500.</string><string>Error 1618.</string></ErrorStrings>
      <ErrorOverview>Another installation is in progress.</ErrorOverview>
      <Solution>Wait for it to finish, then try again.</Solution>
    </ErrorCategory>
    <ErrorCategory>
      <Name>DiskFull</Name>
      <ErrorStrings><string>Error 1335.</string></ErrorStrings>
      <ErrorOverview>The disk is full.</ErrorOverview>
      <Solution>Free some space, then try again.</Solution>
    </ErrorCategory>
  </ErrorCategories>
</ErrorClassifier>";

        /// <summary>
        /// An MSI log against the categories file, read the way the configuration service reads
        /// its local copy: the first category whose string the log holds wins, and a log with none
        /// of them has no category.
        /// </summary>
        [Fact]
        public void TheFirstMatchingCategoryNamesTheLogWithItsOverviewAndSolutionAndNoMatchGivesNull()
        {
            var directory = Path.Combine(Path.GetTempPath(), "ErrorLogAnalysis-" + Guid.NewGuid());
            Directory.CreateDirectory(directory);
            try
            {
                var categoriesPath = Path.Combine(directory, "ErrorCategories.xml");
                File.WriteAllText(categoriesPath, Categories);
                var analyzer = new InstallationLogAnalyzer(ReadCategories(categoriesPath).ErrorCategories);
                var log =
                    "=== Verbose logging started: 1/2/2024  10:00:00  Build type: SHIP UNICODE 5.00.10011.00 ===\r\n" +
                    "MSI (s) (A0:B4) [10:00:05:120]: Product: Sample -- Error 1335. The cabinet file 'Data1.cab' required for this installation is corrupt and cannot be used.\r\n" +
                    "MSI (s) (A0:B4) [10:00:05:130]: Product: Sample -- Installation failed.\r\n";

                Assert.Equal("DiskFull", analyzer.GetErrorCategoryName(log));
                Assert.Equal("The disk is full.", analyzer.GetErrorOverview(log));
                Assert.Equal("Free some space, then try again.", analyzer.GetSolution(log));
                Assert.Equal("InstallerBusy", analyzer.GetErrorCategoryName(log + "MSI (s) (A0:B4) [10:00:06:000]: Error 1618. Another installation is in progress.\r\n"));
                Assert.Null(analyzer.GetErrorCategoryName("Action ended: InstallFinalize. Return value 1."));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Reads the categories file the way the configuration service reads its local copy.
        /// </summary>
        private static ErrorClassifier ReadCategories(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
            {
                return (ErrorClassifier)new XmlSerializer(typeof(ErrorClassifier)).Deserialize(reader);
            }
        }
    }
}
