/*
 * Code-behind for a round busy-indicator control; it only loads its markup.
 */
using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class RoundBusyIndicator : UserControl
    {
        public RoundBusyIndicator()
        {
            InitializeComponent();
        }
    }
}
