/*
 * Code-behind for the download progress window, whose DataContext must be a ProgressViewModel.
 */
namespace AutoUpdate.View
{
    using System.Windows;
    using AutoUpdate.ViewModel;

    /// <summary>
    /// 下載進度視窗.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Cancel only raises the view model's IsCancelDownload event; this handler does not close
        /// the window.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ((ProgressViewModel)this.DataContext).CancelDownload();
        }
    }
}
