/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// ProjectPanelControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectPanelControl : UserControl
    {
        public ProjectPanelControl()
        {
            InitializeComponent();
        }
    }
}
