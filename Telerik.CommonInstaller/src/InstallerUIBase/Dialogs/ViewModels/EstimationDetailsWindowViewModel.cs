/*
 * Holds the per-package estimates that a details view binds to. The list starts empty, so bindings
 * read an empty list before Populate is first called. Populate replaces the list and then
 * announces the change.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    /// <summary>
    /// The download and install size of each package of the current selection.
    /// </summary>
    public class EstimationDetailsWindowViewModel : ViewModelBase
    {
        public EstimationDetailsWindowViewModel()
        {
            this.PackageEstimates = new List<IPackageEstimate>();
        }

        public IList<IPackageEstimate> PackageEstimates { get; private set; }

        public void Populate(IEnumerable<IPackageEstimate> packageEstimates)
        {
            // ToList takes a snapshot, so a lazy query is run once and not on every later read; a
            // null argument throws.
            this.PackageEstimates = packageEstimates.ToList();
            // The list is swapped rather than changed in place, so without this notice bindings
            // would keep showing the old list.
            this.RaisePropertyChanged("PackageEstimates");
        }
    }
}
