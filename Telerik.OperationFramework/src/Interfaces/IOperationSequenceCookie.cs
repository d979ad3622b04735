/*
 * Describes a handle for a sequence that holds its operations' cookies and can start or cancel it.
 */
using System.Collections.Generic;

namespace Telerik.OperationFramework.Interfaces
{
    public interface IOperationSequenceCookie
    {
        List<IOperationStateCookie> OperationCookies { get; }

        void StartSequence();

        void CancelSequence();
    }
}
