using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// IconSimulatorDialog.xaml 的交互逻辑
    /// </summary>
    public partial class IconSimulatorDialog : Window
    {
        public IconSimulatorDialog()
        {
            // Loads the controls declared in the XAML into this window.
            InitializeComponent();
        }
    }
}
