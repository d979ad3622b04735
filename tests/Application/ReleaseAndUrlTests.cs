/*
 * Checks two helpers that need no catalogue. ReleaseMerger joins public and purchased releases by
 * release id, with purchased ones taking precedence. InstallFinishedUrlBuilder packs product
 * codes, versions and licence types into one escaped query parameter and appends the client id
 * only when one is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Xunit;
using LicenseType = Telerik.CommonInstaller.Application.DataModel.LicenseType;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// The merge of public and purchased releases, and the thank-you page address built after an
    /// installation.
    /// </summary>
    public class ReleaseAndUrlTests
    {
        [Fact]
        public void MergedReleasesHoldEachReleaseOncePurchasedFirst()
        {
            var shared = Guid.NewGuid();
            var purchased = new[] { new Release { ReleaseId = shared, DownloadType = "Purchased" } };
            // The second public release shares its id with the purchased one, so it must be
            // dropped from the merge.
            var publicReleases = new[] { new Release { ReleaseId = Guid.NewGuid(), DownloadType = "Free" }, new Release { ReleaseId = shared, DownloadType = "Trial" } };

            var merged = ReleaseMerger.Merge(publicReleases, purchased).ToArray();

            // Purchased releases come first, followed by public releases whose ids are not already
            // present. The Trial copy of the shared id is gone.
            Assert.Equal(new[] { purchased[0], publicReleases[0] }, merged);
            // The merged entry is the purchased instance itself, not just an equal release.
            Assert.Same(purchased[0], merged[0]);
        }

        [Fact]
        public void ThankYouPageGetsTheProductsVersionsLicencesSourceAndClient()
        {
            var products = new List<InstallFinishedUrlBuilder.ProductVersion>
            {
                new InstallFinishedUrlBuilder.ProductVersion { ProductCode = "UI", Version = "2024.1", License = LicenseType.Trial },
                new InstallFinishedUrlBuilder.ProductVersion { ProductCode = "TOOLS", Version = "1.0", License = LicenseType.Free },
                new InstallFinishedUrlBuilder.ProductVersion { ProductCode = "REP", Version = "18.2", License = LicenseType.Purchase }
            };

            var url = InstallFinishedUrlBuilder.BuildUrl("https://127.0.0.1/thank-you", products, 42);
            var withoutClient = InstallFinishedUrlBuilder.BuildUrl("https://127.0.0.1/thank-you", products, null);

            // Values are joined with "^.," in product order. Licence types appear as numbers, here
            // Trial 1, Purchase 2 and Free 3, followed by cfg=tests and the client id. The whole
            // query is escaped into the p parameter.
            Assert.Equal("https://127.0.0.1/thank-you?p=" + Uri.EscapeDataString("code=UI^.,TOOLS^.,REP&version=2024.1^.,1.0^.,18.2&lt=1^.,3^.,2&cfg=tests&a=42"), url);
            // With a null client, "&a=42" is left out. Escaped, it is "%26a%3D42", nine
            // characters, so the url without its last nine characters must match.
            Assert.Equal(url.Substring(0, url.Length - Uri.EscapeDataString("&a=42").Length), withoutClient);
            // An empty base address is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => InstallFinishedUrlBuilder.BuildUrl(string.Empty, products, 42));
        }
    }
}
