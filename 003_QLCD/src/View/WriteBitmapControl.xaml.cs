/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
namespace Q_LCD.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// WriteBitmapControl.xaml 的交互逻辑
    /// </summary>
    public partial class WriteBitmapControl : UserControl
    {
        public WriteBitmapControl()
        {
            this.InitializeComponent();
        }
    }
}
