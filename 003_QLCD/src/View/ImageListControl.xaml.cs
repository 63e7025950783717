/*
 * Code-behind for a user control whose constructor builds its XAML-defined content and adds no
 * other logic.
 */
namespace Q_LCD.View
{
    using System.Windows.Controls;
    
    /// <summary>
    /// ImageListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListControl : UserControl
    {
        public ImageListControl()
        {
            this.InitializeComponent();
        }
    }
}
