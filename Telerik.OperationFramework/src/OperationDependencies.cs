/*
 * Holds the operations of one queued sequence together with the operations each depends on, built
 * from the start-info dependency graph by mapping every info to its ObservableOperation. Callers
 * ask which operations may start now, remove entries as they finish, and enumerate operations or
 * cookies in insertion order. An operation is ready once each of its dependencies is Completed,
 * Cancelled or Failed, so a failed dependency does not block the operations after it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.OperationFramework
{
	internal class OperationDependencies : IOperationDependencies, IEnumerable<ObservableOperation>
	{
        public OperationDependencies(IOperationInfoDependencies operationInfos, Dictionary<OperationStartInfoBase, ObservableOperation> operations)
		{
			this.operationDependencies = new List<KeyValuePair<ObservableOperation, IEnumerable<ObservableOperation>>>();
            // Initialize indexes the dictionary for every info and every dependency, so a
            // KeyNotFoundException results if any of them is missing from it.
            this.Initialize(operationInfos, operations);
		}

        public IEnumerator<ObservableOperation> GetEnumerator()
        {
            foreach (var operation in this.operationDependencies)
            {
                yield return operation.Key;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

		public int OperationCount
		{
			get { return this.operationDependencies.Count; }
		}

        public IEnumerable<IOperationStateCookie> GetCookies()
		{

            // Select is deferred, so the cookies reflect the list as it is when enumerated, after
            // any Remove calls.
            return this.operationDependencies.Select((operation) =>
			{
				return operation.Key.Cookie;
			});
		}

		/// <summary>
		/// Builds a new set on each call; because running operations count as ready, the set can
		/// include operations that were already started.
		/// </summary>
		public HashSet<ObservableOperation> GetOperationsReadyToStart()
		{
            var result = this.operationDependencies
				.Where((kvp) =>
				{
					return this.IsOperationReadyToStart(kvp);
				})
			.Select((kvp) => kvp.Key);

            return new HashSet<ObservableOperation>(result);
        }

		public void Remove(ObservableOperation observableOperation)
		{
			// Matches keys by reference and removes all matching entries; an operation not in the
			// list is ignored.
			this.operationDependencies.RemoveAll((kvp) => kvp.Key == observableOperation);
		}

        private void Initialize(IOperationInfoDependencies operationInfos, Dictionary<OperationStartInfoBase, ObservableOperation> operations)
		{
			foreach (OperationStartInfoBase info in operationInfos)
			{
				var operation = operations[info];
				var dependencies = this.GetDependencies(info, operationInfos, operations);
				var keyValuePair = new KeyValuePair<ObservableOperation, IEnumerable<ObservableOperation>>(operation, dependencies);

				this.operationDependencies.Add(keyValuePair);
			}
		}

        private List<ObservableOperation> GetDependencies(OperationStartInfoBase operationInfo, IOperationInfoDependencies operationInfos, Dictionary<OperationStartInfoBase, ObservableOperation> operations)
        {
            var result = new List<ObservableOperation>();

			foreach(OperationStartInfoBase dependency in operationInfos.GetDependencies(operationInfo))
            {
				var observableOperation = operations[dependency];
				result.Add(observableOperation);
            }

            return result;
        }

        private bool IsOperationReadyToStart(KeyValuePair<ObservableOperation, IEnumerable<ObservableOperation>> operation)
        {
            if (operation.Value == null)
            {
                return true;
            }

            // A running operation is reported ready regardless of its dependencies.
            if (operation.Key.Cookie.OperationState == OperationState.Running)
            {
                return true;
            }

            // Example: dependencies in states Completed and Pending give false; Completed and
            // Failed give true; an empty dependency list gives true.
            foreach (var dependency in operation.Value)
            {
                if (dependency.Cookie.OperationState != OperationState.Completed &&
                    dependency.Cookie.OperationState != OperationState.Cancelled &&
                    dependency.Cookie.OperationState != OperationState.Failed)
                {
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// An ordered list of pairs, so enumeration and GetCookies follow the order in which the
		/// infos were enumerated.
		/// </summary>
		private List<KeyValuePair<ObservableOperation, IEnumerable<ObservableOperation>>> operationDependencies;
	}
}
