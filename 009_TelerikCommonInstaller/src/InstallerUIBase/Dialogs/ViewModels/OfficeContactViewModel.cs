using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    /// <summary>
    /// One office in the help dialog's contact list.
    /// </summary>
    public class OfficeContactViewModel
    {
        public OfficeContactViewModel(OfficeContact officeContact)
        {
            this.Country = officeContact.Country;
            this.City = officeContact.City;
            this.Phone = officeContact.Phone;
            this.Email = officeContact.Email;
            this.Order = officeContact.Order;
        }

        public string Country { get; private set; }

        public string City { get; private set; }

        public string Phone { get; private set; }

        public string Email { get; private set; }

        public int Order { get; private set; }
    }
}
