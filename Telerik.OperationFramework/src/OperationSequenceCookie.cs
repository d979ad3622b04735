/*
 * Handle returned by QueueSequence that exposes the per-operation cookies and forwards start and
 * cancel requests to its sequence. OperationCookies returns the stored list itself, so changes a
 * caller makes to it affect this cookie.
 */
using System.Collections.Generic;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework
{
	public class OperationSequenceCookie : IOperationSequenceCookie
	{
		internal OperationSequenceCookie(List<IOperationStateCookie> cookies, OperationSequence sequence)
		{
			this.cookies = cookies;
			this.sequence = sequence;
		}

        public List<IOperationStateCookie> OperationCookies
        {
			get { return this.cookies; }
        }

		public void StartSequence()
		{
			this.sequence.Start();
		}

		public void CancelSequence()
		{
			this.sequence.CancelSequence();
		}

		private readonly List<IOperationStateCookie> cookies;
		private readonly OperationSequence sequence;
	}
}
