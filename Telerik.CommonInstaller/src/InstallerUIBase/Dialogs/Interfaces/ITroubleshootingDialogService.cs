/*
 * Shows a dialog that lists troubleshooting guides for product installation errors.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface ITroubleshootingDialogService
    {
        void ShowTroubleshootingDialog(IList<IErrorTroubleshootingGuide> items);
    }
}
