using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    /// <summary>
    /// One office in the help dialog's contact list, which is shown in Order.
    /// </summary>
    public class OfficeContactViewModel
    {
        public OfficeContactViewModel(OfficeContact officeContact)
        {
            this.Order = officeContact.Order;
        }

        public int Order { get; private set; }
    }
}
