using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// ImageSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSettingWindow : Window
    {
        public ImageSettingWindow()
        {
            // Loads the controls declared in the XAML into this window.
            InitializeComponent();
        }
    }
}
