/*
 * Progress addition message: field 2 is the number of ticks to add to the total.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages
{
    internal class ProgressAdditionMessage : MsiProgressMessage
    {
        public ProgressAdditionMessage(int field2)
        {
            this.TotalProgressToAdd = field2;
        }

        public int TotalProgressToAdd { get; private set; }
    }
}
