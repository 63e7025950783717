/*
 * Runs a throwaway FTP server for the update tests. The constructor fills a fresh temp folder with
 * the given relative paths, picks a free loopback port, starts pyftpdlib through python3 on that
 * port and waits until the port accepts connections. CreateUpdater writes an app config that names
 * this host as "FtpServer" and builds an Updater in a new AppDomain that reads that config.
 * Dispose unloads the domain, stops the server and deletes the folder and the config file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoUpdate.Service;

namespace QLCD.Tests.AutoUpdate
{
    // Test helper: Debian's pyftpdlib serving a temp folder on 127.0.0.1 at a free port, with the
    // account that UiService signs in with, and an AppDomain whose config points "FtpServer" at it.
    internal sealed class LocalFtpServer : IDisposable
    {
        public const string UserName = "<FTP_USER_NAME>";
        public const string Password = "<FTP_PASSWORD>";

        private readonly Process process;
        private AppDomain domain;

        public LocalFtpServer(params string[] files)
        {
            // A new GUID per instance gives each server its own folder, so folders left by earlier
            // runs don't clash.
            this.Root = Path.Combine(Path.GetTempPath(), "qlcd-ftp-" + Guid.NewGuid().ToString("N"));
            foreach (var file in files)
            {
                // Each file path may name subfolders, such as "DownLoad/Software/...", so its
                // directory is created before the file is written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(this.Root, file)));
                File.WriteAllBytes(Path.Combine(this.Root, file), Content);
            }

            // The root is created here as well, so a server built with no files still has a folder
            // to serve.
            Directory.CreateDirectory(this.Root);
            // Binding to port 0 makes the OS choose a free port. The listener is then stopped so
            // that pyftpdlib can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var port = this.Host.Substring(10);
            this.process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -d \"{this.Root}\" -u \"{UserName}\" -P \"{Password}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            this.process.OutputDataReceived += (s, e) => { };
            this.process.ErrorDataReceived += (s, e) => { };
            // Both redirected streams are read asynchronously into empty handlers, which keeps the
            // child process from blocking on a full pipe.
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();
            // Polls every 100 ms until a connection succeeds. Once 10 s have passed or the process
            // has exited, the filter lets the SocketException through.
            for (var waited = 0; ; waited += 100)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", int.Parse(port)))
                    {
                        break;
                    }
                }
                catch (SocketException) when (waited < 10000 && !this.process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// All files hold the same 20000 zero bytes, so a download can be compared against this
        /// array.
        /// </summary>
        public static byte[] Content { get; } = new byte[20000];

        public string Root { get; }

        public string Host { get; }

        // An Updater in an AppDomain whose App.config has <add key="FtpServer" value="127.0.0.1:port" />.
        public Updater CreateUpdater()
        {
            // Root/../name.config is the same file as Root + ".config", which is the path Dispose
            // deletes.
            var config = Path.Combine(this.Root, "..", Path.GetFileName(this.Root) + ".config");
            File.WriteAllText(config, $"<configuration><appSettings><add key=\"FtpServer\" value=\"{this.Host}\" /></appSettings></configuration>");
            this.domain = AppDomain.CreateDomain(this.Host, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config
            });
            // Updater is a MarshalByRefObject, so the caller gets a proxy and the updater runs
            // under the new domain's config.
            return (Updater)this.domain.CreateInstanceAndUnwrap(typeof(Updater).Assembly.FullName, typeof(Updater).FullName);
        }

        /// <summary>
        /// The domain is unloaded first, then the server is stopped, and only then are its folder
        /// and config removed.
        /// </summary>
        public void Dispose()
        {
            if (this.domain != null)
            {
                AppDomain.Unload(this.domain);
            }

            if (!this.process.HasExited)
            {
                this.process.Kill();
            }

            this.process.WaitForExit(5000);
            Directory.Delete(this.Root, true);
            File.Delete(this.Root + ".config");
        }
    }
}
