/*
 * Opens the estimation details window for an already prepared view model.
 */
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface IEstimationDetailsDialogService
    {
        void ShowEstimationDetailsDialog(EstimationDetailsWindowViewModel viewModel);
    }
}
