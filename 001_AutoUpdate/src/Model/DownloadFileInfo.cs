/*
 * Holds the argument that DowloadFileBackground_DoWork reads: which release to fetch, from which
 * FTP directory, and to which local file.
 */
namespace AutoUpdate.Model
{
    /// <summary>
    /// 背景下載的參數.
    /// </summary>
    public class DownloadFileInfo
    {
        public AppInfo AppInfo { get; set; }

        public FtpConnectInfo FtpInfo { get; set; }

        public string FilePath { get; set; }
    }
}
