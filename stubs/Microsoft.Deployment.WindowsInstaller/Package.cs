// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): the
// package that InstallProduct reads. An .msi here is a small UTF-8 text file of Key=Value lines
// (blank lines and lines starting with '#' are skipped):
//
//   ProductCode={6F9E1C0A-0000-4000-8000-000000000001}   required
//   UpgradeCode={6F9E1C0A-0000-4000-8000-0000000000FF}
//   ProductName=Sample Product
//   ProductVersion=1.2.3
//   Feature=Core                                          one line per feature
//   Feature=Docs
//   Fail=Disk write error                                 optional: the install sends this text
//                                                         as an Error message and fails
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// A package file read into its product data.
    /// </summary>
    internal class Package
    {
        public string ProductCode { get; private set; }

        public string UpgradeCode { get; private set; }

        public string ProductName { get; private set; }

        public Version ProductVersion { get; private set; }

        public List<string> Features { get; private set; }

        public string FailureText { get; private set; }

        /// <summary>
        /// A missing or unreadable file, or one without a valid ProductCode, throws
        /// InstallerException, as a package that cannot be opened does.
        /// </summary>
        public static Package Read(string path)
        {
            try
            {
                var package = new Package { Features = new List<string>(), ProductVersion = new Version(0, 0) };
                foreach (var line in File.ReadAllLines(path))
                {
                    var separator = line.IndexOf('=');
                    if (line.TrimStart().StartsWith("#") || separator < 0)
                    {
                        continue;
                    }

                    var key = line.Substring(0, separator).Trim();
                    var value = line.Substring(separator + 1).Trim();
                    switch (key)
                    {
                        case "ProductCode":
                            package.ProductCode = ProductTable.NormalizeCode(value);
                            break;
                        case "UpgradeCode":
                            package.UpgradeCode = ProductTable.NormalizeCode(value);
                            break;
                        case "ProductName":
                            package.ProductName = value;
                            break;
                        case "ProductVersion":
                            package.ProductVersion = new Version(value);
                            break;
                        case "Feature":
                            package.Features.Add(value);
                            break;
                        case "Fail":
                            package.FailureText = value;
                            break;
                    }
                }

                if (package.ProductCode == null)
                {
                    throw new FormatException("The package has no ProductCode.");
                }

                return package;
            }
            catch (Exception e)
            {
                throw new InstallerException(string.Format("This installation package could not be opened ({0}): {1}", path, e.Message));
            }
        }
    }
}
