using System;
using System.Globalization;
using System.Windows.Data;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Service;

namespace Q_LCD.Core.ValueConverter
{
    /// <summary>
    /// Builds the segment control for a segment model through SegmentService.CreatSegmentView,
    /// so the icon editor shows each part of the icon as the panel does.
    /// </summary>
    public class SegmentViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is AbstractSegmentModel model ? new SegmentService().CreatSegmentView(model) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
