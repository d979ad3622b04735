/*
 * Field that reports "{name} is required" whenever its trimmed value is null or empty; subclasses
 * call this first and add their own checks only when it finds no error.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels
{
    public class RequiredFormFieldViewModel : FormFieldViewModel
    {
        private const string RequiredFieldFormatString = "{0} is required";

        public RequiredFormFieldViewModel(bool visible, string fieldName) : base(visible, fieldName)
        {
        }

        public override void Validate()
        {
            // Cleared first so an earlier error disappears once the value becomes non-empty.
            ClearError(ValuePropertyName);

            if (string.IsNullOrEmpty(Value))
            {
                SetError(ValuePropertyName, string.Format(RequiredFieldFormatString, FieldName));
            }
        }
    }
}
