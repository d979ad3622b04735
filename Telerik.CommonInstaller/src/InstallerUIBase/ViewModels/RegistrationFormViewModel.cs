/*
 * Builds a registration form on top of the authentication form. It adds first name, last name,
 * phone, company and country fields, and each is registered in AllFields and subscribed for value
 * changes. An optional list of field names decides which of the five are visible, and a null or
 * empty list shows all of them. The country choices come from CountryService, and the privacy
 * policy command opens its link in a browser.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class RegistrationFormViewModel : AuthenticationFormViewModel
    {
        private const string FirstNameFieldName = "FirstName";
        private const string LastNameFieldName = "LastName";
        private const string CompanyFieldName = "Company";
        private const string PhoneFieldName = "Phone";
        private const string CountryFieldName = "Country";

        private readonly DelegateCommand checkPrivacyPolicyCommand;
        /// <summary>
        /// Names of the fields to show; null when the one-argument constructor is used.
        /// </summary>
        private readonly IList<string> fieldsList;

        public RegistrationFormViewModel(bool shouldAggregateMissingRequiredFieldsErrors)
            : this(shouldAggregateMissingRequiredFieldsErrors, null)
        { 
        }

        public RegistrationFormViewModel(bool shouldAggregateMissingRequiredFieldsErrors, IList<string> fieldsList)
            : base(shouldAggregateMissingRequiredFieldsErrors)
        {
            this.fieldsList = fieldsList;

            // The List constructor copies the country names, so this list is independent of the
            // service's collection.
            this.Countries = new List<string>(CountryService.Countries.Values);
            this.checkPrivacyPolicyCommand = new DelegateCommand(this.CheckPrivacyPolicy);

            // Fields are created before validation is pushed to the UI and before RefreshIsEmpty,
            // so both run with all five fields already in AllFields.
            this.InitializeFields();

            this.ShouldPushValidationToUI = true;
            this.RefreshIsEmpty();
        }

        public FormFieldViewModel FirstNameField { get; private set; }

        public FormFieldViewModel LastNameField { get; private set; }

        public FormFieldViewModel PhoneField { get; private set; }

        public FormFieldViewModel CompanyField { get; private set; }

        public FormFieldViewModel CountryField { get; private set; }

        public IList<string> Countries { get; private set; }

        public ICommand PPUriCommand
        {
            get { return this.checkPrivacyPolicyCommand; }
        }

        private string PrivacyPolicyUri
        {
            get
            {
                return TelerikWebsiteLinks.Instance.PrivacyPolicyUri;
            }
        }

        /// <summary>
        /// The call order here sets the order of the fields in AllFields.
        /// </summary>
        private void InitializeFields()
        {
            this.InitializeFirstNameField();
            this.InitializeLastNameField();
            this.InitializePhoneField();
            this.InitializeCompanyField();
            this.InitializeCountryField();
        }

        private void InitializeFirstNameField()
        {
            bool isVisible = this.CheckFieldShouldBeVisible(RegistrationFormViewModel.FirstNameFieldName);
            this.FirstNameField = new RequiredFormFieldViewModel(isVisible, "First name");
            this.AllFields.Add(this.FirstNameField);
            this.SubscribeForFieldValueChanged(this.FirstNameField);
        }

        private void InitializeLastNameField()
        {
            bool isVisible = this.CheckFieldShouldBeVisible(RegistrationFormViewModel.LastNameFieldName);
            this.LastNameField = new RequiredFormFieldViewModel(isVisible, "Last name");
            this.AllFields.Add(this.LastNameField);
            this.SubscribeForFieldValueChanged(this.LastNameField);
        }

        private void InitializePhoneField()
        {
            bool isVisible = this.CheckFieldShouldBeVisible(RegistrationFormViewModel.PhoneFieldName);
            // Phone and country reuse their field-name constants as labels, while the name fields
            // get spelled-out labels.
            this.PhoneField = new RequiredFormFieldViewModel(isVisible, RegistrationFormViewModel.PhoneFieldName);
            this.AllFields.Add(this.PhoneField);
            this.SubscribeForFieldValueChanged(this.PhoneField);
        }

        private void InitializeCompanyField()
        {
            bool isVisible = this.CheckFieldShouldBeVisible(RegistrationFormViewModel.CompanyFieldName);
            // Company is the only field built as a CompanyFieldViewModel rather than a
            // RequiredFormFieldViewModel.
            this.CompanyField = new CompanyFieldViewModel(isVisible, "Company name");
            this.AllFields.Add(this.CompanyField);
            this.SubscribeForFieldValueChanged(this.CompanyField);
        }

        private void InitializeCountryField()
        {
            bool isVisible = this.CheckFieldShouldBeVisible(RegistrationFormViewModel.CountryFieldName);
            this.CountryField = new RequiredFormFieldViewModel(isVisible, RegistrationFormViewModel.CountryFieldName);
            this.AllFields.Add(this.CountryField);
            this.SubscribeForFieldValueChanged(this.CountryField);
        }

        /// <summary>
        /// With a non-empty list, a field is visible only if its exact name is listed. For example,
        /// a list holding Phone and Country hides the first name, last name and company fields.
        /// </summary>
        private bool CheckFieldShouldBeVisible(string fieldName)
        {
            bool fieldIsVisible = true;

            if (this.fieldsList != null && this.fieldsList.Count != 0)
            {
                fieldIsVisible = this.fieldsList.Contains(fieldName);
            }

            return fieldIsVisible;
        }

        /// <summary>
        /// Opens the privacy policy link through BrowserService; the command parameter is ignored.
        /// </summary>
        private void CheckPrivacyPolicy(object obj)
        {
            BrowserService.Instance.TryOpenUrl(this.PrivacyPolicyUri);
        }
    }
}
