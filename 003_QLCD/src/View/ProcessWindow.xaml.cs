/*
 * Code-behind for a WPF window that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// ProcessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessWindow : Window
    {
        public ProcessWindow()
        {
            InitializeComponent();
        }
    }
}
