/*
 * Constructs a WPF window whose layout and behaviour come entirely from its XAML, loaded by
 * InitializeComponent.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// SegmentOptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SegmentOptionWindow : Window
    {
        public SegmentOptionWindow()
        {
            InitializeComponent();
        }
    }
}
