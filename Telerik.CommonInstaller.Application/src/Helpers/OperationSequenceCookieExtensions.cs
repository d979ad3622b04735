/*
 * Reports whether every operation in a sequence cookie has reached a finished state, stopping at
 * the first one that has not.
 */
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal static class OperationSequenceCookieExtensions
    {
        public static bool AllOperationsFinished(this IOperationSequenceCookie operationSequenceCookie)
        {
            foreach (IOperationStateCookie cookie in operationSequenceCookie.OperationCookies)
            {
                if (!cookie.OperationFinished())
                {
                    return false;
                }
            }

            // An empty sequence reaches this line, so it counts as finished.
            return true;
        }
    }
}
