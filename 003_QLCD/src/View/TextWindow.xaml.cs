/*
 * Window code-behind that picks where keyboard focus starts once the window has loaded.
 */
namespace Q_LCD.View
{
    using System.Windows;

    /// <summary>
    /// TextWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TextWindow
    {
        public TextWindow()
        {
            this.InitializeComponent();
        }

        private void TextWindowForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the matrix box only when its grid is visible; hidden or collapsed both
            // fall back to the font box.
            if (this.MatrixGrid.Visibility == Visibility.Visible)
            {
                this.MatrixTextBox.Focus();
            }
            else
            {
                this.FontTextBox.Focus();
            }
        }
    }
}
