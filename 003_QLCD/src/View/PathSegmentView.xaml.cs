using System.Windows;
using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// A single drawn path placed on the icon panel; its DataContext is a PathSegmentModel.
    /// </summary>
    public partial class PathSegmentView : UserControl
    {
        public PathSegmentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The inner path, which the circuit routing measures.
        /// </summary>
        public FrameworkElement Segment
        {
            get { return SegmentPath; }
        }
    }
}
