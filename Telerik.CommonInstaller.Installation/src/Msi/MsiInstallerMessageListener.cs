/*
 * Routes Windows Installer UI messages to a caller's handler while silencing the installer's own
 * UI, then puts both settings back. StartListening registers the handler for the message kinds in
 * InstallLogModeSettings and switches the internal UI to silent, keeping what each call returns;
 * StopListening hands those kept values back, with logging set to None. Calls must pair: a second
 * StartListening before StopListening throws, and StopListening while idle does nothing. Installer
 * calls go through IWindowsInstallerOperator, and Instance builds one shared listener over
 * WindowsInstaller.
 */
namespace Telerik.CommonInstaller.Installation.Msi
{
    using System;
    using Microsoft.Deployment.WindowsInstaller;
    using Telerik.CommonInstaller.MsiWrappers.WindowsInstaller;

    public class MsiInstallerMessageListener : IMessageListener
    {
        /// <summary>
        /// Message kinds forwarded to the external handler: fatal exits, errors, warnings, user
        /// prompts, dialogs, action start and data, progress and common data.
        /// </summary>
        private const InstallLogModes InstallLogModeSettings = InstallLogModes.FatalExit | InstallLogModes.Error | InstallLogModes.Warning | InstallLogModes.User | InstallLogModes.ActionStart | InstallLogModes.ActionData | InstallLogModes.Progress | InstallLogModes.CommonData | InstallLogModes.ShowDialog;

        private static MsiInstallerMessageListener instance;

        private IWindowsInstallerOperator windowsInstallerOperator;

        private ExternalUIHandler nativeHandler;

        private InstallUIOptions previousInstallUIOptions;

        internal MsiInstallerMessageListener(IWindowsInstallerOperator windowsInstallerOperator)
        {
            this.windowsInstallerOperator = windowsInstallerOperator;
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static MsiInstallerMessageListener Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MsiInstallerMessageListener(new WindowsInstaller());
                }

                return instance;
            }
        }

        public bool IsListening 
        {
            get;
            private set;
        }

        public void StartListening(ExternalUIHandler handler)
        {
            if (this.IsListening)
            {
                throw new InvalidOperationException("The MsiMessageListener is already listening.");
            }

            this.IsListening = true;
            this.nativeHandler = this.windowsInstallerOperator.SetExternalUI(handler, InstallLogModeSettings);
            this.previousInstallUIOptions = this.windowsInstallerOperator.SetInternalUI(InstallUIOptions.Silent);
        }

        public void StopListening()
        {
            if (this.IsListening)
            {
                this.windowsInstallerOperator.SetExternalUI(this.nativeHandler, InstallLogModes.None);
                this.windowsInstallerOperator.SetInternalUI(this.previousInstallUIOptions);

                this.nativeHandler = null;
                this.IsListening = false;
            }
        }
    }
}
