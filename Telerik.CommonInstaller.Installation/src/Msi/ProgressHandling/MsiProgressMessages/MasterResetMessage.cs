/*
 * Master reset message: field 2 is the new total of ticks, and field 3, when present, is the
 * direction.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages
{
    internal class MasterResetMessage : MsiProgressMessage
    {
        public MasterResetMessage(int field2, int? field3)
        {
            this.TotalProgress = field2;
            this.ProgressDirection = field3;
        }

        public int? ProgressDirection { get; private set; }
        public int TotalProgress { get; private set; }
    }
}
