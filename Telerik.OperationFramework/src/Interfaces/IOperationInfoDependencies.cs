/*
 * Describes a countable set of start infos that can list the start infos a given one depends on.
 */
using System.Collections.Generic;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.Interfaces
{
    public interface IOperationInfoDependencies : IEnumerable<OperationStartInfoBase>
    {
        int Count { get; }
        IEnumerable<OperationStartInfoBase> GetDependencies(OperationStartInfoBase operationInfo);
    }
}
