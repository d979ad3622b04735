/*
 * Builds the list of troubleshooting entries shown in a window and tracks which one is selected.
 * Each incoming guide becomes one entry in the same order, and the first entry is selected at
 * construction; with an empty list the selection is null.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    public class TroubleshootingWindowViewModel : ViewModelBase
    {
        private TroubleshootingGuideViewModel selectedTroubleshootingGuide;

        public TroubleshootingWindowViewModel()
        {
        }

        public TroubleshootingWindowViewModel(IList<IErrorTroubleshootingGuide> errorTroubleshootingGuides)
        {
            // ToList materializes the entries once, so later selections compare against the same
            // instances; a null input list throws from Select.
            this.TroubleshootingGuideViewModels = errorTroubleshootingGuides
                .Select(e => new TroubleshootingGuideViewModel(e))
                .ToList();
            this.SelectedTroubleshootingGuide = this.TroubleshootingGuideViewModels.FirstOrDefault();
        }

        public List<TroubleshootingGuideViewModel> TroubleshootingGuideViewModels { get; set; }

        public TroubleshootingGuideViewModel SelectedTroubleshootingGuide 
        {
             get
            {
                return this.selectedTroubleshootingGuide;
            }
            set
            {
                // Reference comparison: re-selecting the same entry raises no notification.
                if (this.selectedTroubleshootingGuide == value)
                {
                    return;
                }

                this.selectedTroubleshootingGuide = value;
                this.RaisePropertyChanged("SelectedTroubleshootingGuide");
            }
        }
    }
}
