using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// The editor for a user icon picked in the icon palette, bound to the locator's
    /// CustomSegmentEdit.
    /// </summary>
    public partial class CustomSegmentEditControl : UserControl
    {
        public CustomSegmentEditControl()
        {
            InitializeComponent();
        }
    }
}
