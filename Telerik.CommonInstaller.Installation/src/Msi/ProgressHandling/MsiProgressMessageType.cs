/*
 * Numbers found in field 1 of a progress message, which pick the message class.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling
{
    internal enum MsiProgressMessageType
    {
        MasterReset = 0,
        ActionInfo = 1,
        ProgressReport = 2,
        ProgressAddition = 3
    }
}
