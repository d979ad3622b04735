/*
 * Reports whether the current Windows identity is in the built-in Administrators role. Under UAC,
 * a non-elevated process of an admin account reports false.
 */
using System.Security.Principal;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class AdminPrivilegesChecker
    {
        public static bool CheckUserHasAdminPrivileges()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return true;
            }
            return false;
        }
    }
}
