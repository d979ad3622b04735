/*
 * Gzip-compresses a byte array in memory and returns the compressed bytes.
 */
using System.IO;
using System.IO.Compression;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Compresses with gzip, to match the gzip Content-Encoding header.
    /// </summary>
    public class GZip : IArchivator
    {
        public byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }

                // This runs after the inner using has disposed the gzip stream, which writes its
                // buffered data and footer; ToArray still works on the closed MemoryStream.
                return output.ToArray();
            }
        }
    }
}
