using System;
using System.Runtime.InteropServices;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The window functions of user32 that bring another instance's main window to the front.
    /// </summary>
    internal static class NativeMethods
    {
        internal const int SwRestore = 9;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
