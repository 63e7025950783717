/*
 * Talks to the update FTP server through FtpWebRequest, and CreateRequest builds a fresh request
 * with the connection's credentials for every call. CheckDirectory probes a directory listing and
 * GetFileList returns the names in it. DowloadFileBackground_DoWork has the BackgroundWorker
 * DoWork signature; it asks GetFileSize for the size and then downloads one file, reporting
 * progress and honouring cancellation, and it sends its failures to the shared ILogger instead of
 * throwing them.
 */
namespace AutoUpdate.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using AutoUpdate.Model;

    /// <summary>
    /// FTP 要求 (FtpWebRequest).
    /// </summary>
    public class FtpRequest
    {
        private readonly ILogger log;

        public FtpRequest(ILogger log)
        {
            this.log = log;
        }

        /// <summary>
        /// 列出目錄, 傳回伺服器的狀態碼; 連不上伺服器時丟出例外.
        /// </summary>
        /// <param name="ftpInfo">目錄.</param>
        /// <returns>狀態碼, 目錄不存在為 ActionNotTakenFileUnavailable.</returns>
        public FtpStatusCode CheckDirectory(FtpConnectInfo ftpInfo)
        {
            try
            {
                using (var response = (FtpWebResponse)this.CreateRequest(ftpInfo, ftpInfo.Address, WebRequestMethods.Ftp.ListDirectory).GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e) when (e.Response is FtpWebResponse)
            {
                // Only errors that carry an FTP reply become status codes; a WebException with no
                // response, such as a failed connection, propagates to the caller.
                return ((FtpWebResponse)e.Response).StatusCode;
            }
        }

        /// <summary>
        /// Returns the trimmed names from an NLST listing of Address with blank lines dropped; an
        /// empty directory gives an empty list, and a failing request throws.
        /// </summary>
        public List<string> GetFileList(FtpConnectInfo ftpInfo)
        {
            var files = new List<string>();
            using (var response = this.CreateRequest(ftpInfo, ftpInfo.Address, WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        files.Add(line.Trim());
                    }
                }
            }

            return files;
        }

        /// <summary>
        /// 背景下載 Address + ExeName 到 FilePath; e.Result 一定是 bool (完成為 true).
        /// </summary>
        /// <param name="sender">BackgroundWorker.</param>
        /// <param name="e">Argument 為 DownloadFileInfo.</param>
        public void DowloadFileBackground_DoWork(object sender, DoWorkEventArgs e)
        {
            // Result starts as false, so every exit other than the end of the loop, including
            // cancellation and a caught exception, reports failure.
            e.Result = false;
            // When the sender is not a BackgroundWorker the download still runs, but without
            // cancellation or progress.
            var worker = sender as BackgroundWorker;
            try
            {
                var info = (DownloadFileInfo)e.Argument;
                // Address must already end in "/" for this concatenation to name a file in that
                // directory.
                var address = info.FtpInfo.Address + info.AppInfo.ExeName;
                var size = this.GetFileSize(info.FtpInfo, address);
                using (var response = this.CreateRequest(info.FtpInfo, address, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (var stream = response.GetResponseStream())
                using (var file = File.Create(info.FilePath))
                {
                    var buffer = new byte[8192];
                    long total = 0;
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Cancellation is checked only after each read of up to 8 KB returns, and
                        // returning here skips the Result = true below.
                        if (worker != null && worker.CancellationPending)
                        {
                            this.log.Write(string.Format("Download {0} is cancelled.", address));
                            return;
                        }

                        file.Write(buffer, 0, count);
                        total += count;
                        if (worker != null && worker.WorkerReportsProgress && size > 0)
                        {
                            // The percentage is computed in long before the cast: after 8192 bytes
                            // of a 20000-byte file, 819200 / 20000 = 40; a size of -1 or 0
                            // suppresses progress.
                            worker.ReportProgress((int)(total * 100 / size));
                        }
                    }
                }

                e.Result = true;
            }
            catch (Exception ex)
            {
                // Only the message is logged and nothing is rethrown, so the caller sees the
                // failure only as a false Result.
                this.log.Write(ex.Message);
            }
        }

        // -1 when the server does not tell (some refuse SIZE outside binary mode): no progress is reported then.
        private long GetFileSize(FtpConnectInfo ftpInfo, string address)
        {
            try
            {
                using (var response = this.CreateRequest(ftpInfo, address, WebRequestMethods.Ftp.GetFileSize).GetResponse())
                {
                    return response.ContentLength;
                }
            }
            catch (WebException)
            {
                // Only WebException is caught here; any other exception type reaches the
                // download's own catch.
                return -1;
            }
        }

        private FtpWebRequest CreateRequest(FtpConnectInfo ftpInfo, string address, string method)
        {
            // A new request is built for every call because a WebRequest object sends only one
            // request.
            var request = (FtpWebRequest)WebRequest.Create(address);
            request.Method = method;
            request.Credentials = new NetworkCredential(ftpInfo.UserName, ftpInfo.Password);
            return request;
        }
    }
}
