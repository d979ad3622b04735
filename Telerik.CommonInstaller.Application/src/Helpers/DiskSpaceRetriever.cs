using System.IO;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The free space of the drive with the given root.
    /// </summary>
    public class DiskSpaceRetriever
    {
        public DiskSpaceRetriever(string root)
        {
            this.Path = root;
        }

        public string Path { get; private set; }

        public double GetAvailableFreeSpaceMB()
        {
            return new DriveInfo(this.Path).GetAvailableFreeSpaceMB();
        }
    }
}
