using System.Web.Security;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class PasswordHelper
    {
        /// <summary>
        /// The result is always 14 characters: a fixed 7-character prefix followed by 7 random
        /// characters, at least 4 of them non-alphanumeric.
        /// </summary>
        public static string GeneratePassword()
        {
            // we add prefix and generate only seven random characters
            return "|{!]*}|" + Membership.GeneratePassword(7, 4);
        }
    }
}
