/*
 * Carries the navigation action the web installer requests, fixed at construction because the
 * setter is private.
 */
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
namespace Telerik.CommonInstaller.WebInstaller.Navigation
{
  public class NavigationEventArgs : NavigationEventArgsBase
  {
    public NavigationEventArgs(NavigationAction action)
    {
      this.Action = action;
    }

    public NavigationAction Action { get; private set; }
  }
}
