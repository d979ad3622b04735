/*
 * Required field whose non-empty value must also pass EmailValidator.CheckValidEmail; an empty
 * value reports only the base class's required-field error.
 */
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels
{
    using Telerik.CommonInstaller.Application.Helpers;

    public class EmailFieldViewModel : RequiredFormFieldViewModel
    {
        private const string InvalidFormatErrorFormatString = "{0} format is not valid";

        public EmailFieldViewModel(bool visible, string fieldName) : base(visible, fieldName)
        {
        }

        public override void Validate()
        {
            base.Validate();

            // Returns when the required check failed, so the format check only ever sees a
            // non-empty value.
            if (ContainsErrors)
            {
                return;
            }

            if (!EmailValidator.CheckValidEmail(Value))
            {
                SetError(ValuePropertyName, string.Format(InvalidFormatErrorFormatString, FieldName));
            }
        }
    }
}
