/*
 * Adapts the static SingleSignOnHelper to the ISingleSignOnHelper interface. Its account info
 * becomes a UserCredential, with the mail as Name and the token as HashedKey.
 */
using Telerik.StandaloneUtils;
using Telerik.WebSite.DataContracts;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.SystemWrappers.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal class UserCredentialRepository : ISingleSignOnHelper
    {
        public void ClearSavedInfo()
        {
            SingleSignOnHelper.ClearSavedInfo();
        }

        public void SaveInfo(string mail, string token)
        {
            SingleSignOnHelper.SaveInfo(mail, token);
        }

        public UserCredential LoadInfo()
        {
            AccountInfo accInfo = SingleSignOnHelper.LoadInfo();
            // A null or empty token means the user is not remembered. If the helper returns null
            // account info, this line throws.
            var isRemembered = !string.IsNullOrEmpty(accInfo.Token);
            var userCredential = new UserCredential()
            {
                Name = accInfo.Mail,
                HashedKey = accInfo.Token,
                IsRemembered = isRemembered
            };

            return userCredential;
        }
    }
}
