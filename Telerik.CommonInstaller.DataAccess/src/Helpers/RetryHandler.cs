using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Telerik.CommonInstaller.DataAccess.Exceptions;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Runs a service call and repeats it a few times, a second apart, while it fails for a
    /// connectivity reason (no answer, a timeout or a server error). Each retry is first reported
    /// to the given callback with its number and the failure; the last failure is thrown.
    /// </summary>
    public static class RetryHandler
    {
        private const int MaxRetryCount = 3;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        public static void Execute(Action action, Action<int, Exception> onRetry)
        {
            Execute<object>(() =>
            {
                action();
                return null;
            }, onRetry);
        }

        public static T Execute<T>(Func<T> func, Action<int, Exception> onRetry)
        {
            for (int retryCount = 1; ; retryCount++)
            {
                try
                {
                    return func();
                }
                catch (Exception e) when (retryCount <= MaxRetryCount && IsTransient(e))
                {
                    onRetry(retryCount, e);
                    Thread.Sleep(RetryDelay);
                }
            }
        }

        private static bool IsTransient(Exception e)
        {
            if (e is FaultException)
            {
                return false;
            }

            if (e is CommunicationException || e is TimeoutException)
            {
                return true;
            }

            // A web failure with no answer, or a server error, may pass; a client error will not.
            WebException webException = InnerExceptionSearcher.GetInnerWebException(e);
            var response = webException == null ? null : webException.Response as HttpWebResponse;
            return webException != null && (response == null || (int)response.StatusCode >= 500);
        }
    }
}
