/*
 * Four attached values, column and row counts as int and cell and scale sizes as double,
 * registered without change callbacks. Setting one only stores it on the object for code that
 * reads it back through the getters.
 */
using System.Windows;

namespace Q_LCD.Core.Dependency
{
    class WirteBitMapSize
    {
        /// <summary>
        /// Nothing here checks the count, so zero or negative values are stored as given.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.RegisterAttached(
                "ColumnCount",
                typeof(int),
                typeof(WirteBitMapSize),
                new PropertyMetadata(null));

        public static int GetColumnCount(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnCountProperty);
        }

        public static void SetColumnCount(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnCountProperty, value);
        }

        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.RegisterAttached(
                "RowCount",
                typeof(int),
                typeof(WirteBitMapSize),
                new PropertyMetadata(null));

        public static int GetRowCount(DependencyObject obj)
        {
            return (int)obj.GetValue(RowCountProperty);
        }

        public static void SetRowCount(DependencyObject obj, int value)
        {
            obj.SetValue(RowCountProperty, value);
        }

        /// <summary>
        /// CellSize and ScaleSize take any double, including zero, negative values and NaN, because
        /// no validation callback is registered.
        /// </summary>
        public static readonly DependencyProperty CellSizeProperty =
            DependencyProperty.RegisterAttached(
                "CellSize",
                typeof(double),
                typeof(WirteBitMapSize),
                new PropertyMetadata(null));

        public static double GetCellSize(DependencyObject obj)
        {
            return (double)obj.GetValue(CellSizeProperty);
        }

        public static void SetCellSize(DependencyObject obj, double value)
        {
            obj.SetValue(CellSizeProperty, value);
        }

        public static readonly DependencyProperty ScaleSizeProperty =
            DependencyProperty.RegisterAttached(
                "ScaleSize",
                typeof(double),
                typeof(WirteBitMapSize),
                new PropertyMetadata(null));

        /// <summary>
        /// The getter casts the stored object straight to double, with no conversion or rounding.
        /// </summary>
        public static double GetScaleSize(DependencyObject obj)
        {
            return (double)obj.GetValue(ScaleSizeProperty);
        }

        public static void SetScaleSize(DependencyObject obj, double value)
        {
            obj.SetValue(ScaleSizeProperty, value);
        }
    }
}
