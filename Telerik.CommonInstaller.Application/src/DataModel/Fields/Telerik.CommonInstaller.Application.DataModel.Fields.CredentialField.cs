/*
 * Passes the signed-in user's name and hashed key to the installer as two quoted property
 * assignments. The property names come from the field info.
 */
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataModels.Installation;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    public class CredentialField : Field
    {
        public CredentialField(CredentialFieldInfo fieldInfo)
            : base(fieldInfo)
        {
            this.UsernameProperty = fieldInfo.UsernameProperty;
            this.CredentialProperty = fieldInfo.CredentialProperty;
        }

        public string UsernameProperty { get; private set; }

        public string CredentialProperty { get; private set; }

        public override string GetArguments()
        {
            // For example, a UsernameProperty of A and a CredentialProperty of B produce A="name"
            // B="hashedkey", with both values read from the current credential on each call.
            return string.Format(
                "{0}=\"{1}\" {2}=\"{3}\"",
                this.UsernameProperty,
                AuthenticationService.Instance.CurrentUserCredential.Name,
                this.CredentialProperty,
                AuthenticationService.Instance.CurrentUserCredential.HashedKey);
        }
    }
}
