using System;
using System.Collections.Generic;

namespace Telerik.CommonInstaller.SystemWrappers.FileSystem
{
    /// <summary>
    /// The file and directory operations the installer needs, behind an interface.
    /// </summary>
    public interface IFileSystemOperator
    {
        bool FileExists(string path);

        bool DirectoryExists(string path);

        void CreateDirectory(string path);

        void DeleteFile(string path);

        IEnumerable<string> GetDirectoryFiles(string path, string searchPattern);

        /// <summary>
        /// The file version from the file's version resource.
        /// </summary>
        Version GetFileVersion(string path);
    }
}
