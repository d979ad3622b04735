/*
 * Code-behind for the registration form view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class RegistrationFormView : UserControl
    {
        public RegistrationFormView()
        {
            InitializeComponent();
        }
    }
}
