/*
 * Named Windows Installer exit codes; 3010 means success but a restart is required.
 */
namespace Telerik.CommonInstaller.Installation.Helpers
{
    public enum InstallerErrorCodes
    {
        ERROR_SUCCESS_REBOOT_REQUIRED = 3010
    }
}
