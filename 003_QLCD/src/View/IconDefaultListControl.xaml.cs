using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// The icon palette, bound to the locator's IconDefaultList.
    /// </summary>
    public partial class IconDefaultListControl : UserControl
    {
        public IconDefaultListControl()
        {
            InitializeComponent();
        }
    }
}
