/*
 * A named item whose checked state can be set, with an event declared for changes to it.
 */
using System;

namespace Telerik.CommonInstaller.WebInstaller.Controls.Interfaces
{
    public interface ICheckableItem
    {
        event EventHandler IsCheckedChanged;

        string Name { get; }

        bool IsChecked { get; set; }
    }
}
