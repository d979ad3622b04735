/*
 * Deletes the files in the installer's download directory through an injectable file-system
 * operator; the public constructor wires up the default locator and operator.
 */
using Telerik.CommonInstaller.SystemWrappers.FileSystem;
using Telerik.CommonInstaller.SystemWrappers.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public class DirectoryCleaner
	{
		private readonly DirectoryLocator directoryLocator;
		private readonly IFileSystemOperator fileSystemOperator;

		public DirectoryCleaner()
			: this(new DirectoryLocator(), new FileSystemOperator())
		{
		}

		internal DirectoryCleaner(DirectoryLocator directoryLocator, IFileSystemOperator fileOperator)
		{
			this.directoryLocator = directoryLocator;
			this.fileSystemOperator = fileOperator;
		}

		public void CleanDownloads()
		{
			string downloadDir = this.directoryLocator.GetDownloadDirectory();

			// A missing directory is not an error, and cleaning simply does nothing.
			if (!this.fileSystemOperator.DirectoryExists(downloadDir))
			{
				return;
			}

			// The directory itself is kept; only the files the operator lists for *.* are deleted.
			foreach (string file in this.fileSystemOperator.GetDirectoryFiles(downloadDir, "*.*"))
			{
				this.fileSystemOperator.DeleteFile(file);
			}
		}
	}
}
