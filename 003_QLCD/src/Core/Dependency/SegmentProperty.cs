/*
 * Declares attached flags and brushes for segment elements, all without change callbacks, so they
 * only hold values for other code to read. Most are registered with Inherits, so a value set on a
 * container flows down to every descendant that does not set its own. Many also bind two-way by
 * default, so a binding on them writes back to its source without Mode=TwoWay. IsSelectPath and
 * IsGroupSelected use plain PropertyMetadata and apply only to the element they are set on.
 */
using System.Windows;
using System.Windows.Media;

namespace Q_LCD.Core.Dependency
{
    public class SegmentProperty
    {
        /// <summary>
        /// Defaults to false. Because it inherits, setting it once on a parent makes every
        /// descendant read the same value unless that descendant overrides it.
        /// </summary>
        public static readonly DependencyProperty IsUseProperty =
            DependencyProperty.RegisterAttached(
                "IsUse",
                typeof(bool),
                typeof(SegmentProperty),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetIsUse(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUseProperty);
        }
        public static void SetIsUse(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUseProperty, value);
        }

        public static readonly DependencyProperty IsPlayModeProperty =
            DependencyProperty.RegisterAttached(
                "IsPlayMode",
                typeof(bool),
                typeof(SegmentProperty),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetIsPlayMode(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlayModeProperty);
        }
        public static void SetIsPlayMode(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlayModeProperty, value);
        }
        /// <summary>
        /// IsPlayed inherits like IsPlayMode, but it lacks BindsTwoWayByDefault. A binding on it
        /// therefore stays one-way unless its mode is given explicitly.
        /// </summary>
        public static readonly DependencyProperty IsPlayedProperty =
            DependencyProperty.RegisterAttached(
                "IsPlayed",
                typeof(bool),
                typeof(SegmentProperty),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsPlayed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlayedProperty);
        }
        public static void SetIsPlayed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlayedProperty, value);
        }

        /// <summary>
        /// Not inherited: only the element on which it is set reports true, and its children read
        /// the default false.
        /// </summary>
        public static readonly DependencyProperty IsSelectPathProperty =
            DependencyProperty.RegisterAttached(
                "IsSelectPath",
                typeof(bool),
                typeof(SegmentProperty),
                new PropertyMetadata(false));

        public static bool GetIsSelectPath(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectPathProperty);
        }
        public static void SetIsSelectPath(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectPathProperty, value);
        }

        public static readonly DependencyProperty IsUsedSelectedProperty =
            DependencyProperty.RegisterAttached(
                "IsUsedSelected",
                typeof(bool),
                typeof(SegmentProperty),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetIsUsedSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUsedSelectedProperty);
        }
        public static void SetIsUsedSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUsedSelectedProperty, value);
        }

        /// <summary>
        /// Defaults to Brushes.Black. Because it inherits, a single brush set on a parent is the
        /// value every descendant without its own brush reads.
        /// </summary>
        public static readonly DependencyProperty SegmentSelectColorProperty =
            DependencyProperty.RegisterAttached(
                "SegmentSelectColor",
                typeof(Brush),
                typeof(SegmentProperty),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static Brush GetSegmentSelectColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(SegmentSelectColorProperty);
        }
        public static void SetSegmentSelectColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(SegmentSelectColorProperty, value);
        }

        /// <summary>
        /// Like IsSelectPath, this flag is local to one element and does not bind two-way by
        /// default.
        /// </summary>
        public static readonly DependencyProperty IsGroupSelectedProperty =
             DependencyProperty.RegisterAttached(
                 "IsGroupSelected",
                 typeof(bool),
                 typeof(SegmentProperty),
                 new PropertyMetadata(false));

        public static bool GetIsGroupSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsGroupSelectedProperty);
        }
        public static void SetIsGroupSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsGroupSelectedProperty, value);
        }

        /// <summary>
        /// Unlike SegmentSelectColor, GroupColor does not inherit, so each element holds its own
        /// brush, defaulting to Brushes.Black. It still binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty GroupColorProperty =
           DependencyProperty.RegisterAttached(
               "GroupColor",
               typeof(Brush),
               typeof(SegmentProperty),
               new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static Brush GetGroupColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(GroupColorProperty);
        }
        public static void SetGroupColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(GroupColorProperty, value);
        }
    }
}
