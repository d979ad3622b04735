using System.Diagnostics;

namespace Telerik.CommonInstaller.Application.Helpers
{
	/// <summary>
	/// Checks if another instance of the application is available and sets the focus back to the existing window and application
	/// </summary>
	public static class ExistingApplicationInstanceHelper
	{
		/// <summary>
		/// Returns true only if another process with the same name was found and its window call
		/// succeeded. Only the first such process is acted on.
		/// </summary>
		public static bool TryActivateExistingInstance()
		{
			Process currentProcess = Process.GetCurrentProcess();
			Process[] allProcesses = Process.GetProcessesByName(currentProcess.ProcessName);

			foreach (Process otherProcess in allProcesses)
			{
				if (otherProcess.Id != currentProcess.Id)
				{
					// If we are iconic, return back to normal
					if (NativeMethods.IsIconic(otherProcess.MainWindowHandle))
					{
						// A minimised window is only restored and is not brought to the
						// foreground.
						return NativeMethods.ShowWindowAsync(otherProcess.MainWindowHandle, NativeMethods.SwRestore);
					}
					
					return NativeMethods.SetForegroundWindow(otherProcess.MainWindowHandle);
				}
			}

			return false;
		}
	}
}
