/*
 * Maps each DialogOption the UI returns onto the installer's InstallerMessageResult of the same
 * name.
 */
using InstallerMessageResult = Telerik.CommonInstaller.Installation.Helpers.InstallerMessageResult;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public static class DialogOptionExtensions
	{
		public static InstallerMessageResult ToInstallerMessageResult(this DialogOption dialogOption)
		{
			switch (dialogOption)
			{
				case DialogOption.Abort:
					return InstallerMessageResult.Abort;

				case DialogOption.Cancel:
					return InstallerMessageResult.Cancel;

				case DialogOption.Ignore:
					return InstallerMessageResult.Ignore;

				case DialogOption.No:
					return InstallerMessageResult.No;

				case DialogOption.None:
					return InstallerMessageResult.None;

				case DialogOption.OK:
					return InstallerMessageResult.OK;

				case DialogOption.Close:
					return InstallerMessageResult.Close;

				case DialogOption.Retry:
					return InstallerMessageResult.Retry;

				case DialogOption.Yes:
					return InstallerMessageResult.Yes;

				// Any option not listed above falls back to OK, so an unmapped UI choice reads as
				// acceptance rather than causing an error.
				default:
					return InstallerMessageResult.OK;
			}
		}
	}
}
