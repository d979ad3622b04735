/*
 * Base form field holding a trimmed string Value and a field name used in error messages. Every
 * real change to Value trims it, runs the virtual Validate, which does nothing here and is
 * overridden by subclasses, and then raises the Value change notification.
 */
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels
{
    public class FormFieldViewModel : ViewModelBase
    {
        protected const string ValuePropertyName = "Value";

        private string value;

        public FormFieldViewModel(bool visible, string fieldName)
        {
            Visible = visible;
            FieldName = fieldName;
        }

        public bool Visible
        {
            get;
            private set;
        }

        public bool IsEmpty
        {
            get
            {
                bool isEmpty = string.IsNullOrEmpty(Value);

                return isEmpty;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }

            // The equality test uses the untrimmed input, so storing " abc " over "abc" still
            // stores "abc" again, validates and notifies.
            set
            {
                if (this.value == value)
                {
                    return;
                }

                this.value = value;

                if (this.value != null)
                {
                    this.value = this.value.Trim();
                }

                // Validation runs before the notification, so listeners that react to the change
                // already see the updated errors.
                Validate();
                RaiseValueChanged();
            }
        }

        protected string FieldName
        {
            get;
            private set;
        }

        /// <summary>
        /// Empty here, so a plain form field accepts any value, including null.
        /// </summary>
        public virtual void Validate()
        {
        }

        public void RaiseValueChanged()
        {
            RaisePropertyChanged(ValuePropertyName);
        }
    }
}
