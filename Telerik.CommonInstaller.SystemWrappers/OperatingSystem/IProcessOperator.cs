/*
 * Starts an external program through an interface. ProcessOperator launches it and returns without
 * waiting.
 */
using System.Diagnostics;

namespace Telerik.CommonInstaller.SystemWrappers.OperatingSystem
{
    /// <summary>
    /// Starts processes.
    /// </summary>
    public interface IProcessOperator
    {
        /// <summary>
        /// Each argument sets the ProcessStartInfo property of the same meaning.
        /// </summary>
        void Start(string arguments, bool createNoWindow, string fileName, bool useShellExecute, ProcessWindowStyle windowStyle);
    }
}
