/*
 * Re-raises web-exception events from a ProductVersionServiceWrapper to its own subscribers, with
 * itself as the sender. It subscribes on construction and unsubscribes on Dispose.
 */
using System;
using Telerik.CommonInstaller.DataAccess;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class CommunicationExceptionHandler : IDisposable
    {
        private readonly ProductVersionServiceWrapper productVersionServiceWrapper;

        public CommunicationExceptionHandler(ProductVersionServiceWrapper productVersionServiceWrapper)
        {
            this.productVersionServiceWrapper = productVersionServiceWrapper;

            this.productVersionServiceWrapper.WebExceptionOccurred += DataAccess_WebExceptionOccurred;
        }

        public static CommunicationExceptionHandler CreateDefault()
        {
            // Attaches to the shared ProductVersionServiceWrapper.Instance. That instance keeps
            // this handler reachable, and keeps it forwarding, until Dispose is called.
            return new CommunicationExceptionHandler(ProductVersionServiceWrapper.Instance);
        }

        public event EventHandler<ErrorEventArgs> WebExceptionOccurred;

        public void Dispose()
        {
            // Removing a handler that is not attached does nothing, so calling Dispose twice does
            // no harm.
            productVersionServiceWrapper.WebExceptionOccurred -= DataAccess_WebExceptionOccurred;
        }

        private void DataAccess_WebExceptionOccurred(object sender, ErrorEventArgs e)
        {
            RaiseWebExceptionOccurred(e);
        }

        private void RaiseWebExceptionOccurred(ErrorEventArgs args)
        {
            if (WebExceptionOccurred != null)
            {
                WebExceptionOccurred(this, args);
            }
        }
    }
}
