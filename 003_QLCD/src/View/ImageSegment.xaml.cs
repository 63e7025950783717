using System.Windows.Controls;
using System.Windows.Media;
using Q_LCD.Model.SegmentModel;

namespace Q_LCD.View
{
    /// <summary>
    /// A picture placed on the icon panel; its DataContext is an ImageSegmentModel.
    /// </summary>
    public partial class ImageSegment : UserControl
    {
        public ImageSegment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The model recolours the picture's black pixels with this colour.
        /// </summary>
        public void SetSelectedColor(Color color)
        {
            if (DataContext is ImageSegmentModel model)
            {
                model.SelectedColor = new SolidColorBrush(color);
            }
        }
    }
}
