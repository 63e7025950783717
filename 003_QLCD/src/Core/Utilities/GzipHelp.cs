/*
 * Gzip-compresses and decompresses byte arrays in memory; Decompress reverses Compress.
 */
using System.IO;
using System.IO.Compression;

namespace Q_LCD.Core.Utilities
{
    /// <summary>
    /// Gzip of the image data kept in project files.
    /// </summary>
    public static class GzipHelp
    {
        public static byte[] Compress(this byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                // Read only after the GZipStream is disposed, which flushes the remaining data and
                // writes the gzip trailer; reading earlier would give incomplete output.
                return output.ToArray();
            }
        }

        public static byte[] Decompress(this byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                // Data that is not gzip makes this copy throw.
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
