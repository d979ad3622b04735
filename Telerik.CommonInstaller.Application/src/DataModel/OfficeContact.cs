/*
 * Holds one office's contact details (country, city, phone, email) plus an integer Order; every
 * value is set once by the constructor and is read-only afterwards.
 */
namespace Telerik.CommonInstaller.Application.DataModel
{
    public class OfficeContact
    {
        public OfficeContact(string country, string city, string phone, string email, int order)
        {
            this.Country = country;
            this.City = city;
            this.Phone = phone;
            this.Email = email;
            this.Order = order;
        }

        public string Country { get; private set; }
        public string City { get; private set; }
        public string Phone { get; private set; }
        public string Email { get; private set; }
        public int Order { get; private set; }
    }
}
