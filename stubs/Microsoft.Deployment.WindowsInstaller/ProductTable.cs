// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): the
// machine's table of installed products. It is a text file, one product a line, its fields
// separated by tabs (ProductCode, UpgradeCode, ProductName, ProductVersion, local features
// separated by commas). The file is the path in the environment variable MSI_PRODUCTS_FILE, else
// WindowsInstaller\products.txt in the user's local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// One installed product.
    /// </summary>
    internal class ProductRecord
    {
        public string ProductCode;
        public string UpgradeCode;
        public string ProductName;
        public Version ProductVersion;
        public List<string> Features;
    }

    /// <summary>
    /// Reads and writes the installed products; codes are kept as upper-case braced GUIDs.
    /// </summary>
    internal static class ProductTable
    {
        private static readonly object TableLock = new object();

        public static string NormalizeCode(string code)
        {
            return new Guid(code).ToString("B").ToUpperInvariant();
        }

        public static List<ProductRecord> ReadAll()
        {
            lock (TableLock)
            {
                var path = GetPath();
                if (!File.Exists(path))
                {
                    return new List<ProductRecord>();
                }

                return File.ReadAllLines(path)
                    .Where(line => line.Length > 0)
                    .Select(line => line.Split('\t'))
                    .Select(fields => new ProductRecord
                    {
                        ProductCode = fields[0],
                        UpgradeCode = fields[1],
                        ProductName = fields[2],
                        ProductVersion = new Version(fields[3]),
                        Features = fields[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Null for a code that is not installed or is no GUID.
        /// </summary>
        public static ProductRecord Find(string productCode)
        {
            Guid code;
            if (productCode == null || !Guid.TryParse(productCode, out code))
            {
                return null;
            }

            return ReadAll().FirstOrDefault(p => p.ProductCode == NormalizeCode(productCode));
        }

        /// <summary>
        /// Adds or replaces the product's line; with record null the product's line is removed.
        /// </summary>
        public static void Save(string productCode, ProductRecord record)
        {
            lock (TableLock)
            {
                var records = ReadAll().Where(p => p.ProductCode != productCode).ToList();
                if (record != null)
                {
                    records.Add(record);
                }

                var path = GetPath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path, records.Select(p => string.Join("\t", p.ProductCode, p.UpgradeCode ?? string.Empty, p.ProductName ?? string.Empty, p.ProductVersion, string.Join(",", p.Features))));
            }
        }

        private static string GetPath()
        {
            var path = Environment.GetEnvironmentVariable("MSI_PRODUCTS_FILE");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsInstaller", "products.txt");
        }
    }
}
