/*
 * Starts the executable at the stored path, passing "/command" followed by the fixed command
 * constant as its arguments; Process.Start returns without waiting for it to exit.
 */
using System.Diagnostics;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class VisualStudioWrapper
    {
        private const string SelectTelerikProjectTemplatesNodeCommand = "\"File.SelectProjectTemplate ^\"Telerik^\" N/A\"";
        private readonly string path;

        public VisualStudioWrapper(string path)
        {
            this.path = path;
        }

        public void LaunchOnTelerikProjectTemplates()
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = path,
                Arguments = string.Format( "/command {0}", SelectTelerikProjectTemplatesNodeCommand)
            });
        }
    }
}
