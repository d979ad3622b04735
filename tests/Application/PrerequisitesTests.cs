/*
 * Works out which prerequisites of a package are missing, split into those that can be installed
 * and those that are blocked. It also works out a package's blocking issues and their short
 * description. Installed state comes from the catalogue's installed table, and applicability and
 * blocking come from the Present and Missing conditions. The first test gives the main package one
 * prerequisite for each case. The second checks the order and wording of issue texts.
 */
using System;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// Missing prerequisites and the issues that block a package, worked out from what the
    /// Windows Installer stand-in and the registry say is installed.
    /// </summary>
    [Collection("Install engine")]
    public class PrerequisitesTests : IDisposable
    {
        /// <summary>
        /// A fresh catalogue for each test, so installs made by one test do not reach another.
        /// </summary>
        private readonly TestCatalogue catalogue = new TestCatalogue();

        public void Dispose()
        {
            this.catalogue.Dispose();
        }

        [Fact]
        public void MissingPrerequisitesAreTheApplicableOnesNotInstalledWithTheirOwnFirst()
        {
            var runtime = TestCatalogue.Package(TestCatalogue.Msi("runtime"));
            var installedRuntime = TestCatalogue.Msi("installedRuntime");
            // Only installedRuntime is put into the installed table, so its prerequisite is left
            // out of the missing list.
            this.catalogue.Install(installedRuntime);
            var sdk = TestCatalogue.Package(TestCatalogue.Msi("sdk"));
            var toolsInstaller = TestCatalogue.Msi("tools");
            toolsInstaller.Prerequisites.Add(TestCatalogue.Prerequisite(sdk));
            var tools = TestCatalogue.Package(toolsInstaller);
            var blockedInstaller = TestCatalogue.Msi("blocked");
            blockedInstaller.BlockingCondition = this.catalogue.Present;
            var optionalInstaller = TestCatalogue.Msi("optional");
            optionalInstaller.RequiredCondition = this.catalogue.Missing;
            var blocked = TestCatalogue.Package(blockedInstaller);

            var main = TestCatalogue.Msi("main");
            main.Prerequisites.Add(TestCatalogue.Prerequisite(runtime));
            main.Prerequisites.Add(TestCatalogue.Prerequisite(TestCatalogue.Package(installedRuntime)));
            // The prerequisite's own condition is Missing, which does not hold, so it does not
            // apply and is in neither list.
            main.Prerequisites.Add(TestCatalogue.Prerequisite(TestCatalogue.Package(TestCatalogue.Msi("notApplicable")), this.catalogue.Missing));
            // The Present condition holds, so tools applies, and its own prerequisite sdk is
            // checked along with it.
            main.Prerequisites.Add(TestCatalogue.Prerequisite(tools, this.catalogue.Present));
            main.Prerequisites.Add(TestCatalogue.Prerequisite(blocked));
            // This non-critical prerequisite appears in neither list, although its package's
            // required condition fails.
            main.Prerequisites.Add(TestCatalogue.Prerequisite(TestCatalogue.Package(optionalInstaller), critical: false));
            var other = TestCatalogue.Msi("other");
            other.Prerequisites.Add(TestCatalogue.Prerequisite(runtime));
            var helper = new PrerequisitesHelper();

            // The order is runtime, sdk, tools: prerequisites in their declared order, with a
            // nested one such as sdk placed before the package that needs it.
            Assert.Equal(new[] { runtime, sdk, tools }, helper.GetMissingNotBlockedPrerequisites(TestCatalogue.Package(main)));
            // Only the package whose blocking condition holds goes to the blocked list.
            Assert.Equal(new[] { blocked }, helper.GetMissingBlockedPrerequisites(TestCatalogue.Package(main)));
            // Over several packages, runtime is needed by both main and other but is listed once.
            Assert.Equal(new[] { runtime, sdk, tools }, helper.GetMissingNotBlockedPrerequisites(new[] { TestCatalogue.Package(main), TestCatalogue.Package(other) }));
        }

        [Fact]
        public void BlockingIssuesNameIncompatibleSoftwareBeforeWhatIsRequired()
        {
            var checker = new PackageBlockingIssuesChecker(new PrerequisitesHelper());
            var incompatible = TestCatalogue.Msi("incompatible");
            incompatible.BlockingCondition = this.catalogue.Present;
            incompatible.RequiredCondition = this.catalogue.Missing;
            var runtime = TestCatalogue.Msi("runtime");
            runtime.BlockingCondition = this.catalogue.Present;
            var needsRuntime = TestCatalogue.Msi("needsRuntime");
            needsRuntime.Prerequisites.Add(TestCatalogue.Prerequisite(TestCatalogue.Package(runtime)));
            var clean = TestCatalogue.Msi("clean");
            clean.BlockingCondition = this.catalogue.Missing;
            clean.RequiredCondition = this.catalogue.Present;

            // The package has both a holding blocking condition and a failed required one. The
            // incompatible-software text comes first, then "Requires missing."
            Assert.Equal(new[] { "Incompatible software installed: present.", "Requires missing." }, checker.GetPackageBlockingIssues(TestCatalogue.Package(incompatible)));
            Assert.Equal("INCOMPATIBLE SOFTWARE INSTALLED", checker.GetBlockingIssuesShortDescription(TestCatalogue.Package(incompatible)));
            // The package itself has no conditions, but its prerequisite is blocked, which gives
            // "Requires runtime." named after that prerequisite.
            Assert.Equal(new[] { "Requires runtime." }, checker.GetPackageBlockingIssues(TestCatalogue.Package(needsRuntime)));
            Assert.Equal("ADDITIONAL SOFTWARE REQUIRED", checker.GetBlockingIssuesShortDescription(TestCatalogue.Package(needsRuntime)));
            // The blocking condition does not hold and the required one does, so there are no
            // issues, and the short description is the empty string.
            Assert.Empty(checker.GetPackageBlockingIssues(TestCatalogue.Package(clean)));
            Assert.Equal(string.Empty, checker.GetBlockingIssuesShortDescription(TestCatalogue.Package(clean)));
        }
    }
}
