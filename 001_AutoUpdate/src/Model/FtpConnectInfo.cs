namespace AutoUpdate.Model
{
    /// <summary>
    /// FTP 連線資訊; Address 為目錄網址, 以 "/" 結尾.
    /// </summary>
    public class FtpConnectInfo
    {
        public string Address { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
