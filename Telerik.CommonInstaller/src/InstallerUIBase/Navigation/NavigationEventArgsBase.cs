/*
 * Empty EventArgs subclass carried by view models' Navigated events.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    using System;

    public class NavigationEventArgsBase : EventArgs
    {
    }
}
