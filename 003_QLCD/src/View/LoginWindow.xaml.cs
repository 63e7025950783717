using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            // Loads the controls declared in the XAML into this window.
            InitializeComponent();
        }
    }
}
