using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class SqlServerBrowser : UserControl
    {
        /// <summary>
        /// Database server browser; its markup is in XAML.
        /// </summary>
        public SqlServerBrowser()
        {
            this.InitializeComponent();
        }
    }
}
