/*
 * Progress report message: field 2 is the number of ticks to move completed progress by, in the
 * current direction.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages
{
    internal class ProgressReportMessage : MsiProgressMessage
    {
        public ProgressReportMessage(int field2)
        {
            this.CompletedProgressChange = field2;
        }

        public int CompletedProgressChange { get; private set; }
    }
}
