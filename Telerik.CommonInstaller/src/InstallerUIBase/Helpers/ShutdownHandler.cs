/*
 * Relays a two-step shutdown through events. RequestShutdown raises ShutdownStarted with this as
 * sender and the caller's own CancelEventArgs, so the caller can read Cancel once subscribers
 * return. ExecuteShutdown raises ShutdownExecuted and passes its sender and arguments through
 * unchanged. With no subscribers, either call does nothing.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System;
    using System.ComponentModel;

    public class ShutdownHandler
    {
        public void RequestShutdown(CancelEventArgs cancelEventArgs)
        {
            OnShutdownStarted(cancelEventArgs);
        }

        public void ExecuteShutdown(object sender, EventArgs e)
        {
            OnShutdownExecuted(sender, e);
        }

        public event EventHandler<CancelEventArgs> ShutdownStarted;

        public event EventHandler ShutdownExecuted;

        private void OnShutdownStarted(CancelEventArgs eventArgs)
        {
            if (ShutdownStarted != null)
            {
                ShutdownStarted(this, eventArgs);
            }
        }

        private void OnShutdownExecuted(object sender, EventArgs e)
        {
            if (ShutdownExecuted != null)
            {
                ShutdownExecuted(sender, e);
            }
        }
    }
}
