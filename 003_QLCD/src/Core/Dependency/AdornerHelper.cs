/*
 * Two bool attached properties add or remove adorners on the element they are set on: one controls
 * a select adorner and the other an icon adorner. Each change callback finds the element's adorner
 * layer and removes one existing adorner of its own type. It then adds a new adorner when the new
 * value is true. The two kinds are handled separately, so both can sit on the same element at
 * once.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Q_LCD.Component;
using Q_LCD.Core.Utilities;

namespace Q_LCD.Core.Dependency
{
    public class AdornerHelper
    {
        /// <summary>
        /// Defaults to false. The callback runs only when the value actually changes, so setting
        /// true twice in a row does not add a second adorner.
        /// </summary>
        public static readonly DependencyProperty IsSelectShowAdornerProperty =
             DependencyProperty.RegisterAttached(
                 "IsSelectShowAdorner",
                   typeof(bool),
                 typeof(AdornerHelper),
                            new PropertyMetadata(false,
                         IsShowChangedCallBack));

        public static bool GetIsSelectShowAdorner(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectShowAdornerProperty);
        }

        public static void SetIsSelectShowAdorner(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectShowAdornerProperty, value);
        }
        private static void IsShowChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;

            if (element == null)
            {
                return;
            }

            // GetAdornerLayer searches the element's visual ancestors for a layer. An element that
            // is not yet in a visual tree, for example before it is loaded, gets null. The change
            // is then dropped, and no adorner is added later.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);

            if (layer == null)
            {
                return;
            }
            var adorners = layer.GetAdorners(element);

            // Only the first select adorner on the element is removed; adorners added by the
            // other property of this class stay.
            if (adorners != null && adorners.OfType<SelectAdorner>().Any())
            {
                layer.Remove(adorners.OfType<SelectAdorner>().FirstOrDefault());
            }

            // False only removes the adorner. True removes any existing one above first and then
            // adds a new SelectAdorner for this element.
            if ((bool)e.NewValue)
            {
                layer.Add(new SelectAdorner(element));
            }
        }




        public static readonly DependencyProperty IsShowIconAdornerProperty =
             DependencyProperty.RegisterAttached(
                 "IsShowIconAdorner",
                   typeof(bool),
                 typeof(AdornerHelper),
                            new PropertyMetadata(false,
                         IsShowIconAdornerChangedCallBack));

        public static bool GetIsShowIconAdorner(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsShowIconAdornerProperty);
        }

        public static void SetIsShowIconAdorner(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowIconAdornerProperty, value);
        }

        private static void IsShowIconAdornerChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the select property, this one needs a FrameworkElement, and other objects are
            // ignored.
            FrameworkElement element = d as FrameworkElement;

            if (element == null)
            {
                return;
            }
            // The size passed to the adorner comes from the Width and Height of the nearest Canvas
            // ancestor. Without such a Canvas, both stay double.MaxValue. A Canvas whose Width or
            // Height was never set passes NaN, the WPF default for those properties. The Canvas
            // lookup happens before the layer check, so it runs even when no layer is found.
            Canvas canvas = UiHelpers.TryFindParent<Canvas>(element);
            double controlWidth = double.MaxValue;
            double controlHeight = double.MaxValue;
            // The column and row counts are fixed at 5 and are passed to the adorner packed into a
            // Size of (5, 5).
            int columnCount = 5;
            int rowCount = 5;
            if (canvas != null)
            {
                controlWidth = canvas.Width;
                controlHeight = canvas.Height;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);

            if (layer == null)
            {
                return;
            }
            var adorners = layer.GetAdorners(element);

            if (adorners != null && adorners.OfType<IconAdorner>().Any())
            {
                layer.Remove(adorners.OfType<IconAdorner>().FirstOrDefault());
            }

            if ((bool)e.NewValue)
            {
                layer.Add(new IconAdorner(element, new Size(controlWidth, controlHeight), new Size(columnCount, rowCount)));
            }
        }

    }
}
