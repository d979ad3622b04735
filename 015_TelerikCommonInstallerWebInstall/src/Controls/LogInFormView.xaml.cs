using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class LogInFormView : UserControl
    {
        /// <summary>
        /// Sign-in form; its markup is in XAML.
        /// </summary>
        public LogInFormView()
        {
            InitializeComponent();
        }
    }
}
