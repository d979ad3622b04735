/*
 * Exposes a readable suspended state and an event raised whenever that state changes.
 */
using System;

namespace Telerik.CommonInstaller.Operations.Interfaces
{
    public interface ISuspendableOperationStateCookie
    {
        event EventHandler SuspendedStateChanged;

        bool Suspended { get; }
    }
}
