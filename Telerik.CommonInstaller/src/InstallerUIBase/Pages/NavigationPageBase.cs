/*
 * Base UserControl that meets INavigationPage by returning itself as the page and routing the
 * interface's DataContext to the control's own WPF DataContext.
 */
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.Pages
{
    public class NavigationPageBase : UserControl, INavigationPage
    {
        #region INavigationPage Members

        public UserControl UIPage
        {
            get { return this; }
        }

        /// <summary>
        /// The explicit implementation maps the interface member onto the inherited DataContext, so
        /// bindings see whatever navigation assigns.
        /// </summary>
        object INavigationPage.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
