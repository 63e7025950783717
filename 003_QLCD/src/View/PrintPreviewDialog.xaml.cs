/*
 * Constructs a WPF dialog window whose layout and behaviour come entirely from its XAML, loaded by
 * InitializeComponent.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// PrintPreviewDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPreviewDialog : Window
    {
        public PrintPreviewDialog()
        {
            InitializeComponent();
        }
    }
}
