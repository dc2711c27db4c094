using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Utilities.Helpers
{
    /// <summary>
    /// Walks the visual tree. T may be an interface, so the element types are not constrained.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// The nearest ancestor of element (element itself not included) that is a T, or null.
        /// Content elements such as a Run are walked up through the logical tree.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : class
        {
            DependencyObject parent = element == null ? null : GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first descendant of parent (parent itself not included), depth first, that is a T,
        /// or null.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : class
        {
            if (!(parent is Visual || parent is Visual3D))
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T result = child as T ?? GetVisualChild<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
                return VisualTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
