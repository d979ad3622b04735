/*
 * Carries one dialog request from DialogHandler to the UI and the answer back. The request fields
 * are fixed at construction, and DialogResult, the only publicly settable property, holds the
 * subscriber's choice.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public class DialogRequestedEventArgs : EventArgs
	{
		public DialogRequestedEventArgs(RequestedDialogType dialogType, string title, string message, InstallerMessageButtons buttons)
		{
			DialogType = dialogType;
			Title = title;
			Message = message;
			DialogOptions = buttons.ToDialogOptionsList();
		}

		public DialogOption DialogResult { get; set; }

		public List<DialogOption> DialogOptions { get; private set; }

		public RequestedDialogType DialogType { get; private set; }

		public string Message { get; private set; }

		public string Title { get; private set; }
	}
}
