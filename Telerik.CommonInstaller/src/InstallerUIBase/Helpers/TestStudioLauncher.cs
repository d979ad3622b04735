/*
 * Starts Test Studio by reading its install folder from the machine-wide registry and launching
 * the executable found under that folder.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Win32;

    public class TestStudioLauncher
    {
        const string TestStudioKeyPath = @"Software\Telerik\TestStudio\InstallerProperties";
        const string TestStudioRelativePath = @"Bin\Telerik.TestStudio.exe";
        /// <summary>
        /// Virtual, so a subclass can replace how the launch happens.
        /// </summary>
        public virtual void  Launch()
        {
            string installDir = null;
            using (RegistryKey tsRegKey = Registry.LocalMachine.OpenSubKey(TestStudioKeyPath))
            {
                // A missing key throws InvalidOperationException before any process is started.
                if (tsRegKey == null)
                {
                    throw new InvalidOperationException("TestStudio is not installed.");
                }
                installDir = tsRegKey.GetValue("InstallDir").ToString();
            }

            // Path.Combine inserts a separator when InstallDir lacks a trailing one.
            string tsPath = Path.Combine(installDir, TestStudioRelativePath);
            Process.Start(tsPath);
        }
    }
}
