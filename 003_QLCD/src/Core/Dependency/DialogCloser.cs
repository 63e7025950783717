/*
 * Lets bound code close a dialog through an attached bool?, which is copied to Window.DialogResult
 * on each change. WPF refuses that assignment for a window not opened with ShowDialog, and then
 * the window is closed instead.
 */
using System.Windows;

namespace Q_LCD.Core.Dependency
{
    class DialogCloser
    {
        /// <summary>
        /// The default is null, and only a change of value reaches the callback.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        public static bool? GetDialogResult(DependencyObject obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(DependencyObject obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
            {
                return;
            }

            try
            {
                window.DialogResult = e.NewValue as bool?;
            }
            catch (System.Exception)
            {
                window.Close();
            }
        }
    }
}
