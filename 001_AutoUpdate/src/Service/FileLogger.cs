/*
 * Appends one line per message to a text file, each line prefixed with the local time.
 */
namespace AutoUpdate.Service
{
    using System;
    using System.IO;

    /// <summary>
    /// 將訊息附加寫入記錄檔.
    /// </summary>
    public class FileLogger : ILogger
    {
        private readonly string filePath;

        public FileLogger(string filePath)
        {
            this.filePath = filePath;
            // The folder is created up front so later appends work on a fresh machine;
            // AppendAllText creates the file itself.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }

        public void Write(string message)
        {
            File.AppendAllText(this.filePath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
