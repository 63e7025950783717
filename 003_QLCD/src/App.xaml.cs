using System;
using System.Windows;
using System.Windows.Threading;
using Q_LCD.ViewModel;

namespace Q_LCD
{
    /// <summary>
    /// The program's start. A project path given on the command line opens that project once the
    /// main window is up; the view models are cleaned up on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (e.Args.Length == 0) return;
            var locator = (ViewModelLocator)this.Resources["Locator"];
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => locator.Main.OpenProjectFile(e.Args[0], true)));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ViewModelLocator.Cleanup();
            base.OnExit(e);
        }
    }
}
