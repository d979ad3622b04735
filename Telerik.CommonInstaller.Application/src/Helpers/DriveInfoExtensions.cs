/*
 * Converts a drive's available free space from bytes to mebibytes; for example, 5,242,880 bytes /
 * 1,048,576 gives 5.0.
 */
using System.IO;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class DriveInfoExtensions
    {
        private const int BytesInMb = 1024 * 1024;

        public static double GetAvailableFreeSpaceMB(this DriveInfo driveInfo)
        {
            return (double)driveInfo.AvailableFreeSpace / BytesInMb;
        }
    }
}
