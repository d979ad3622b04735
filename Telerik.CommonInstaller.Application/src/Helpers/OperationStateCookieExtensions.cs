/*
 * Treats an operation as finished when it failed, succeeded or was blocked, so a blocked operation
 * counts as finished just like a completed one.
 */
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class OperationStateCookieExtensions
    {
        public static bool OperationFinished(this IOperationStateCookie cookie)
        {
            return cookie.OperationState == OperationState.FinishedFailed ||
                   cookie.OperationState == OperationState.Blocked ||
                   cookie.OperationState == OperationState.FinishedSuccessfully;
        }
    }
}
