/*
 * A view that callers can close without knowing its concrete window type.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface IView
    {
        void Close();
    }
}
