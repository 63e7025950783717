using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Q_LCD.Core.Dependency;

namespace Q_LCD.Core.Utilities
{
    /// <summary>
    /// Operations on the bars of the segment controls.
    /// </summary>
    public static class SegmentMethod
    {
        /// <summary>
        /// Shortens a horizontal bar (A, D, G, G1, G2) by offset at each end, about its centre;
        /// a negative offset lengthens it.
        /// </summary>
        public static void PathHorizontal(this Path path, double offset)
        {
            var bounds = path?.Data?.Bounds ?? Rect.Empty;
            if (bounds.IsEmpty || bounds.Width <= 0)
            {
                return;
            }
            var scale = GetScale(path);
            scale.CenterX = bounds.X + bounds.Width / 2;
            scale.ScaleX = Math.Max(0, (bounds.Width * scale.ScaleX - 2 * offset) / bounds.Width);
        }

        /// <summary>
        /// Shortens a vertical bar (B, C, E, F) by offset at each end, about its centre.
        /// </summary>
        public static void PathVertical(this Path path, double offset)
        {
            var bounds = path?.Data?.Bounds ?? Rect.Empty;
            if (bounds.IsEmpty || bounds.Height <= 0)
            {
                return;
            }
            var scale = GetScale(path);
            scale.CenterY = bounds.Y + bounds.Height / 2;
            scale.ScaleY = Math.Max(0, (bounds.Height * scale.ScaleY - 2 * offset) / bounds.Height);
        }

        private static ScaleTransform GetScale(Path path)
        {
            if (path.RenderTransform is ScaleTransform scale && !scale.IsFrozen)
            {
                return scale;
            }
            scale = new ScaleTransform();
            path.RenderTransform = scale;
            return scale;
        }

        /// <summary>
        /// Marks each path of the list as selected (SegmentProperty.IsSelectPath).
        /// </summary>
        public static void AddMuiltSelectPath(this IList paths)
        {
            SetSelectPath(paths, true);
        }

        /// <summary>
        /// Clears the selected mark of each path of the list.
        /// </summary>
        public static void DelMuiltSelectPath(this IList paths)
        {
            SetSelectPath(paths, false);
        }

        private static void SetSelectPath(IList paths, bool value)
        {
            if (paths == null)
            {
                return;
            }
            foreach (var item in paths)
            {
                if (item is DependencyObject element)
                {
                    SegmentProperty.SetIsSelectPath(element, value);
                }
            }
        }

        public static Brush GetSegmentSelectColor(this DependencyObject element)
        {
            return SegmentProperty.GetSegmentSelectColor(element);
        }

        public static void SetSegmentSelectColor(this DependencyObject element, Brush value)
        {
            SegmentProperty.SetSegmentSelectColor(element, value);
        }
    }
}
