using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Q_LCD.Core.ValueConverter
{
    /// <summary>
    /// The tool tip of a COM/SEG table cell: the names of the elements that use the cell, one a
    /// line; null (no tool tip) when none does.
    /// </summary>
    public class IconComSegTableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var names = (value as IEnumerable<string>)?.ToList();
            return names == null || names.Count == 0 ? null : string.Join(Environment.NewLine, names);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
