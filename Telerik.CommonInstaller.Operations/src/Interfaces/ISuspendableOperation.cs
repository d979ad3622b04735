/*
 * Operation that raises one event when it is suspended and another when it resumes.
 */
using System;

namespace Telerik.CommonInstaller.Operations.Interfaces
{
    public interface ISuspendableOperation
    {
        event EventHandler Suspended;
        event EventHandler Unsuspended;
    }
}
