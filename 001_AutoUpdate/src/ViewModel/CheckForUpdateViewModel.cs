/*
 * Drives the check window through UiService. Check looks for a newer release on the FTP server and
 * fills Message, HasNewVersion and FtpAppInfo, and Update downloads that release and records the
 * zip path. Update relies on the release and connection that Check leaves behind, so it only makes
 * sense after Check has found a new version.
 */
namespace AutoUpdate.ViewModel
{
    using AutoUpdate.Model;
    using AutoUpdate.MVVM;
    using AutoUpdate.Service;

    /// <summary>
    /// 檢查更新: 找 FTP 上的新版本, 使用者同意後下載.
    /// </summary>
    internal class CheckForUpdateViewModel : ViewModeBase
    {
        private readonly UiService uiService;
        private readonly AppInfo appInfo;
        /// <summary>
        /// Set only by the HasNewVersion callback in Check, then passed on to Download by Update.
        /// </summary>
        private FtpConnectInfo ftpInfo;
        /// <summary>
        /// Shown until Check finishes.
        /// </summary>
        private string message = "Checking for updates...";
        private bool hasNewVersion;

        public CheckForUpdateViewModel(UiService uiService, AppInfo appInfo)
        {
            this.uiService = uiService;
            this.appInfo = appInfo;
        }

        public string Message
        {
            get => this.message;
            set => this.Set(ref this.message, value);
        }

        public bool HasNewVersion
        {
            get => this.hasNewVersion;
            set => this.Set(ref this.hasNewVersion, value);
        }

        /// <summary>
        /// 已下載, 關閉視窗後安裝.
        /// </summary>
        public bool IsUpdate { get; private set; }

        public string ZipFilePath { get; private set; }

        public AppInfo FtpAppInfo { get; private set; }

        public void Check()
        {
            this.uiService.CheckVlan();
            if (!this.uiService.CheckFtpServer())
            {
                this.Message = "The update server cannot be reached.";
                // An unreachable server leaves HasNewVersion false and FtpAppInfo null.
                return;
            }

            AppInfo ftpApp = null;
            // The callback returns the release and its connection through captured variables, and
            // ftpApp stays null unless the callback runs.
            this.HasNewVersion = this.uiService.HasNewVersion(this.appInfo, (app, connect) => { ftpApp = app; this.ftpInfo = connect; });
            this.FtpAppInfo = ftpApp;
            this.Message = this.HasNewVersion
                ? string.Format("A new version is available: {0}", ftpApp)
                : string.Format("{0} is the newest version.", this.appInfo);
        }

        public void Update()
        {
            string zipPath;
            this.IsUpdate = this.uiService.Download(this.FtpAppInfo, this.ftpInfo, out zipPath);
            this.ZipFilePath = zipPath;
            // IsUpdate is true only when Download succeeded, and ZipFilePath is whatever Download
            // gave back through its out parameter.
            if (!this.IsUpdate)
            {
                this.Message = string.Format("Download {0} failed.", this.FtpAppInfo.ExeName);
            }
        }
    }
}
