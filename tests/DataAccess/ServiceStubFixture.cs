extern alias stub;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using stub::Telerik.CommonInstaller.ServiceStub;
using Telerik.CommonInstaller.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.DataAccess
{
    /// <summary>
    /// One stand-in server on the port of DataAccess's embedded config (8733), answering from a catalogue
    /// written to a temp folder, shared by the tests of one collection, which run one at a time.
    /// </summary>
    public sealed class ServiceStubFixture : IDisposable
    {
        public const string CollectionCode = "DATAACCESS";

        private const string CatalogueJson = @"{
  'ClientId': 'web-installer', 'ClientSecret': 'web-installer-secret',
  'Collections': [{ 'Id': 7, 'Code': 'DATAACCESS', 'Name': 'Data Access Collection', 'ActivationEmailTemplates': ['Activation'], 'Products': ['TOOLKIT'] }],
  'Products': [{ 'ProductId': 70, 'ProductCode': 'TOOLKIT', 'Name': 'Toolkit', 'Type': 'New', 'Tags': ['NewDownloadSystem'], 'AdditionalInfo': { 'ProductGroup': 'UI' } }],
  'Releases': [
    { 'ReleaseId': '7a000000-0000-0000-0000-000000000001', 'ProductCode': 'TOOLKIT', 'Version': '2024.1.1', 'DevelopmentStage': 'Stable', 'ReleaseDate': '2024-01-01',
      'DownloadType': 'Trial', 'DownloadOptionId': '7b000000-0000-0000-0000-000000000001',
      'Files': [{ 'Id': '7c000000-0000-0000-0000-000000000001', 'ProductFileId': 71, 'Name': 'Toolkit_Trial.msi', 'Tags': ['msi'] }] }],
  'Users': []
}";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "dataaccess-" + Guid.NewGuid().ToString("N"));

        public ServiceStubFixture()
        {
            Directory.CreateDirectory(Path.Combine(this.folder, "files"));
            File.WriteAllText(Path.Combine(this.folder, "files", "Toolkit_Trial.msi"), "trial package");
            File.WriteAllText(Path.Combine(this.folder, "catalogue.json"), CatalogueJson);
            this.Server = new StubServer(this.folder, Path.Combine(this.folder, "records"), StubServer.DefaultPort);
            this.Server.Start();
            ProductVersionServiceWrapper.InitializeService("Tests");
        }

        public StubServer Server { get; private set; }

        /// <summary>
        /// The Data of every record of the kind that the server has written so far.
        /// </summary>
        public JObject[] Records(string kind)
        {
            string text;
            using (var stream = new FileStream(Path.Combine(this.folder, "records", "records.jsonl"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return text.Split('\n').Select(line => line.TrimEnd('\r')).Where(line => line.EndsWith("}"))
                .Select(line => JObject.Parse(line)).Where(r => (string)r["Kind"] == kind).Select(r => (JObject)r["Data"]).ToArray();
        }

        /// <summary>
        /// Waits up to ten seconds for a record of the kind that matches (for calls sent in the
        /// background), and returns it.
        /// </summary>
        public JObject WaitForRecord(string kind, Func<JObject, bool> match)
        {
            var watch = Stopwatch.StartNew();
            JObject record;
            while ((record = this.Records(kind).FirstOrDefault(match)) == null && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(50);
            }

            Assert.NotNull(record);
            return record;
        }

        public void Dispose()
        {
            this.Server.Dispose();
            Directory.Delete(this.folder, true);
        }
    }

    [CollectionDefinition(Name)]
    public class ServiceStubCollection : ICollectionFixture<ServiceStubFixture>
    {
        public const string Name = "Stand-in web services on port 8733";
    }
}
