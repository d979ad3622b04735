/*
 * Implements IFileSystemOperator by passing each call straight to the .NET file, directory and
 * version APIs on the local disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Telerik.CommonInstaller.SystemWrappers.FileSystem
{
    /// <summary>
    /// Performs the file system operations on the local disk.
    /// </summary>
    public class FileSystemOperator : IFileSystemOperator
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void DeleteFile(string path)
        {
            // File.Delete does nothing when the file is missing, but it throws when the folder is
            // missing.
            File.Delete(path);
        }

        public IEnumerable<string> GetDirectoryFiles(string path, string searchPattern)
        {
            // Returns full paths from the top folder only.
            return Directory.GetFiles(path, searchPattern);
        }

        public Version GetFileVersion(string path)
        {
            var info = FileVersionInfo.GetVersionInfo(path);
            // Builds the version from the four numeric file-version parts. A file without a
            // version resource gives 0.0.0.0.
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
    }
}
