/*
 * Company field that must be filled in, may be at most 255 characters long, and may not contain
 * the angle bracket characters.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels
{
    public class CompanyFieldViewModel : RequiredFormFieldViewModel
    {
        private const string TooLongFieldErrorFormatString = "{0} is too long";

        private const string SpecialCharactersErrorFormatString = "{0} has special characters";

        public CompanyFieldViewModel(bool visible, string fieldName) : base(visible, fieldName)
        {
        }

        public override void Validate()
        {
            base.Validate();

            // An empty value already carries the required-field error from the base class, so the
            // length and character checks are skipped.
            if (ContainsErrors)
            {
                return;
            }

            if (Value.Length > 255)
            {
                SetError(ValuePropertyName, string.Format(TooLongFieldErrorFormatString, FieldName));
            }

            // Runs even after the length check fails, so a value that breaks both rules makes two
            // SetError calls on the same key.
            if (Value.Contains("<") ||
                Value.Contains(">"))
            {
                SetError(ValuePropertyName, string.Format(SpecialCharactersErrorFormatString, FieldName));
            }
        }
    }
}
