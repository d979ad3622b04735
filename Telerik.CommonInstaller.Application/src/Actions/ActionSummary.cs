/*
 * Immutable record of one product action, holding the product version, its finish state, its error
 * details and whether it was an install, an uninstall or another action. All values are fixed by
 * the constructor, and the private setters allow no later change from outside the class.
 */
using System;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Actions
{
	public class ActionSummary
	{
		/// <summary>
		/// Other covers every action that is neither an install nor an uninstall.
		/// </summary>
		public enum ActionType
		{
			Other,
			Install,
			Uninstall
		}

		public ActionSummary(IProductVersionInfo product, FinishState finishState, IProductInstallationErrorInfo errorInfo, ActionType actionType)
		{
            this.Product = product;
            this.FinishState = finishState;
            this.ErrorInfo = errorInfo;
            this.Type = actionType;
		}

		public ActionType Type { get; private set; }

        public IProductVersionInfo Product { get; private set; }

        public FinishState FinishState { get; private set; }

        public IProductInstallationErrorInfo ErrorInfo { get; private set; }
	}
}
