/*
 * Declares a public class in the Helpers namespace that has no members.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    public class DownloadMirrorValidator
    {
    }
}
