/*
 * Code-behind of a dialog window: the constructor only calls InitializeComponent for its XAML.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// ComSegIndexSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ComSegIndexSettingDialog : Window
    {
        public ComSegIndexSettingDialog()
        {
            InitializeComponent();
        }
    }
}
