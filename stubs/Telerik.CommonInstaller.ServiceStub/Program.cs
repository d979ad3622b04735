// Stand-in for the vendor's web services that the installer talks to (the SOAP
// ProductVersionService, the REST downloads API, the token issuer, tracking and metrics, the
// configuration files and the installer file storage): one small server bound to 127.0.0.1. It
// answers from a catalogue folder and from what clients send it, and records every call.
//
// Start:  mono Telerik.CommonInstaller.ServiceStub.exe --catalogue <folder> [--records <folder>] [--port <port>]
//         (records default to ./records, the port to 8733, the one in DataAccess's ProductVersionService.config)
//
// Routes, under http://127.0.0.1:<port>/ (the base of downloads_service_base_endpoint and
// tracking_service_base_endpoint):
//   POST ProductVersionService.svc           SOAP 1.1 (BasicHttpBinding), contract IProductVersionService
//   POST oauth/token, oauth/federation/token the token issuer: Basic client credentials (ClientId and
//                                            ClientSecret of the catalogue); grants client_credentials,
//                                            password, refresh_token; 400 for a wrong user, password or
//                                            refresh token. Answers access_token/refresh_token and
//                                            AccessToken/RefreshToken.
//   POST runtime/v1/users                    sign-up (pending account); 409 when the e-mail is taken
//   GET  runtime/v1/info/{code}              the collection: {Code, Name, Items, ActivationEmailTemplates, AdditionalInfo}
//   GET  runtime/v1/public?productCodes=[..]                  free and trial releases, newest first (no token)
//   GET  runtime/v1/public/files?releaseids=[..]&tags=[..]    their files (no token)
//   GET  runtime/v1/licensed?productCodes=[..]&tags=[..]      purchased releases the user is licensed for, with files
//   GET  runtime/v1/files/{hash}/link?filename=..[&protocol=http]
//                                            302 to files/{hash}/{name}?ticket=..; 403 for a purchased
//                                            release the user is not licensed for. {hash} may instead be
//                                            a configuration file name (e.g. InstallerInfoRepository):
//                                            302 to config/{name}.xml.
//   POST runtime/v1/licenses                 {releaseId, usage}: always 403 (no licence server)
//   POST tracking/v1/events, metrics/v1/events, metrics/v1/events/errors
//                                            gzip or plain JSON, decompressed and recorded
//   GET  config/{name}                       the catalogue's config/{name} (no token)
//   GET  amazonDotTest.gif                   the storage probe of storage_test_endpoint: 200, empty (no token)
//   GET  files/{hash}/{name}?ticket=..       the file for a ticket that the link route or the SOAP
//                                            service issued (or a "ticket" cookie); HEAD and one byte
//                                            range (Range: bytes=a-b, a-, -n) give 206 / 416.
// The runtime, tracking and metrics routes but public and public/files need a Bearer token from
// the issuer (401 otherwise).
//
// Catalogue folder:
//   catalogue.json  {
//     "ClientId": "..", "ClientSecret": "..",
//     "Collections": [{"Id": 1, "Code": "..", "Name": "..", "ActivationEmailTemplates": [".."],
//                      "AdditionalInfo": {..}, "Products": ["<product code>", ..]}],
//     "Products": [{"ProductId": 1, "ProductCode": "..", "Name": "..", "Type": "New", "Selected": true,
//                   "Tags": ["NewDownloadSystem"], "SuggestedProductCodes": [], "AdditionalInfo": {"ProductGroup": "..", ..}}],
//     "Releases": [{"ReleaseId": "<guid>", "ProductCode": "..", "Version": "2024.1.115",
//                   "DevelopmentStage": "Stable"|"Beta", "ReleaseDate": "2024-01-15",
//                   "DownloadType": "Free"|"Trial"|"Purchased", "DownloadOptionId": "<guid>",
//                   "Files": [{"Id": "<guid>", "ProductFileId": 11, "Name": "<file in files/>",
//                              "Tags": ["msi"], "UserData": "<Msi .../> (the MSI metadata XML)"}]}],
//     "Users": [{"Email": "..", "Password": "..", "FirstName": "..", "LastName": "..", "ClientId": 1,
//                "Status": "Activated"|"Pending"|"Deactivated",
//                "Licenses": [{"ProductCode": "..", "SubscriptionExpires": "2030-01-01"}]}]
//   }
//   files/   the installer files (their Size and Hash, the SHA-1 in hex, are taken from the bytes)
//   config/  the configuration files (InstallerInfoRepository.xml, ErrorCategories.xml, ...)
// A purchased release goes only to a user with a licence for its product whose subscription had
// not ended by the release date; the sample catalogue gives no user a licence. The licence server
// is not rebuilt: a licence request (SOAP CreateLicenseFromInstaller, REST licenses) is always refused.
//
// Records: <records>/records.jsonl, one JSON object a line: {"Time", "Kind", "Data"}. Kind is the
// SOAP operation's name (Data: its arguments, no passwords), or SignUp, ActivationEmail, Token,
// TrackingEvent, Metric, Error (Data: the posted JSON), FileLink, License, FileDownload.
using System;
using System.ServiceModel;
using System.Threading;
using Telerik.CommonInstaller.DataAccess;

namespace Telerik.CommonInstaller.ServiceStub
{
    /// <summary>
    /// The SOAP host and the HTTP routes on one port of 127.0.0.1.
    /// </summary>
    public class StubServer : IDisposable
    {
        public const int DefaultPort = 8733;

        private readonly ServiceState state;
        private readonly RestService restService;
        private ServiceHost serviceHost;

        public StubServer(string catalogueFolder, string recordsFolder, int port)
        {
            this.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
            this.state = new ServiceState(Catalogue.Load(catalogueFolder), recordsFolder, this.BaseAddress);
            this.restService = new RestService(this.state);
        }

        public Uri BaseAddress { get; private set; }

        public static void Main(string[] args)
        {
            string catalogue = null;
            string records = "records";
            int port = DefaultPort;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--catalogue":
                        catalogue = args[i + 1];
                        break;
                    case "--records":
                        records = args[i + 1];
                        break;
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                }
            }

            if (catalogue == null)
            {
                Console.Error.WriteLine("Usage: Telerik.CommonInstaller.ServiceStub.exe --catalogue <folder> [--records <folder>] [--port <port>]");
                Environment.Exit(2);
            }

            var server = new StubServer(catalogue, records, port);
            server.Start();
            Console.WriteLine("Listening on " + server.BaseAddress);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening; after Stop it starts again with the same users and tokens.
        /// </summary>
        public void Start()
        {
            var binding = new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact, MaxReceivedMessageSize = 4194304, MaxBufferSize = 4194304 };
            this.serviceHost = new ServiceHost(new ProductVersionService(this.state), new Uri(this.BaseAddress, "ProductVersionService.svc"));
            this.serviceHost.AddServiceEndpoint(typeof(IProductVersionService), binding, string.Empty);
            this.serviceHost.Open();
            this.restService.Start();
        }

        public void Stop()
        {
            this.restService.Stop();
            this.serviceHost.Abort();
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
