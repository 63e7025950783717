using System;
using System.Globalization;
using System.Windows.Data;

namespace Q_LCD.Core.ValueConverter
{
    /// <summary>
    /// True when the enum value's name equals the ConverterParameter; a checked radio button
    /// sends that member back.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == parameter as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? System.Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
