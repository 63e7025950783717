namespace AutoUpdate
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using AutoUpdate.Model;
    using AutoUpdate.Service;

    /// <summary>
    /// The updater's start. Arguments: "name version [Build: n.n]" [-check] [-open path].
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The file given with -open.
        /// </summary>
        public string FileToOpen { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppInfo appInfo;
            if (e.Args.Length == 0 || !AppInfoParser.TryParseFromString(e.Args[0], out appInfo))
            {
                this.Shutdown();
                return;
            }

            var open = Array.IndexOf(e.Args, "-open");
            this.FileToOpen = open > 0 && open + 1 < e.Args.Length ? e.Args[open + 1] : null;

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quaneno", "AutoUpdate");
            var uiService = new UiService(new ServiceContainer(new FileLogger(Path.Combine(folder, "AutoUpdate.log"))));
            if (e.Args.Contains("-check"))
            {
                uiService.CheckForUpdates(appInfo);
            }
            else
            {
                uiService.StartUpCheck(appInfo);
            }

            this.Shutdown();
        }
    }
}
