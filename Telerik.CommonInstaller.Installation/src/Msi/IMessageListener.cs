/*
 * Contract for switching a Windows Installer external UI handler on and off, and reporting whether
 * it is active.
 */
namespace Telerik.CommonInstaller.Installation.Msi
{
    using Microsoft.Deployment.WindowsInstaller;

    public interface IMessageListener
    {
        bool IsListening
        {
            get;
        }

        void StartListening(ExternalUIHandler handler);

        void StopListening();
    }
}
