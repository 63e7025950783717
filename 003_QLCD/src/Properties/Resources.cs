/*
 * Reads files embedded in the assembly into byte arrays. Each property looks the resource up again
 * and copies it on every get.
 */
using System.IO;

namespace Q_LCD.Properties
{
    /// <summary>
    /// 內嵌資源：History.txt(版本紀錄)與IconGameDemo.lcd(軟體模擬器的示範專案)
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 版本紀錄文字(UTF-8)
        /// </summary>
        internal static byte[] History
        {
            get { return GetResourceBytes("History.txt"); }
        }

        /// <summary>
        /// 示範專案檔
        /// </summary>
        internal static byte[] IconGameDemo
        {
            get { return GetResourceBytes("IconGameDemo.lcd"); }
        }

        private static byte[] GetResourceBytes(string name)
        {
            // The manifest name is the namespace path plus the file name, e.g.
            // "Q_LCD.Properties.History.txt". A name that doesn't match gives a null stream.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Q_LCD.Properties." + name))
            {
                // A missing resource returns null rather than throwing, so callers must check the
                // result.
                if (stream == null)
                {
                    return null;
                }
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
