/*
 * Action info message: field 2 is the number of ticks per action-data message, used only when
 * field 3 is absent or not 0.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages
{
    internal class ActionInfoMessage : MsiProgressMessage
    {
        public ActionInfoMessage(int field2, int? field3)
        {
            this.TicksPerActionData = field2;
            this.ShouldIncrementPerActionData = field3 != 0 || !field3.HasValue;
        }

        public int TicksPerActionData { get; private set; }
        public bool ShouldIncrementPerActionData { get; private set; }
    }
}
