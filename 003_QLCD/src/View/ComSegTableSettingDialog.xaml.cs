/*
 * Code-behind of a dialog window; its constructor only loads the markup-defined content.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// ComSegTableSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ComSegTableSettingDialog : Window
    {
        public ComSegTableSettingDialog()
        {
            InitializeComponent();
        }
    }
}
