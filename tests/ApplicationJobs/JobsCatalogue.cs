/*
 * Builds and serves the JOBS catalogue for the job tests and restores everything afterwards. The
 * first Use writes the catalogue files, sets the environment variables that move per-user data
 * into Folder, and stops the shared fixture's server so its own can take the same port. It then
 * wires the configuration service and starts a JOBS session. Every later Use only clears the
 * installed table, the installer log and the detection cache. Dispose undoes the first Use in
 * reverse, deletes the saved sign-in values from the registry and removes Folder. Records and
 * WaitUntil let tests read what the server logged and poll for effects that arrive late.
 */
extern alias stub;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using stub::Telerik.CommonInstaller.ServiceStub;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Tests.DataAccess;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// The stand-in web services on a catalogue of these tests (collection JOBS: CORE on the new
    /// downloads path, LEGACY on the legacy mirrors with the prerequisite Runtime, BROKEN that the
    /// Windows Installer stand-in fails), run in place of the DataAccess tests' server on the same
    /// port, with the start's singletons joined as ApplicationBase joins them. The per-user folders
    /// (downloads, logs, the Windows Installer table, the single sign-on file) go to its folder.
    /// The folder and the catalogue are the same for every instance in a process, since the
    /// configuration the program reads once is cached.
    /// </summary>
    public sealed class JobsCatalogue : IDisposable
    {
        public const string CollectionCode = "JOBS";
        public const string UserEmail = "user@jobs.example";
        public const string UserPassword = "user-password";
        public const string PendingEmail = "pending@jobs.example";

        /// <summary>
        /// The GUID makes the folder unique per process. Being static, it is shared by every
        /// instance and by the static helpers.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "application-jobs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The registry key that the Vs2022 detection in the written configuration reads, unique
        /// per run through the folder's name.
        /// </summary>
        public static readonly string VisualStudioKey = @"Software\ApplicationJobs\" + Path.GetFileName(Folder);

        /// <summary>
        /// Registry values that Dispose removes from the current user's key, so sign-in state does
        /// not carry over to later runs.
        /// </summary>
        private static readonly string[] PersistedValues = { "AccessToken", "RefreshToken", "RegistrationAccessToken", "RegistrationRefreshToken", "RegistrationAccountMail", "RegistrationAccountToken" };
        /// <summary>
        /// Holds the values to set until the first Use. Afterwards it holds the previous values,
        /// and Dispose writes them back. A previous value of null deletes the variable again.
        /// </summary>
        private readonly Dictionary<string, string> environment = new Dictionary<string, string>
        {
            { "XDG_DATA_HOME", Path.Combine(Folder, "data") },
            { "MSI_PRODUCTS_FILE", Path.Combine(Folder, "msi-products.txt") },
            { "SSO_ACCOUNT_FILE", Path.Combine(Folder, "sso.txt") }
        };

        /// <summary>
        /// Null until the first Use. It marks that setup has run and is the fixture whose server
        /// Dispose restarts.
        /// </summary>
        private ServiceStubFixture shared;
        private StubServer server;

        public static string RuntimeFolder
        {
            get { return Path.Combine(Folder, "runtime"); }
        }

        /// <summary>
        /// Starts the server and the session on first use; every test starts on an empty Windows
        /// Installer table, no installer log left from an earlier test and a fresh detection cache.
        /// </summary>
        public JobsCatalogue Use(ServiceStubFixture services)
        {
            if (this.shared == null)
            {
                this.shared = services;
                WriteCatalogue();
                // The keys are copied because the loop writes into the dictionary it is iterating.
                foreach (var name in this.environment.Keys.ToArray())
                {
                    var value = this.environment[name];
                    this.environment[name] = Environment.GetEnvironmentVariable(name);
                    Environment.SetEnvironmentVariable(name, value);
                }

                // The shared server must stop first, because the new one takes the same default
                // port.
                services.Server.Stop();
                // The server reads the catalogue from Folder and appends its records to
                // Folder/records, where Records reads them.
                this.server = new StubServer(Folder, Path.Combine(Folder, "records"), StubServer.DefaultPort);
                this.server.Start();
                // Starts with an empty access token, so no user token from an earlier fixture is
                // used. Dispose resets it the same way.
                ProductVersionServiceWrapper.Instance.DownloadsService.SetUserAccessToken(new AccessTokenResponse());
                var settings = ProductVersionServiceWrapper.Instance.ClientSettings;
                var downloadsService = new DownloadsService(new Telerik.CommonInstaller.DataAccess.RestClient.RestClient(settings), new Uri(settings.DownloadsServicesBaseUrl), new Uri(settings.TrackingServicesBaseUrl), "Installer");
                // The configuration service locates its files through a downloads service built
                // from the same client settings as the wrapper's.
                ConfigurationInfoService.InitializeService(new ConfigurationFileLocator(downloadsService), ProductVersionServiceWrapper.Instance.ReportMetricsAsync);
                // A session that an earlier test left open would keep its collection.
                SessionService.Instance.EndSession(SessionEndReasonType.Success, false);
                SessionService.Instance.StartSession(CollectionCode);

                // The program's version is its entry assembly's; the test host has none.
                typeof(ApplicationVersionHelper).GetField("applicationVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(ProductInstaller).Assembly.GetName().Version);
            }

            // File.Delete does not throw when the file is absent, so a test that installed nothing
            // is fine.
            File.Delete(Path.Combine(Folder, "msi-products.txt"));
            Microsoft.Deployment.WindowsInstaller.Installer.EnableLog(Microsoft.Deployment.WindowsInstaller.InstallLogModes.None, null, false, false);
            InstallationStateDetector.RefreshCache();
            return this;
        }

        public static ProductVersion Product(ProductCollection collection, string code)
        {
            // Single throws when the code is absent or duplicated. The product's latest version is
            // returned.
            return collection.Products.Single(p => p.Code == code).LatestVersion;
        }

        /// <summary>
        /// Installs a catalogue package straight into the Windows Installer stand-in.
        /// </summary>
        public static void InstallDirectly(string fileName, string features)
        {
            // ADDLOCAL names the features to install, for example "Core".
            Microsoft.Deployment.WindowsInstaller.Installer.InstallProduct(Path.Combine(Folder, "files", fileName), "ADDLOCAL=" + features);
        }

        /// <summary>
        /// The Data of every record of the kind that the server has written so far.
        /// </summary>
        public static JObject[] Records(string kind)
        {
            // FileShare.ReadWrite lets the file be read while the server still holds it open for
            // writing.
            using (var reader = new StreamReader(new FileStream(Path.Combine(Folder, "records", "records.jsonl"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Only lines ending in "}" are parsed, so a blank line or a partly written last
                // line is skipped. Each record's Kind selects it, and its Data object is returned.
                return reader.ReadToEnd().Split('\n').Where(line => line.TrimEnd().EndsWith("}")).Select(JObject.Parse)
                    .Where(r => (string)r["Kind"] == kind).Select(r => (JObject)r["Data"]).ToArray();
            }
        }

        public static void WaitUntil(Func<bool> condition)
        {
            // Polls for up to 30000 ms and fails the test with "Timed out." if the condition never
            // holds.
            Xunit.Assert.True(SpinWait.SpinUntil(condition, 30000), "Timed out.");
        }

        public void Dispose()
        {
            // Without a first Use there is nothing to undo: no server, session or environment
            // change.
            if (this.shared != null)
            {
                SessionService.Instance.EndSession(SessionEndReasonType.Success, false);
                this.server.Dispose();
                // The shared fixture's server gets its port back for the tests that run after this
                // class.
                this.shared.Server.Start();
                ProductVersionServiceWrapper.Instance.DownloadsService.SetUserAccessToken(new AccessTokenResponse());
                foreach (var variable in this.environment)
                {
                    Environment.SetEnvironmentVariable(variable.Key, variable.Value);
                }
            }

            // OpenSubKey gives null when the key is missing. The Where filter then yields nothing,
            // so DeleteValue is never reached with a null key.
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Telerik", true))
            {
                foreach (var name in PersistedValues.Where(n => key != null && key.GetValue(n) != null))
                {
                    key.DeleteValue(name);
                }
            }

            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        private static void WriteCatalogue()
        {
            var files = Directory.CreateDirectory(Path.Combine(Folder, "files")).FullName;
            Directory.CreateDirectory(Path.Combine(Folder, "config"));
            // Each package is a text file of header lines followed by Feature= lines, and for
            // Broken a Fail= line.
            WritePackage("Core.msi", "C0000000-0000-4000-8000-000000000001", "Core Suite", "2024.1.1", "Feature=Core", "Feature=Samples", "Feature=VsIntegration", "Feature=Shortcuts");
            WritePackage("Legacy.msi", "C0000000-0000-4000-8000-000000000002", "Legacy Tools", "1.0.0", "Feature=Core");
            // Broken's failure message matches the DiskFull error string written below, so its
            // failure gets that category.
            WritePackage("Broken.msi", "C0000000-0000-4000-8000-000000000003", "Broken Kit", "2024.1.1", "Feature=Core", "Fail=There is not enough space on the disk");
            // Runtime is not among the catalogue releases. It is reached only through the
            // configuration's file source, as LEGACY's prerequisite.
            WritePackage("Runtime.msi", "C0000000-0000-4000-8000-000000000004", "Runtime", "1.0.0", "Feature=Core");

            // The XML is written as entities so that it stays text inside the release metadata's
            // AdditionalParameters.
            const string Parameters = "&lt;HasProjectTemplates&gt;true&lt;/HasProjectTemplates&gt;&lt;QuickStartLinkTitle&gt;Core Quick Start&lt;/QuickStartLinkTitle&gt;&lt;QuickStartLinkPath&gt;Core\\Quick Start.lnk&lt;/QuickStartLinkPath&gt;";
            // Serialised to catalogue.json for the server: client credentials, the one collection,
            // three products, one release each and two users. Only one of the users is activated.
            var catalogue = new
            {
                ClientId = "web-installer",
                ClientSecret = "web-installer-secret",
                Collections = new[] { new { Id = 60, Code = CollectionCode, Name = "Application Jobs", ActivationEmailTemplates = new[] { "JobsActivation" }, Products = new[] { "CORE", "LEGACY", "BROKEN" } } },
                Products = new[]
                {
                    Product(61, "CORE", "Core Suite", true, "Controls for desktop applications"),
                    Product(62, "LEGACY", "Legacy Tools", false, "Tools on the legacy mirrors"),
                    Product(63, "BROKEN", "Broken Kit", true, "A kit that does not install")
                },
                Releases = new[]
                {
                    Release(1, "CORE", "2024.1.1", "Free", "Core.msi", "<Prerequisites /><InputFields><Id>CoreLocation</Id><Id>CoreFeatures</Id></InputFields><AdditionalParameters>" + Parameters + "</AdditionalParameters>"),
                    Release(2, "LEGACY", "1.0.0", "Trial", "Legacy.msi", "<Prerequisites><Id>Runtime</Id></Prerequisites><InputFields />"),
                    Release(3, "BROKEN", "2024.1.1", "Trial", "Broken.msi", "<Prerequisites /><InputFields />")
                },
                Users = new[]
                {
                    new { Email = UserEmail, Password = UserPassword, ClientId = 601, Status = "Activated" },
                    new { Email = PendingEmail, Password = "pending-password", ClientId = 602, Status = "Pending" }
                }
            };
            File.WriteAllText(Path.Combine(Folder, "catalogue.json"), JsonConvert.SerializeObject(catalogue));

            // Maps the Runtime prerequisite to a package on the local Runtime.msi, whose install
            // is followed by starting bin/start.sh with the RuntimeStart arguments. It also gives
            // CORE's features global ids. Demos is not preselected, and Vs2022Integration needs
            // the registry detection under VisualStudioKey.
            File.WriteAllText(Path.Combine(Folder, "config", "InstallerInfoRepository.xml"), @"<InstallerInfoRepository>
  <Prerequisites><Prerequisite Id='Runtime' Installer='RuntimePackage' /></Prerequisites>
  <PrerequisiteGroups />
  <AdditionalSoftwareList />
  <Packages><Package Id='RuntimePackage' InstallerRef='RuntimeMsi'><FileSource FilePath='" + Path.Combine(files, "Runtime.msi") + @"' /></Package></Packages>
  <Installers>
    <Msi Id='RuntimeMsi' Name='Runtime' ProductCode='C0000000-0000-4000-8000-000000000004'><Version>1.0.0</Version>
      <InputFields><InputField Id='RuntimeLocation' /><InputField Id='RuntimeStart' /></InputFields>
      <PostInstallActions><StartProcess Title='Starting Runtime' InputFieldId='RuntimeStart' Directory='bin' ProcessFileName='start.sh' CreateNoWindow='true' /></PostInstallActions>
    </Msi>
  </Installers>
  <InputFields>
    <FeatureSetInput Id='CoreFeatures'><FeatureSet>
      <Feature Id='Core' /><Feature Id='Samples' GlobalFeatureId='Demos' ShouldPreselect='false' /><Feature Id='VsIntegration' GlobalFeatureId='Vs2022Integration' /><Feature Id='Shortcuts' GlobalFeatureId='DesktopShortcuts' />
    </FeatureSet></FeatureSetInput>
    <InstallLocationInput Id='RuntimeLocation' TargetProperty='INSTALLDIR' />
    <InstallLocationInput Id='CoreLocation' TargetProperty='INSTALLDIR' />
    <RunSitefinityInput Id='RuntimeStart' SitefinityParametersFormatString='--user {0}' />
  </InputFields>
  <Detections><Registry Id='Vs2022' Name='Visual Studio 2022' RegistryType='CurrentUser' RegistryPlatform='X86' RegistryKey='" + VisualStudioKey + @"' RegistryValueName='InstallDir' /></Detections>
  <GlobalFeatures>
    <GlobalFeature Id='Demos' DisplayName='Demos' Order='1' />
    <GlobalFeature Id='DesktopShortcuts' DisplayName='Desktop shortcuts' Order='2' />
    <GlobalFeature Id='Vs2022Integration' DisplayName='Visual Studio 2022' Order='17'><RequiredCondition Id='Vs2022' /></GlobalFeature>
  </GlobalFeatures>
  <InstallerTimeEstimates />
</InstallerInfoRepository>");

            File.WriteAllText(Path.Combine(Folder, "config", "ErrorCategories.xml"), @"<ErrorClassifier><ErrorCategories><ErrorCategory>
  <Name>DiskFull</Name><ErrorStrings><string>There is not enough space on the disk</string></ErrorStrings>
  <ErrorOverview>The disk is full.</ErrorOverview><Solution>Free some disk space and run the installer again.</Solution>
</ErrorCategory></ErrorCategories></ErrorClassifier>");
        }

        private static object Product(int id, string code, string name, bool newDownloads, string description)
        {
            // Only products with newDownloads get the new-download-system tag. Here that is CORE
            // and BROKEN, while LEGACY stays on the legacy path.
            return new { ProductId = id, ProductCode = code, Name = name, Type = "New", Selected = true, Tags = newDownloads ? new[] { DownloadsConfiguration.NewDownloadSystemTag } : new string[0], AdditionalInfo = new { ProductGroup = "JOBS", ShortDescription = description } };
        }

        private static object Release(int number, string code, string version, string downloadType, string fileName, string metadata)
        {
            // number must be a single digit to keep the id pattern. For 2, the release id ends in
            // 2, and replacing "7000" gives the download option id beginning "71000000" and the
            // file id beginning "72000000". The ProductFileId is 602.
            var guid = "70000000-0000-4000-8000-00000000000" + number;
            // The Msi product code is built from the same number as WritePackage's code, linking
            // each release to its package file.
            var userData = string.Format("<Msi Name=\"{0}\" ProductCode=\"C0000000-0000-4000-8000-00000000000{1}\" VersionString=\"{2}\" RequiredSpaceEstimate=\"1048576\">{3}</Msi>", code, number, version, metadata);
            return new
            {
                ReleaseId = guid, ProductCode = code, Version = version, ReleaseDate = "2024-03-0" + number, DownloadType = downloadType, DownloadOptionId = guid.Replace("7000", "7100"),
                Files = new[] { new { Id = guid.Replace("7000", "7200"), ProductFileId = 600 + number, Name = fileName, Tags = new[] { "msi" }, UserData = userData } }
            };
        }

        private static void WritePackage(string fileName, string productCode, string name, string version, params string[] lines)
        {
            // The upgrade code is the product code with its leading "C000" turned into "D000", so
            // each package has its own upgrade code.
            var header = new[] { "ProductCode={" + productCode + "}", "UpgradeCode={" + productCode.Replace("C000", "D000") + "}", "ProductName=" + name, "ProductVersion=" + version };
            File.WriteAllLines(Path.Combine(Folder, "files", fileName), header.Concat(lines));
        }
    }
}
