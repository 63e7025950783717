/*
 * Checks an FTP server for a newer build of an installed application, downloads it behind a
 * progress window, and installs it. The service builds two FTP directory addresses, a software
 * folder chosen by VLAN detection plus a module folder. It probes them, lists their files and
 * parses the names into AppInfo records to find the newest match. A found package is saved under
 * the user's Downloads or temp folder, and the running copy of the application is killed. The
 * archive is then expanded through the Windows Shell by ZipFile and the extracted executable is
 * launched.
 */
namespace AutoUpdate.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using AutoUpdate.Model;
    using AutoUpdate.View;
    using AutoUpdate.ViewModel;

    /// <summary>
    /// Extracts a zip archive by opening it as a Shell folder and copying its items out, writing
    /// progress to an optional logger.
    /// </summary>
    public static class ZipFile
    {
        /// <summary>
        /// Returns true once every top-level item of the archive has been handed to the Shell copy.
        /// A missing archive raises an exception, and any exception is rethrown to the caller. A
        /// null logger is replaced by NullLogger so the Write calls below need no checks.
        /// </summary>
        public static bool UnZip(string zipFile, string folderPath, ILogger log)
        {
            if (log == null)
            {
                log = new NullLogger();
            }

            try
            {
                if (!File.Exists(zipFile))
                {
                    throw new Exception(string.Format("Zip file not exists: {0}", zipFile));
                }

                // The destination must exist before GetShell32Folder wraps it as a Shell folder.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                    log.Write(string.Format("Create directory: {0}", folderPath));
                }

                var destinationFolder = GetShell32Folder(folderPath, log);
                // Items() lists the top-level entries inside the zip, and each is copied with the
                // fixed options value 20.
                foreach (var item in GetShell32Folder(zipFile, log).Items())
                {
                    destinationFolder.CopyHere(item, 20);
                    log.Write("destinationFolder.CopyHere ok.");
                }

                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Creates a Shell.Application COM object by ProgID and late-binds its NameSpace method, so
        /// no compile-time reference to the Shell types is needed for the call. Passing a zip path
        /// yields the archive as a folder. Each call creates its own Shell instance.
        /// </summary>
        private static Shell32.Folder GetShell32Folder(object folder, ILogger log)
        {
            if (log == null)
            {
                log = new NullLogger();
            }

            var shellAppType = Type.GetTypeFromProgID("Shell.Application");
            log.Write("Type.GetTypeFromProgID ok.");

            var shellApp = Activator.CreateInstance(shellAppType);
            log.Write("Activator.CreateInstance ok.");

            var sourceFolder = (Shell32.Folder)shellAppType.InvokeMember(
                                 "NameSpace",
                                 BindingFlags.InvokeMethod,
                                 null,
                                 shellApp,
                                 new[] { folder });
            log.Write("shellAppType.InvokeMember ok.");
            return sourceFolder;
        }
    }

    internal class UiService
    {
        /// <summary>
        /// Host for the primary address list, read from the FtpServer app setting with a built-in
        /// default.
        /// </summary>
        private readonly string FtpDomainName = System.Configuration.ConfigurationManager.AppSettings["FtpServer"] ?? "ftp.vendor.example";
        /// <summary>
        /// Host for the fallback list that CheckFtpServer builds after probing the primary list
        /// throws.
        /// </summary>
        private readonly string FtpIp = System.Configuration.ConfigurationManager.AppSettings["FtpServer"] ?? "172.16.200.7";
        /// <summary>
        /// Directory paths appended to a host by GetFtpAddressPath. The Sz directory replaces the
        /// default software directory when the VLAN flag is true, and the module directory is the
        /// second entry in every list.
        /// </summary>
        private const string SoftwareDefaultFtpDirectory = "/DownLoad/Software/";
        private const string SzSoftwareFtpDirectory = "/SZDownload/Release_Client/";
        private const string ModuleDefaultFtpDirectory = "/DownLoad/Module/";
        /// <summary>
        /// Credentials used for every probe and file listing in this class.
        /// </summary>
        private const string FtpUserName = "<FTP_USER_NAME>";
        private const string FtpPassword = "<FTP_PASSWORD>";

        private readonly ServiceContainer serviceContainer;

        /// <summary>
        /// The address list starts as the non-VLAN list for the domain host, and CheckVlan rebuilds
        /// it once detection has run.
        /// </summary>
        public UiService(ServiceContainer serviceContainer)
        {
            this.serviceContainer = serviceContainer;
            this.FtpAddressList = this.GetFtpList(false, FtpDomainName);
        }

        /// <summary>
        /// Null until CheckVlan has run; afterwards it holds the cached detection result and stops
        /// further detection.
        /// </summary>
        private bool? IsVlan { get; set; }

        /// <summary>
        /// Ordered FTP directory URLs probed by CheckFtpServer and searched in order by
        /// GetFtpAppInto.
        /// </summary>
        private List<string> FtpAddressList { get; set; }

        public bool CheckFtpServer()
        {
            // The domain-based list is probed first, and only an exception, not a false result,
            // triggers the retry with the fallback host. The fallback list serves just this probe
            // and is not stored in FtpAddressList.
            var serverList = this.FtpAddressList;
            try
            {
                var isServerOk = this.CheckFtpDirectory(FtpUserName, FtpPassword, serverList);
                return isServerOk;
            }
            catch (Exception e)
            {
                // An undetermined VLAN state counts as non-VLAN when building the fallback list.
                var isVlan = this.IsVlan ?? false;
                serverList = this.GetFtpList(isVlan, FtpIp);
                try
                {
                    var isServerOke = this.CheckFtpDirectory(FtpUserName, FtpPassword, serverList);
                    return isServerOke;
                }
                catch (Exception ex)
                {
                    var no = ex.Message;
                    this.serviceContainer.Log.Write(e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Looks up the newest matching package on the server and reports it through action
        /// whenever one is found, even when it is not newer. The result is true only when
        /// AppInfoComparer ranks the installed version below the server one. If the lookup finds
        /// nothing or fails, it returns false without calling action.
        /// </summary>
        public bool HasNewVersion(AppInfo installAppInfo, Action<AppInfo, FtpConnectInfo> action)
        {
            AppInfo ftpAppInfo = null;
            FtpConnectInfo ftpInfo = null;
            if (!this.GetFtpAppInto(installAppInfo.Name, (app, connect) => { ftpAppInfo = app; ftpInfo = connect; }))
            {
                return false;
            }

            action(ftpAppInfo, ftpInfo);
            return new AppInfoComparer().Compare(installAppInfo, ftpAppInfo) < 0;
        }

        public void CheckForUpdates(AppInfo appInfo)
        {
            // ShowDialog blocks until the window closes. The view model's IsUpdate flag then
            // decides whether its downloaded zip is installed.
            var viewModel = new CheckForUpdateViewModel(this, appInfo);

            var view = new CheckForUpdateWindow
            {
                DataContext = viewModel
            };
            view.ShowDialog();

            if (viewModel.IsUpdate)
            {
                this.RunInstall(viewModel.ZipFilePath, viewModel.FtpAppInfo);
            }
        }

        /// <summary>
        /// Unattended start-up path: detect the network, probe the server, compare versions, ask
        /// the user, then download and install. Each failed step returns quietly.
        /// </summary>
        public void StartUpCheck(AppInfo appInfo)
        {
            AppInfo ftpAppInfo = null;
            FtpConnectInfo ftpInfo = null;
            // Must come before CheckFtpServer, because SetVlan rebuilds FtpAddressList for the
            // detected network.
            this.CheckVlan();
            if (!this.CheckFtpServer())
            {
                return;
            }

            if (!this.HasNewVersion(appInfo, (app, connect) => { ftpAppInfo = app; ftpInfo = connect; }))
            {
                return;
            }

            var ret = this.serviceContainer.GuiService.ShowUpdateWindowDialog(ftpAppInfo);
            // Only an explicit true from the dialog proceeds to the download.
            if (true == ret)
            {
                this.UpdateApp(ftpAppInfo, ftpInfo);
            }
        }

        /// <summary>
        /// Runs detection at most once per instance. A cached value returns at once, and a failed
        /// detection is cached as false so it is not retried.
        /// </summary>
        public void CheckVlan()
        {
            if (this.IsVlan.HasValue)
            {
                return;
            }

            try
            {
                bool isVlan = this.serviceContainer.NetworkEnvironment.IsQuanenoVlan();
                this.SetVlan(isVlan);
            }
            catch (Exception e)
            {
                var no = e.Message;
                this.SetVlan(false);
            }
        }

        public void UpdateApp(AppInfo ftpAppInfo, FtpConnectInfo ftpConnectInfo, string fileToOpen = null)
        {
            // ftpAppInfo must not be null, since its Name is read first, and an empty name ends
            // the call silently. A failed download is only logged, and nothing is installed.
            if (string.IsNullOrEmpty(ftpAppInfo.Name))
            {
                return;
            }

            var ftpApp = ftpAppInfo;
            var ftpInfo = ftpConnectInfo;
            string zipPath;
            if (this.Download(ftpApp, ftpInfo, out zipPath))
            {
                this.RunInstall(zipPath, ftpApp);
            }
            else
            {
                this.serviceContainer.Log.Write(string.Format("Download {0} failed.", ftpApp.ExeName));
            }
        }

        public bool Download(AppInfo ftpAppInfo, FtpConnectInfo ftpConnectInfo, out string saveAsFile)
        {
            // True only when DownloadFile reports success and the file exists on disk. On every
            // false return, including caught exceptions, saveAsFile is reset to an empty string.
            saveAsFile = string.Empty;
            if (ftpAppInfo == null)
            {
                return false;
            }

            if (ftpConnectInfo == null)
            {
                return false;
            }

            if (ftpAppInfo.ExeName == string.Empty)
            {
                return false;
            }

            try
            {
                saveAsFile = this.GetSaveFilePath(ftpAppInfo);
                this.serviceContainer.Log.Write(string.Format("Save path: {0}", saveAsFile));
                if (this.DownloadFile(ftpConnectInfo, ftpAppInfo, saveAsFile) && File.Exists(saveAsFile))
                {
                    return true;
                }

                this.serviceContainer.Log.Write(string.Format("{0} does not exist after download.", saveAsFile));
                saveAsFile = string.Empty;
                return false;
            }
            catch (Exception e)
            {
                this.serviceContainer.Log.Write(e.Message);
                saveAsFile = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// 解壓更新檔, 呼叫更新檔.
        /// </summary>
        /// <param name="zipPath">zip result path.</param>
        /// <param name="ftpApp">FTP application info.</param>
        public void RunInstall(string zipPath, AppInfo ftpApp)
        {
            var appInfo = ftpApp;
            try
            {
                // The target application is killed before extraction and launch of the installer.
                // Its return value, whether anything was closed, is not used.
                this.CloseApplication(appInfo);

                string unzipPath;
                if (!this.UnzipAndInstall(zipPath, out unzipPath))
                {
                    return;
                }

                // The LastUpdate timestamp is written only when UnzipAndInstall returns true, in
                // the current culture's date format. Exceptions from any step above are logged
                // here rather than propagated.
                using (var profile = new Profile())
                {
                    profile.Write(appInfo.Name, "LastUpdate", DateTime.Now.ToLocalTime().ToString());
                }
            }
            catch (Exception e)
            {
                this.serviceContainer.Log.Write(e.Message);
            }
        }

        private string GetFtpAddressPath(string serverName, string directory)
        {
            return string.Format("ftp://{0}{1}", serverName, directory);
        }

        private List<string> GetFtpList(bool isVlan, string serverPath)
        {
            string directory = isVlan ? this.GetFtpAddressPath(serverPath, SzSoftwareFtpDirectory) : this.GetFtpAddressPath(serverPath, SoftwareDefaultFtpDirectory);
            string directory2 = this.GetFtpAddressPath(serverPath, ModuleDefaultFtpDirectory);
            return new List<string> { directory, directory2 };
        }

        private bool CheckFtpDirectory(string user, string password, List<string> ftpAddressList)
        {
            // The server counts as reachable as soon as one address returns any status other than
            // ActionNotTakenFileUnavailable (550), and later addresses are skipped. An empty list
            // yields false. Request exceptions are rethrown so CheckFtpServer can switch hosts.
            try
            {
                var isServerOk = false;
                foreach (var address in ftpAddressList)
                {
                    FtpConnectInfo ftpInfo = new FtpConnectInfo()
                    {
                        UserName = user,
                        Password = password,
                        Address = address
                    };

                    if (FtpStatusCode.ActionNotTakenFileUnavailable != this.serviceContainer.FtpResuest.CheckDirectory(ftpInfo))
                    {
                        isServerOk = true;
                        break;
                    }
                }

                return isServerOk;
            }
            catch (Exception e)
            {
                var no = e.Message;
                throw;
            }
        }

        private void SetVlan(bool isVlan)
        {
            // Caches the VLAN result and rebuilds the primary address list from the domain host to
            // match it.
            this.IsVlan = isVlan;
            this.FtpAddressList = this.GetFtpList(isVlan, FtpDomainName);
        }

        private string GetSaveFilePath(AppInfo ftpAppInfo)
        {
            // Tries the Downloads folder under the user profile, then the temp folder, then a bare
            // file name relative to the current directory. Path.GetFileName drops any directory
            // part of ExeName, so dir/pkg.zip is saved as Downloads\pkg.zip.
            string saveAsPath;
            var parentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            if (Directory.Exists(parentPath))
            {
                saveAsPath = parentPath + @"\" + Path.GetFileName(ftpAppInfo.ExeName);
            }
            else
            {
                parentPath = Path.GetTempPath();
                if (Directory.Exists(parentPath))
                {
                    // GetTempPath already ends with a separator, so plain concatenation forms a
                    // valid path.
                    saveAsPath = Path.GetTempPath() + Path.GetFileName(ftpAppInfo.ExeName);
                }
                else
                {
                    saveAsPath = Path.GetFileName(ftpAppInfo.ExeName);
                }
            }

            return saveAsPath;
        }

        /// <summary>
        /// 關閉要更新的程式.
        /// </summary>
        /// <param name="appInfo">要關閉的程式.</param>
        /// <returns>是否有程式被關閉.</returns>
        private bool CloseApplication(AppInfo appInfo)
        {
            // Kills every running process whose product name matches the target, compared
            // case-insensitively with the invariant culture, and returns true if at least one was
            // killed.
            bool isClose = false;
            var processes = Process.GetProcesses();
            // The target name is read before the loop because appInfo is reused as the output of
            // TryParseFromString and changes with each parsed process.
            var name = appInfo.Name;
            foreach (var process in processes)
            {
                try
                {
                    // Reading MainModule throws for processes this one cannot inspect. The catch
                    // below swallows that per process so the scan continues.
                    var processName = process.MainModule.FileVersionInfo.ProductName;
                    if (string.IsNullOrEmpty(processName))
                    {
                        continue;
                    }

                    // A product name that parses as AppInfo is compared by its parsed Name;
                    // otherwise the raw product name is compared.
                    if (AppInfoParser.TryParseFromString(processName, out appInfo))
                    {
                        processName = appInfo.Name;
                    }

                    if (string.Compare(processName, name, true, CultureInfo.InvariantCulture) != 0)
                    {
                        continue;
                    }

                    process.Kill();
                    this.serviceContainer.Log.Write(string.Format("Application {0} is closed.", name));
                    isClose = true;
                }
                catch (Exception ee)
                {
                    var no = ee.Message;
                }
            }

            return isClose;
        }

        private bool UnzipAndInstall(string zipPath, out string unzipPath)
        {
            // 解壓縮檔案
            var parentPath = Path.GetDirectoryName(zipPath);
            var unzipName = Path.GetFileNameWithoutExtension(zipPath);
            unzipPath = Path.Combine(parentPath, string.Format(@"{0}.exe", unzipName));
            try
            {
                if (ZipFile.UnZip(zipPath, parentPath, null))
                {
                    this.serviceContainer.Log.Write(string.Format("Unzip file is done: {0}.", unzipPath));
                }
                else
                {
                    this.UnzipFailShowFolder(zipPath);
                    throw new Exception(string.Format("Unzip file failed: {0}", unzipPath));
                }

                // 呼叫執行更新程式
                if (!File.Exists(unzipPath))
                {
                    throw new Exception(string.Format("Unzipped file does not exist: {0}", unzipPath));
                }

                this.serviceContainer.Log.Write(string.Format("Unzip file exists: {0}", unzipPath));
                ProcessStartInfo process = new ProcessStartInfo();
                process.FileName = unzipPath;
                process.WindowStyle = ProcessWindowStyle.Hidden;
                process.CreateNoWindow = true;
                this.serviceContainer.Log.Write(string.Format("Start to invoke: {0}", unzipPath));
                // The installer starts hidden and is not waited for; the using block only releases
                // the Process handle.
                using (Process.Start(process))
                {
                }

                // Deleting the downloaded zip is best effort, and a failure here does not change
                // the result.
                try
                {
                    File.Delete(zipPath);
                }
                catch
                {
                }

                return true;
            }
            catch (Exception e)
            {
                this.UnzipFailShowFolder(zipPath);
                var no = e.Message;
                throw;
            }
        }

        private void UnzipFailShowFolder(string filepath)
        {
            // The FailUnzip resource is a format string taking the file path as {0} and a line
            // break as {1}. Answering Yes opens Explorer on the folder that holds the file.
            var str = System.Windows.Application.Current.Resources["FailUnzip"].ToString();
            var messgae = string.Format(str, filepath, Environment.NewLine);
            if (MessageBoxResult.Yes == MessageBox.Show(string.Format("{0}", messgae), "Quaneno Update", MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
            {
                Process.Start("explorer.exe", Path.GetDirectoryName(filepath));
            }
        }

        private bool GetFtpAppInto(string appName, Action<AppInfo, FtpConnectInfo> action)
        {
            try
            {
                // Addresses are searched in list order. The search stops at the first address
                // whose listing has a parsable entry whose name matches case-insensitively, and
                // action receives that entry plus the connection info for its address. Unparsable
                // entries are ignored, and any exception ends the whole search with false.
                foreach (var serverPath in this.FtpAddressList)
                {
                    FtpConnectInfo ftpInfo = new FtpConnectInfo
                    {
                        Address = serverPath,
                        UserName = FtpUserName,
                        Password = FtpPassword
                    };
                    List<string> ftpFileList = this.serviceContainer.FtpResuest.GetFileList(ftpInfo);
                    if (!ftpFileList.Any())
                    {
                        continue;
                    }

                    List<AppInfo> appInfoList = new List<AppInfo>();
                    foreach (string file in ftpFileList)
                    {
                        AppInfo ftpAppInfo;
                        if (AppInfoParser.TryParseFromString(file, out ftpAppInfo))
                        {
                            // The full listing entry becomes ExeName, the remote file that
                            // Download fetches and names the saved copy after.
                            ftpAppInfo.ExeName = file;
                            appInfoList.Add(ftpAppInfo);
                        }
                    }

                    // Sorting happens before the name match, so this comparer's order decides
                    // which of several versions of one application is taken.
                    appInfoList.Sort(new AppInfoInvertComparer(new AppInfoComparer()));

                    foreach (var softwareInfo in appInfoList)
                    {
                        if (softwareInfo.Name.Equals(appName, StringComparison.OrdinalIgnoreCase))
                        {
                            action.Invoke(softwareInfo, ftpInfo);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                var no = e.Message;
                return false;
            }
        }

        private bool DownloadFile(FtpConnectInfo ftpInfo, AppInfo ftpAppInfo, string saveAsFile)
        {
            // The FTP download runs on a BackgroundWorker while a modal progress window is shown.
            // Its progress and completion events are raised on this UI thread, so they can update
            // the view model and close the window.
            bool ftpFinished = false;

            DownloadFileInfo downloadFileInfo = new DownloadFileInfo()
            {
                AppInfo = ftpAppInfo,
                FtpInfo = ftpInfo,
                FilePath = saveAsFile
            };

            var update = System.Windows.Application.Current.Resources["Update"] as string;
            var title = string.Format("{0} {1}", ftpAppInfo.Name, update);

            var download = System.Windows.Application.Current.Resources["Download"] as string;
            var downloadMessage = string.Format("{0} {1}.", download, ftpAppInfo.ExeName);
            ProgressViewModel progressVm = new ProgressViewModel()
            {
                Title = title,
                DownloadMessage = downloadMessage,
                ProgressMessage = download,
            };

            var progressView = new ProgressWindow
            {
                DataContext = progressVm
            };

            BackgroundWorker dowloadFileBackground = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            // Cancelling from the view model only requests cancellation; the DoWork handler has to
            // observe CancellationPending for it to take effect.
            progressVm.IsCancelDownload += (sender, isCancel) =>
            {
                if (!isCancel)
                {
                    return;
                }

                dowloadFileBackground.CancelAsync();
            };

            dowloadFileBackground.DoWork += this.serviceContainer.FtpResuest.DowloadFileBackground_DoWork;

            dowloadFileBackground.ProgressChanged += (sender, e) =>
            {
                progressVm.ProgressValue = e.ProgressPercentage;
            };

            dowloadFileBackground.RunWorkerCompleted += (sender, e) =>
            {
                // Closing the window here ends the ShowDialog call below. ftpFinished is set only
                // by this handler, so it stays false if the worker has not completed.
                ftpFinished = (bool)e.Result;
                (sender as BackgroundWorker)?.Dispose();
                progressView.Close();
            };

            dowloadFileBackground.RunWorkerAsync(downloadFileInfo);
            progressView.ShowDialog();

            // If the window was closed while the worker is still running, cancellation is
            // requested and the UI thread sleeps half a second. The completion handler cannot run
            // during that sleep, so the method returns false.
            if (dowloadFileBackground.IsBusy)
            {
                dowloadFileBackground.CancelAsync();
                Thread.Sleep(500);
            }

            return ftpFinished;
        }
    }
}
