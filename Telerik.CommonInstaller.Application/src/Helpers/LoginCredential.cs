/*
 * Immutable holder pairing an e-mail with whether its hash is remembered; the constructor alone
 * sets both.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    public class LoginCredential
    {
        public LoginCredential(string email, bool isRemembered)
        {
            this.Email = email;
            this.IsHashRemembered = isRemembered;
        }

        public string Email { get; private set; }

        public bool IsHashRemembered { get; private set; }
    }
}
