/*
 * Possible outcomes of a Windows Installer operation: success, fatal error or cancellation.
 */
namespace Telerik.CommonInstaller.Installation.Helpers
{
    public enum MsiOperationResultType
    {
        Success,
        FatalError,
        Canceled
    }
}
