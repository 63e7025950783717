/*
 * Code-behind of a dialog window: the constructor only loads its XAML content.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// CircuitRowSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CircuitRowSettingDialog : Window
    {
        public CircuitRowSettingDialog()
        {
            InitializeComponent();
        }
    }
}
