/*
 * View model base that adds a settable IView reference to ViewModelBase and no other behavior.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

    public class AdvancedViewModelBase : ViewModelBase
    {
        public IView View { get; set; }

        #region Ctor

        public AdvancedViewModelBase()
            : base()
        { }

        #endregion
    }
}
