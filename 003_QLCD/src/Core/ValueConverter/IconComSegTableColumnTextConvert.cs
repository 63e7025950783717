using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Q_LCD.Core.ValueConverter
{
    /// <summary>
    /// The text of a COM/SEG table cell: the names of the elements that use the cell, joined by
    /// commas; empty when none does.
    /// </summary>
    public class IconComSegTableColumnTextConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IEnumerable<string> names ? string.Join(",", names) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
