/*
 * Code-behind of a dialog window whose constructor only loads the XAML-defined content.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// CircuitSortListDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CircuitSortListDialog : Window
    {
        public CircuitSortListDialog()
        {
            InitializeComponent();
        }
    }
}
