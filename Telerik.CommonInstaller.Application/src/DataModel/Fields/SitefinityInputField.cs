/*
 * Turns this field's installer choices into one argument string: the trial flag, the edition, a
 * fixed product short name and, once SetCredentials has run, the email and a password protected
 * for the current Windows user. GetArguments writes each value under a fixed key in an
 * ArgumentsContainer and returns the container's string form. Credentials therefore appear only if
 * SetCredentials was called first.
 */
using System;
using System.Text;
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    public class SitefinityInputField : Field
    {
        private const string SitefinityShortName = "Sitefinity";
        private string userEmail;
        private string userPassword;

        public SitefinityInputField(SitefinityInputFieldInfo fieldInfo)
            : base(fieldInfo)
        {
            this.SitefinityEdition = "PU";
            this.IsTrial = true;
        }

        public bool IsTrial
        {
            get;
            set;
        }

        public string SitefinityEdition
        {
            get;
            set;
        }

        /// <summary>
        /// Only a null or empty key is skipped; the value is passed on unchecked, even when it is
        /// null.
        /// </summary>
        private static void TrySetValue(string propertyName, string value, ArgumentsContainer container)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            container[propertyName] = value;
        }

        public override string GetArguments()
        {
            var installerOptions = new ArgumentsContainer();
            
            // Convert.ToString on a bool yields "True" or "False".
            TrySetValue("ISTRIAL", Convert.ToString(this.IsTrial), installerOptions);
            TrySetValue("PRODUCTSHORTNAME", SitefinityShortName, installerOptions);
            TrySetValue("SITEFINITYEDITION", this.SitefinityEdition, installerOptions);
            // Until SetCredentials runs, both credential fields are null and are still handed to
            // the container.
            TrySetValue("USEREMAIL", userEmail, installerOptions);
            TrySetValue("USERPASSWORD", userPassword, installerOptions);

            return installerOptions.ToString();
        }

        public void SetCredentials(string email, string password)
        {
            userEmail = email;
            userPassword = EncryptPassword(email, password);
        }

        public string EncryptPassword(string email, string password)
        {
           // Unprotecting needs the same entropy, so the same email and the year it was protected
           // in, plus the same Windows user, since the scope is CurrentUser.
           var entropy = System.Text.Encoding.UTF8.GetBytes(email + DateTime.Now.Year.ToString());
           var passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
           return System.Convert.ToBase64String(
                System.Security.Cryptography.ProtectedData.Protect(passwordBytes, entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
        } 
    }
}
