/*
 * Collects the outcome of each installer action and reduces them to one finish state for the whole
 * run, with failure taking priority over cancellation.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Actions
{
	public class InstallationSummary
	{
		private readonly List<ActionSummary> actionSummaries;

		public InstallationSummary()
		{
			this.actionSummaries = new List<ActionSummary>();
		}

		/// <summary>
		/// GetActionSummaries
		/// </summary>
		public virtual List<ActionSummary> ActionSummaries
		{
			get { return this.actionSummaries; }
		}

		public void Add(ActionSummary actionSummary)
		{
			this.actionSummaries.Add(actionSummary);
		}

		public FinishState GetOverallFinishState()
		{
			// Failure outranks everything else, so one failed action among many successful ones
			// gives Failed.
			var failedSummaryFound = this.actionSummaries.Where(s => s.FinishState == FinishState.Failed);
			if (failedSummaryFound.Count() > 0)
			{
				return FinishState.Failed;
			}

			var cancelledSummaryFound = this.actionSummaries.Where(s => s.FinishState == FinishState.Cancelled);
			// Having no summaries at all also yields Cancelled, so Success needs at least one
			// action and no failed or cancelled one.
			if (cancelledSummaryFound.Count() > 0 || this.actionSummaries.Count == 0)
			{
				return FinishState.Cancelled;
			}

			return FinishState.Success;
		}
	}
}
