/*
 * Code-behind for a window whose constructor only loads its XAML-defined content.
 */
namespace Q_LCD.View
{
    using System.Windows;

    /// <summary>
    /// SimulatorModeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SimulatorModeWindow : Window
    {
        public SimulatorModeWindow()
        {
            this.InitializeComponent();
        }
    }
}
