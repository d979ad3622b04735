namespace Telerik.CommonInstaller.Installation.Helpers
{
    using System.Threading;
    using DialogHandler;

    /// <summary>
    /// Used to detect if another MSI is currently performing an operation.
    /// </summary>
    public class InstallationConcurrencyHelper
    {
        /*
        http://msdn.microsoft.com/en-us/library/aa369524.aspx
        The Windows Installer engine opens a named mutex during installation operations to prevent the initiation of a second concurrent installation, 
        and to publish install state for client applications. The mutex is normally available, but it is closed when:
        - An installation operation that locks the database is in progress.
        - Powershell creates a managed object based on the Win32_Product or WindowsInstaller.installer namespaces.
        - The Windows Installer service is starting, and its Service Configuration mutex is clased before it performs it's mutex state update and exits.

        
        Note: A process should never attempt to acquire or open a handle to the Windows Installer mutex. 
              If the mutex is owned by the Windows Installer service, an attempt to open or acquire the shared mutex may lead to a deadlock on the mutex.
              To discover if an installation operation is in process or to wait for an operation to complete, use the methods provided with the Windows Installer COM API.
        */

        private const string WindowsInstallerMutex = @"Global\_MSIExecute";
        private readonly DialogHandlerBase dialogHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationConcurrencyHelper" /> class.
        /// </summary>
        /// <param name="dialogHandler">The <see cref="DialogHandlerBase"/> which handles dialogs and uses a <see cref="IDialogHandlerResolver"/> for showing the appropriate dialog.</param>
        public InstallationConcurrencyHelper(DialogHandlerBase dialogHandler)
        {
            this.dialogHandler = dialogHandler;            
        }

        /// <summary>
        /// Displays a dialog that informs the user that another MSI is currently running and handles accordingly.
        /// </summary>
        /// <returns>False if the user wants to break, true otherwise</returns>
        public bool EnsureWindowsInstallerNotRunning()
        {
            InstallerMessageResult userChoice;

            // Repeats the check after every Retry. Returns true once no installation is detected,
            // false as soon as the user picks anything other than Retry.
            do
            {
                if (!this.CheckWindowsInstallerRunning())
                {
                    return true;
                }

                // Blocks until the handler answers; only Retry loops, and Cancel or any other
                // result ends with false.
                userChoice = this.dialogHandler.OnDialogRequest(
                    "Another installation is in progress. You must complete that installation before continuing this one.",
                    DialogType.InstallationInProgress,
                    InstallerMessageButtons.RetryCancel);
            } 
            while (userChoice == InstallerMessageResult.Retry);

            return false;
        }

        /// <summary>
        /// Attempts to detect if another MSI is currently performing an operation.
        /// </summary>
        /// <returns>True if another MSI is running, false otherwise.</returns>
        private bool CheckWindowsInstallerRunning()
        {
            // Opens or creates the named mutex without taking ownership; the Global prefix makes
            // it visible across sessions.
            using (var mutex = new Mutex(false, InstallationConcurrencyHelper.WindowsInstallerMutex))
            {
                bool activeMutexAcuired = false;
                
                try
                {
                    // Waits up to one second. Acquiring it means no installation holds it; a
                    // timeout means another installation owns it.
                    activeMutexAcuired = mutex.WaitOne(1000);
                    return !activeMutexAcuired;
                }
                catch (AbandonedMutexException)
                {
                    // normally if a mutex is abandoned then it has been removed due to a crash and is safe to be used.
                    activeMutexAcuired = true;
                    return false;
                }
                finally
                {
                    // Released only when acquired here, because ReleaseMutex on a mutex this
                    // thread does not own throws.
                    if (activeMutexAcuired)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
    }
}
