/*
 * Code-behind for the user segment edit control; its constructor only builds its XAML-defined
 * content.
 */
namespace Q_LCD.View
{
    using System.Windows;
    using System.Windows.Controls;
    using Q_LCD.Model.SimutlorData.IconBaseData;

    /// <summary>
    /// UserSegmentEditControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserSegmentEditControl : UserControl
    {
        public UserSegmentEditControl()
        {
            this.InitializeComponent();
        }
    }
}
