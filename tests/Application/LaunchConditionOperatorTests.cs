/*
 * Checks that a product version's blocking issues depend on its package policy. Under Latest, one
 * blocked package blocks the whole product. Under Informative, the product is blocked only when
 * every package is, and each distinct issue text is listed once. Packages are blocked through the
 * catalogue's Present and Missing conditions. Present is used as a blocking condition and Missing
 * as a required one.
 */
using System;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// Whether a product version can be installed, by its package policy: every package must be
    /// free of blocking issues, or, informative, any one of them.
    /// </summary>
    [Collection("Install engine")]
    public class LaunchConditionOperatorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own catalogue,
        /// and Dispose releases it afterwards.
        /// </summary>
        private readonly TestCatalogue catalogue = new TestCatalogue();

        public void Dispose()
        {
            this.catalogue.Dispose();
        }

        /// <summary>
        /// Only the second of the two packages is blocked. Latest therefore reports the product as
        /// blocked, and Informative does not, because the "clean" package is free of issues.
        /// </summary>
        [Theory]
        [InlineData(PackagePolicy.Latest, true)]
        [InlineData(PackagePolicy.Informative, false)]
        public void OnePackageWithIssuesBlocksUnlessThePolicyIsInformative(PackagePolicy packagePolicy, bool blocked)
        {
            var incompatible = TestCatalogue.Msi("incompatible");
            // A blocking condition that holds blocks the package, and its issue text carries the
            // condition's name, as in "Incompatible software installed: present."
            incompatible.BlockingCondition = this.catalogue.Present;
            var product = TestCatalogue.Product("P", DateTime.Today, packagePolicy, TestCatalogue.Package(TestCatalogue.Msi("clean")), TestCatalogue.Package(incompatible));

            Assert.Equal(blocked, product.HasInstallationBlockingIssues);
            // When the policy does not block, the issue list is empty rather than null.
            Assert.Equal(blocked ? new[] { "Incompatible software installed: present." } : new string[0], product.GetInstallationBlockingIssues());
            // The short description is asserted for both cases, so it names the blocking kind even
            // when the Informative policy does not block.
            Assert.Equal("INCOMPATIBLE SOFTWARE INSTALLED", product.BlockingIssuesShortDescription);
        }

        [Fact]
        public void InformativeProductWithEveryPackageBlockedListsEachIssueOnce()
        {
            var first = TestCatalogue.Msi("first");
            first.RequiredCondition = this.catalogue.Missing;
            var second = TestCatalogue.Msi("second");
            second.RequiredCondition = this.catalogue.Missing;
            // The operator is built straight from install info, policy and checker, without a
            // ProductVersion around it.
            var checker = new PackageBlockingIssuesChecker(new PrerequisitesHelper());
            var launchConditions = new LaunchConditionOperator(new ProductInstallInfo(new[] { TestCatalogue.Package(first), TestCatalogue.Package(second) }), PackagePolicy.Informative, checker);

            // Both packages give the same text "Requires missing.", and it appears once.
            // Informative blocks here because no package is free.
            Assert.Equal(new[] { "Requires missing." }, launchConditions.GetInstallationBlockingIssues());
            Assert.True(launchConditions.CheckHasInstallationBlockingIssues());
        }
    }
}
