using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using AutoUpdate.Model;
using AutoUpdate.Service;
using Xunit;

// One test at a time: Mono 6.8 crashed the test host once while tests loaded assemblies side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QLCD.Tests.AutoUpdate
{
    // AutoUpdate.exe's start-up check, as App runs it: UiService.StartUpCheck asks the FTP server
    // (pyftpdlib on 127.0.0.1) for the releases and hands the newest to GuiService's "update?" dialog.
    // The dialog is a WPF window, so a recording stand-in answers "no" in its place.
    public class UiServiceTests
    {
        private const string Software = "DownLoad/Software/";

        [Fact]
        public void NewerReleaseIsFoundByVersionThenBuild()
        {
            using (var server = new LocalFtpServer(
                Software + "Q-LCD 1.9 [Build 230101.00].zip",
                Software + "Q-LCD 1.13 [Build 220629.05].zip",
                Software + "Q-LCD 1.13 [Build 220630.01].zip",
                Software + "Other 2.0 [Build 230101.00].zip",
                Software + "readme.txt"))
            {
                // 1.9 < 1.13, and 220630.01 > 220630.00 > 220629.05
                Assert.Equal("Q-LCD 1.13 [Build 220630.01].zip", server.CreateUpdater().StartUpCheck("Q-LCD 1.13 [Build: 220630.00]"));
            }
        }

        [Fact]
        public void NoneIsFoundWhenTheInstalledOneIsTheNewest()
        {
            using (var server = new LocalFtpServer(
                Software + "Q-LCD 1.9 [Build 230101.00].zip",
                Software + "Q-LCD 1.13 [Build 220630.01].zip"))
            {
                Assert.Null(server.CreateUpdater().StartUpCheck("Q-LCD 1.13 [Build: 220630.01]"));
            }
        }

        [Fact]
        public void ServerThatRefusesTheDirectoryIsNotUsed()
        {
            using (var server = new LocalFtpServer("Other/Q-LCD 1.14 [Build 230101.00].zip"))
            {
                var directory = new FtpConnectInfo { Address = $"ftp://{server.Host}/{Software}", UserName = LocalFtpServer.UserName, Password = LocalFtpServer.Password };
                Assert.Equal(FtpStatusCode.ActionNotTakenFileUnavailable, new ServiceContainer(new NullLogger()).FtpResuest.CheckDirectory(directory));
                var updater = server.CreateUpdater();
                Assert.False(updater.CheckFtpServer());
                Assert.Null(updater.StartUpCheck("Q-LCD 1.13 [Build: 220630.00]"));
            }
        }

        [Fact]
        public void DownloadWritesTheFile()
        {
            const string zip = "Q-LCD 1.14 [Build 230101.00].zip";
            using (var server = new LocalFtpServer(Software + zip))
            {
                AppInfo app;
                AppInfoParser.TryParseFromString(zip, out app);
                app.ExeName = zip;
                var info = new DownloadFileInfo
                {
                    AppInfo = app,
                    FtpInfo = new FtpConnectInfo { Address = $"ftp://{server.Host}/{Software}", UserName = LocalFtpServer.UserName, Password = LocalFtpServer.Password },
                    FilePath = server.Root + ".zip"
                };
                object result = null;
                using (var done = new ManualResetEventSlim())
                using (var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true })
                {
                    worker.DoWork += new ServiceContainer(new NullLogger()).FtpResuest.DowloadFileBackground_DoWork;
                    worker.RunWorkerCompleted += (s, e) => { result = e.Result; done.Set(); };
                    worker.RunWorkerAsync(info);
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                }

                try
                {
                    Assert.Equal(true, result);
                    Assert.Equal(LocalFtpServer.Content, File.ReadAllBytes(info.FilePath));
                }
                finally
                {
                    File.Delete(info.FilePath);
                }
            }
        }
    }

    // Runs in the AppDomain that LocalFtpServer.CreateUpdater makes: the program's UiService and
    // ServiceContainer, with a GuiService stand-in that records the release it is asked about.
    public class Updater : MarshalByRefObject
    {
        private readonly RecordingGuiService gui = new RecordingGuiService();
        private readonly UiService service;

        public Updater()
        {
            this.service = new UiService(new ServiceContainer(new NullLogger()) { GuiService = this.gui });
        }

        public bool CheckFtpServer() => this.service.CheckFtpServer();

        // The ExeName of the release offered in the "update?" dialog, or null when none is offered.
        public string StartUpCheck(string installed)
        {
            AppInfo app;
            Assert.True(AppInfoParser.TryParseFromString(installed, out app));
            this.service.StartUpCheck(app);
            return this.gui.Offered?.ExeName;
        }

        private class RecordingGuiService : GuiService
        {
            public AppInfo Offered { get; private set; }

            public override bool? ShowUpdateWindowDialog(AppInfo ftpApp)
            {
                this.Offered = ftpApp;
                return false;
            }
        }
    }
}
