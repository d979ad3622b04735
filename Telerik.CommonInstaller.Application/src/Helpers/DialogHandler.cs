/*
 * Turns installer prompts and download-retry questions into DialogRequested events. The UI answers
 * by setting DialogResult on the event args, and the handler reads that result back after the
 * event returns, so subscribers must answer synchronously. Each kind of request gets a fixed
 * title.
 */
using System;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public class DialogHandler
	{
		public event EventHandler<DialogRequestedEventArgs> DialogRequested;

		public InstallerMessageResult OnInstallerDialogRequest(string message, DialogType dialogType, InstallerMessageButtons buttons)
		{
			switch (dialogType)
			{
				// A restart prompt offers only OK and returns OK whatever the subscriber chose.
				case DialogType.AutoExit:
					{
						DialogRequestedEventArgs dialogRequestedEventArgs = new DialogRequestedEventArgs(
							RequestedDialogType.RestartRequired, "Machine Restart Required", message, InstallerMessageButtons.OK);
						RaiseDialogRequested(dialogRequestedEventArgs);

						return InstallerMessageResult.OK;
					}

				case DialogType.MsiInstallation:
					{
						DialogRequestedEventArgs dialogRequestedEventArgs = new DialogRequestedEventArgs(
							RequestedDialogType.InstallationInProgress, "Windows Installation in Progress", message, buttons);
						RaiseDialogRequested(dialogRequestedEventArgs);

						// The subscriber's choice is converted back to the installer's result
						// type, and any option without a mapping becomes OK.
						return dialogRequestedEventArgs.DialogResult.ToInstallerMessageResult();
					}

				default:
					{
						DialogRequestedEventArgs dialogRequestedEventArgs = new DialogRequestedEventArgs(
							RequestedDialogType.Default, "Installer Message", message, buttons);
						RaiseDialogRequested(dialogRequestedEventArgs);

						return dialogRequestedEventArgs.DialogResult.ToInstallerMessageResult();
					}
			}
		}

		public bool CheckShouldRetryDownloadOnConnectionProblem(string lastDownloadError)
		{
			return CheckShouldRetryDownload(RequestedDialogType.DownloadRetryRequest, "Connection Problem (Product download failed)", lastDownloadError);
		}

		/// <summary>
		/// A hash mismatch uses the default dialog type while a connection problem uses the
		/// retry-request type; both offer Retry and Cancel.
		/// </summary>
		public bool CheckShouldRetryDownloadOnHashMismatch(string lastDownloadError)
		{
			return CheckShouldRetryDownload(RequestedDialogType.Default, "Product download failed", lastDownloadError);
		}

		private bool CheckShouldRetryDownload(RequestedDialogType dialogType, string dialogTitle, string lastDownloadError)
		{
			DialogRequestedEventArgs dialogRequestedEventArgs = new DialogRequestedEventArgs(dialogType,
				dialogTitle, lastDownloadError, InstallerMessageButtons.RetryCancel);
			this.RaiseDialogRequested(dialogRequestedEventArgs);

			// Any answer other than Retry means the download is not retried.
			return dialogRequestedEventArgs.DialogResult == DialogOption.Retry;
		}

		private void RaiseDialogRequested(DialogRequestedEventArgs args)
		{
			// Without subscribers the event is skipped and the args keep their initial
			// DialogResult.
			if (DialogRequested != null)
			{
				DialogRequested(this, args);
			}
		}
	}
}
