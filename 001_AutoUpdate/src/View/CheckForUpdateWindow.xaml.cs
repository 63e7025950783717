/*
 * Code-behind for the check window, whose DataContext must be a CheckForUpdateViewModel or the
 * casts in both handlers throw.
 */
namespace AutoUpdate.View
{
    using System.Threading.Tasks;
    using System.Windows;
    using AutoUpdate.ViewModel;

    /// <summary>
    /// 檢查更新視窗.
    /// </summary>
    public partial class CheckForUpdateWindow : Window
    {
        public CheckForUpdateWindow()
        {
            this.InitializeComponent();
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (CheckForUpdateViewModel)this.DataContext;
            // Check runs on a thread-pool thread so the FTP calls do not freeze the window.
            await Task.Run(() => viewModel.Check());
        }

        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            var viewModel = (CheckForUpdateViewModel)this.DataContext;
            viewModel.Update();
            // A failed download keeps the window open to show the failure message.
            if (viewModel.IsUpdate)
            {
                this.Close();
            }
        }
    }
}
