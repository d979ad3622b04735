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

        [Fact]
        public void NamesTheCategoryOfAnMsiLog()
        {
            var directory = Path.Combine(Path.GetTempPath(), "ErrorLogAnalysis-" + Guid.NewGuid());
            Directory.CreateDirectory(directory);
            try
            {
                var categoriesPath = Path.Combine(directory, "ErrorCategories.xml");
                var logPath = Path.Combine(directory, "msi_log.log");
                File.WriteAllText(categoriesPath, Categories);
                File.WriteAllText(logPath,
                    "=== Verbose logging started: 1/2/2024  10:00:00  Build type: SHIP UNICODE 5.00.10011.00 ===\r\n" +
                    "MSI (s) (A0:B4) [10:00:05:120]: Product: Sample -- Error 1335. The cabinet file 'Data1.cab' required for this installation is corrupt and cannot be used.\r\n" +
                    "MSI (s) (A0:B4) [10:00:05:130]: Product: Sample -- Installation failed.\r\n");
                var analyzer = new InstallationLogAnalyzer(ReadCategories(categoriesPath).ErrorCategories);
                var log = File.ReadAllText(logPath);

                Assert.Equal("DiskFull", analyzer.GetErrorCategoryName(log));
                Assert.Equal("The disk is full.", analyzer.GetErrorOverview(log));
                Assert.Equal("Free some space, then try again.", analyzer.GetSolution(log));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Theory]
        [InlineData("Error 1335. disk full, then Error 1618. busy", "InstallerBusy")]
        [InlineData("Action ended: InstallFinalize. Return value 1.", null)]
        public void TheFirstMatchingCategoryWinsAndNoMatchGivesNull(string log, string expectedName)
        {
            var analyzer = new InstallationLogAnalyzer(((ErrorClassifier)new XmlSerializer(typeof(ErrorClassifier)).Deserialize(new StringReader(Categories))).ErrorCategories);

            Assert.Equal(expectedName, analyzer.GetErrorCategoryName(log));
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
