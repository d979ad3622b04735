/*
 * Holds a directory path entered or picked by the user. Each new value is trimmed, checked with
 * PathValidator, and recorded or cleared as the BrowsedLocation error, and then change
 * notifications are raised.
 */
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class DirectoryBrowserViewModel : ViewModelBase
    {
        private string browsedLocation;

        public string BrowsedLocation
        {
            get { return browsedLocation; }
            set
            {
                // The incoming untrimmed value is compared with the stored trimmed one. So
                // assigning " a" while "a" is stored still validates again and raises both
                // notifications.
                if (browsedLocation != value)
                {
                    // [2013.01.28] Hotfix: Removing white spaces leading to invalid paths
                    browsedLocation = value.Trim();

                    if (!PathValidator.IsPathValid(browsedLocation))
                    {
                        SetError("BrowsedLocation", "Directory path is invalid");
                    }
                    else
                    {
                        ClearError("BrowsedLocation");
                    }

                    RaisePropertyChanged("Error"); // [2013.03.14] Hack to make sure Error gets reevaluated
                    RaisePropertyChanged("BrowsedLocation");
                }
            }
        }
    }
}
