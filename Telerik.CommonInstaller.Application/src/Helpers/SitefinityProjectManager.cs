using System.Diagnostics;
using System.IO;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.SystemWrappers.OperatingSystem;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Provides the functionality to run configuration for Sitefinity - Telerik Account association, Login and etc.
    /// </summary>
    public class SitefinityProjectManager : ISitefinityProjectManager
    {
        /// <summary>
        /// Holds the name of the Sitefinity Project Manager executable file.
        /// </summary>
        private const string ProjectManagerFileName = "Sitefinity.exe";

        /// <summary>
        /// Holds the path to the Sitefinity Project Manager installation registry key.
        /// </summary>
        private const string ProjectManagerInstallLocationRegistryKeyName = @"Software\Telerik\Sitefinity\20.Q2";

        /// <summary>
        /// Name of the key holding the Sitefinity Project Manager installation directory path.
        /// </summary>
        private const string ProjectManagerInstallLocationRegistryKeyValue = @"InstallDir";

        /// <summary>
        /// Execute Sitefinity PM.
        /// </summary>
        private readonly RunSitefinityInputField runSitefinityInputField;

        /// <summary>
        /// Holds the object providing wrappers around various System.Diagnostics.Process and System.Diagnostics.ProcessStartInfo operations.
        /// </summary>
        private readonly IProcessOperator processOperator;

        /// <summary>
        /// Holds the object providing wrappers around operations with Windows registry.
        /// </summary>
        private readonly IRegistryOperator registryOperator;

        /// <summary>
        /// Initializes a new instance of the <see cref="SitefinityProjectManager"/> class.
        /// </summary>
        /// <param name="runSitefinityInputField">The Sitefinity field which determines whether we should configure the Sitefinity installation.</param>
        public SitefinityProjectManager(RunSitefinityInputField runSitefinityInputField)
            : this(runSitefinityInputField, new ProcessOperator(), new RegistryOperator())
        {
        }

        /// <summary>
        /// This overload lets the process and registry operators be supplied instead of the default
        /// wrappers.
        /// </summary>
        internal SitefinityProjectManager(RunSitefinityInputField runSitefinityInputField, IProcessOperator processOperator, IRegistryOperator registryOperator)
        {
            this.runSitefinityInputField = runSitefinityInputField;
            this.processOperator = processOperator;
            this.registryOperator = registryOperator;
        }

        /// <summary>
        /// Configures the Sitefinity project.
        /// </summary>
        public void ConfigureSitefinityProject()
        {
            // The tool is launched only when its install directory is found in the registry, the
            // input field exists and its credentials are initialized; otherwise the call silently
            // does nothing.
            string sitefinityProjectManagerPath = this.GetSitefinityProjectMangerPath();
            if (string.IsNullOrEmpty(sitefinityProjectManagerPath) || this.runSitefinityInputField == null || !this.runSitefinityInputField.AreCredentialsInitialized)
            {
                return;
            }

            string arguments = this.runSitefinityInputField.GetArguments();
            string sitefinityProjectManagerFilePath = Path.Combine(sitefinityProjectManagerPath, ProjectManagerFileName);
            // Arguments come from the input field and the executable path is the registry install
            // directory combined with the executable file name.
            this.processOperator.Start(arguments, true, sitefinityProjectManagerFilePath, true, ProcessWindowStyle.Normal);
        }

        private string GetSitefinityProjectMangerPath()
        {
            // Reads the 32-bit registry view of HKLM, so the lookup returns the same key on 32-bit
            // and 64-bit Windows.
            IRegistryKey key = this.registryOperator.OpenRegistryKey(RegistryRoot.LocalMachine, RegistryPlatform.Registry32Bit, ProjectManagerInstallLocationRegistryKeyName);
            if (key == null)
            {
                return null;
            }

            // A value that is missing or not a string gives null, which the caller treats as not
            // installed.
            string sitefinityProjectManagerInstallDirectory = key.GetValue(ProjectManagerInstallLocationRegistryKeyValue) as string;
            return sitefinityProjectManagerInstallDirectory;
        }
    }
}
