/*
 * Code-behind for the window that offers a new version.
 */
namespace AutoUpdate.View
{
    using System.Windows;

    /// <summary>
    /// 新版本: 是否更新? DataContext 為新版本的 AppInfo.
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            this.InitializeComponent();
        }

        private void OnYes(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the dialog and makes
            // GuiService.ShowUpdateWindowDialog return true.
            this.DialogResult = true;
        }
    }
}
