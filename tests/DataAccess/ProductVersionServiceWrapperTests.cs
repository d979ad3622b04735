/*
 * Calls the ProductVersionServiceWrapper singleton, which the collection's ServiceStubFixture
 * initializes once. Each test checks both the return values and the records the local server
 * writes. One test walks a session from start to end. The other reads the collection, the public
 * releases and a file's download location, then fetches that file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataModels;
using Telerik.WebSite.Data;
using Telerik.WebSite.DataContracts;
using Xunit;

namespace Telerik.CommonInstaller.Tests.DataAccess
{
    /// <summary>
    /// The jobs of DataAccess's ProductVersionServiceWrapper against the stand-in web services.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class ProductVersionServiceWrapperTests
    {
        private const string CollectionCode = ServiceStubFixture.CollectionCode;
        private readonly ServiceStubFixture services;
        private readonly ProductVersionServiceWrapper wrapper;

        public ProductVersionServiceWrapperTests(ServiceStubFixture services)
        {
            this.services = services;
            this.wrapper = ProductVersionServiceWrapper.Instance;
        }

        [Fact]
        public void SessionStartsAndEnds()
        {
            Guid sessionId = Guid.NewGuid();
            Guid machineGuid = Guid.NewGuid();

            this.wrapper.StartApplicationSession(sessionId, CollectionCode, machineGuid);
            DownloadsInstallerInfo info = this.wrapper.GetInstallerCollectionNew(CollectionCode);
            this.wrapper.LogSessionStartAsync(sessionId, info, machineGuid, "thumbprint");
            this.wrapper.EndApplicationSession(InstallerEndReasonType.Success);
            this.wrapper.LogSessionEnd("Successful");

            // 7 is the Id that the fixture's catalogue gives the DATAACCESS collection.
            Assert.Equal(7, this.wrapper.InstallerCollectionId);
            Assert.Contains(this.services.Records("LogSessionStart"), r => (Guid)r["SessionGuid"] == sessionId && (Guid)r["MachineGuid"] == machineGuid && (string)r["CollectionCode"] == CollectionCode);
            Assert.Contains(this.services.Records("LogSessionEnd"), r => (Guid)r["SessionGuid"] == sessionId && (string)r["EndReason"] == "Success");
            // LogSessionStartAsync sends the SessionStart tracking event in the background, so the
            // test polls for it for up to ten seconds instead of reading the records once.
            var start = this.services.WaitForRecord("TrackingEvent", r => (string)r["Type"] == "SessionStart" && (Guid)r["SessionId"] == sessionId);
            var product = start["Data"]["InstallerConfiguration"]["Items"].Single();
            Assert.Equal("TOOLKIT", (string)product["ProductCode"]);
            // The catalogue gives TOOLKIT an AdditionalInfo object, yet the session-start data is
            // expected to carry null there.
            Assert.Null(product["AdditionalInfo"]);
            // Status is the string given to LogSessionEnd, while the EndReason of the
            // LogSessionEnd record is the name of the enum value given to EndApplicationSession.
            Assert.Contains(this.services.Records("TrackingEvent"), r => (string)r["Type"] == "SessionEnd" && (Guid)r["SessionId"] == sessionId && (string)r["Data"]["Status"] == "Successful");
        }

        [Fact]
        public void CollectionAndPublicReleasesComeBack()
        {
            var legacyCollection = this.wrapper.GetInstallerCollection(CollectionCode);
            DownloadsInstallerInfo info = this.wrapper.GetInstallerCollectionNew(CollectionCode);
            Release release = this.wrapper.GetPublicDownloads(new[] { "TOOLKIT" }).Single();
            DownloadFile file = release.Files.Single();
            // The download option is built from the release and the file that GetPublicDownloads
            // returned.
            string location = this.wrapper.GetFileLocation(new DownloadOptionFile { Hash = file.Hash, Name = file.Name, FileId = file.Id, ReleaseId = release.ReleaseId });

            Assert.Equal("Data Access Collection", legacyCollection.CollectionPublicName);
            Assert.Equal("TOOLKIT", legacyCollection.Products.Single().ProductCode);
            Assert.Equal(new[] { "TOOLKIT" }, info.Items.Select(p => p.ProductCode));
            Assert.Equal("Trial", release.DownloadType);
            Assert.Equal("Toolkit_Trial.msi", file.Name);
            using (var client = new WebClient())
            {
                // The location must be a URL the server serves, returning the text the fixture
                // wrote into Toolkit_Trial.msi.
                Assert.Equal("trial package", client.DownloadString(location));
            }

            Assert.True(this.wrapper.CanAccessAmazon);
        }
    }
}
