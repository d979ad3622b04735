/*
 * Saves, loads and clears a single user credential by passing the mail and token to
 * SingleSignOnHelper and mapping the loaded account info into a UserCredential.
 */
using Telerik.StandaloneUtils;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.CredentialsRepository
{
    internal class UserCredentialRepository : IUserCredentialRepository
    {
        public void ClearCredential()
        {
            SingleSignOnHelper.ClearSavedInfo();
        }

        public void SetCredential(string mail, string token)
        {
            SingleSignOnHelper.SaveInfo(mail, token);
        }

        public UserCredential GetCredential()
        {
            AccountInfo accountInfo = SingleSignOnHelper.LoadInfo();
            // Mail becomes Name and Token becomes HashedKey, the same pair SetCredential stores in
            // that order.
            return new UserCredential()
            {
                Name = accountInfo.Mail,
                HashedKey = accountInfo.Token
            };
        }
    }
}
