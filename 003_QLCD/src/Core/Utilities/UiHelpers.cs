using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Q_LCD.Core.Utilities
{
    /// <summary>
    /// Searches of the visual and logical trees.
    /// </summary>
    public static class UiHelpers
    {
        /// <summary>
        /// The element hit at the point (relative to reference), or its nearest ancestor of type T;
        /// null when nothing is hit.
        /// </summary>
        public static T TryFindFromPoint<T>(this UIElement reference, Point point) where T : DependencyObject
        {
            if (!(reference?.InputHitTest(point) is DependencyObject element))
            {
                return null;
            }
            return element as T ?? TryFindParent<T>(element);
        }

        /// <summary>
        /// The nearest ancestor of type T, through the visual tree and, where that ends, the
        /// logical one; null when there is none.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParentObject(child);
            while (parent != null)
            {
                if (parent is T found)
                {
                    return found;
                }
                parent = GetParentObject(parent);
            }
            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            if (child is ContentElement contentElement)
            {
                return ContentOperations.GetParent(contentElement) ??
                       (contentElement as FrameworkContentElement)?.Parent;
            }
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(child);
                if (parent != null)
                {
                    return parent;
                }
            }
            return (child as FrameworkElement)?.Parent;
        }

        /// <summary>
        /// The first descendant in the visual tree of type T whose Name is childName.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : FrameworkElement
        {
            if (parent == null)
            {
                return null;
            }
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && found.Name == childName)
                {
                    return found;
                }
                var inner = FindChild<T>(child, childName);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// Every descendant of type T in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is System.Windows.Media.Media3D.Visual3D))
            {
                yield break;
            }
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var inner in FindVisualChildren<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Every descendant of type T in the logical tree, depth first. Unlike the visual tree
        /// this is there before the element is shown.
        /// </summary>
        public static List<T> FindLogicalChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            var list = new List<T>();
            AddLogicalChildren(parent, list);
            return list;
        }

        private static void AddLogicalChildren<T>(DependencyObject parent, List<T> list) where T : DependencyObject
        {
            if (parent == null)
            {
                return;
            }
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject element))
                {
                    continue;
                }
                if (element is T found)
                {
                    list.Add(found);
                }
                AddLogicalChildren(element, list);
            }
        }
    }
}
