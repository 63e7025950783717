using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Q_LCD.Core.ValueConverter
{
    /// <summary>
    /// The product of the bound numbers, e.g. cell count × cell size × zoom for a drawing size.
    /// </summary>
    public class MultiplyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(value => !(value is IConvertible) || value is string))
                return 0d;
            return values.Aggregate(1d, (product, value) => product * System.Convert.ToDouble(value, culture));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
