/*
 * Accepts a path only if it is non-empty, passes Path.GetFullPath, is rooted, and its root
 * directory exists.
 */
using System;
using System.IO;
using System.Linq;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public class PathValidator
	{
		public static bool IsPathValid(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}

			try
			{
				Path.GetFullPath(path);
			}
			catch (Exception)
			{
				return false;
			}

			if (!Path.IsPathRooted(path))
			{
				return false;
			}

			string root = Path.GetPathRoot(path);
			if (!Directory.Exists(root))
			{
				return false;
			}

			// A colon that is not last must be followed by a backslash, so C:\x passes but C:x
			// fails.
			if (path.Contains(':') && path.LastIndexOf(':') < path.Length - 1)
			{
				return path[path.LastIndexOf(':') + 1] == '\\';
			}

			return true;
		}
	}
}
