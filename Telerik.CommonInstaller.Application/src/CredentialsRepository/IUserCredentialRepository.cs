using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.CredentialsRepository
{
    /// <summary>
    /// Keeps the signed-in user's e-mail and token.
    /// </summary>
    public interface IUserCredentialRepository
    {
        void ClearCredential();

        void SetCredential(string mail, string token);

        UserCredential GetCredential();
    }
}
