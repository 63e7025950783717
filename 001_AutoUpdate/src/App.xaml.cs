/*
 * Starts the updater only when the first argument parses as an AppInfo, then hands it to a
 * UiService built around a FileLogger in the local application data folder, which runs either
 * CheckForUpdates or StartUpCheck.
 */
namespace AutoUpdate
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using AutoUpdate.Model;
    using AutoUpdate.Service;

    /// <summary>
    /// The updater's start. Arguments: "name version [Build: n.n]" [-check] [-open path]; the updater reads no file to open.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppInfo appInfo;
            // An unparsable first argument, such as a bare name with no version, ends the process
            // before any log is opened.
            if (e.Args.Length == 0 || !AppInfoParser.TryParseFromString(e.Args[0], out appInfo))
            {
                this.Shutdown();
                return;
            }

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quaneno", "AutoUpdate");
            var uiService = new UiService(new ServiceContainer(new FileLogger(Path.Combine(folder, "AutoUpdate.log"))));
            // Contains is an exact, case-sensitive match on whole arguments, so "-Check" falls
            // through to StartUpCheck.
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
