/*
 * Keeps a set of install-location fields in step with one shared directory browser. The
 * constructor seeds the browser with an initial folder, subscribes to its changes and copies the
 * path into every field. After that, each BrowsedLocation change is copied into all fields again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class InstallLocationFieldViewModel : ViewModelBase
    {
        private readonly IEnumerable<InstallLocationField> fields;

        public InstallLocationFieldViewModel(IEnumerable<InstallLocationField> fields, string initialFolder)
        {
            this.fields = fields;
            DirectoryBrowserViewModel = new DirectoryBrowserViewModel();
            // The initial folder is set before the handler is attached, so this assignment
            // triggers no handler call; UpdateFields below does the first copy.
            DirectoryBrowserViewModel.BrowsedLocation = initialFolder;
            DirectoryBrowserViewModel.PropertyChanged += HandleBrowsedLocationChanged;

            UpdateFields();
        }

        public DirectoryBrowserViewModel DirectoryBrowserViewModel { get; private set; }

        protected void UpdateFields()
        {
            foreach (var field in fields)
            {
                field.InstallLocation = DirectoryBrowserViewModel.BrowsedLocation;
            }
        }

        private void HandleBrowsedLocationChanged(object sender, PropertyChangedEventArgs args)
        {
            // The browser also raises Error on each change; skipping it keeps the fields to one
            // update per path change.
            if (args.PropertyName != "BrowsedLocation")
            {
                return;
            }

            UpdateFields();
        }
    }
}
