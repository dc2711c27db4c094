/*
 * Holds an attached FilterPropertyDescription on a grid column. DataGridColumnFilter reads it to
 * choose the property it filters by, falling back to SortMemberPath.
 */
using System.Windows;

namespace ControlLibrary.DataGridExtensions.DataGridFilters
{
    /// <summary>
    /// Attached settings of a grid column for sorting and filtering.
    /// </summary>
    public static class FilterSettings
    {
        /// <summary>
        /// The default null means the column has no description, and SortMemberPath is used.
        /// </summary>
        public static readonly DependencyProperty FilterPropertyProperty =
            DependencyProperty.RegisterAttached("FilterProperty", typeof(FilterPropertyDescription), typeof(FilterSettings), new PropertyMetadata(null));

        public static FilterPropertyDescription GetFilterProperty(DependencyObject column)
        {
            return (FilterPropertyDescription)column.GetValue(FilterPropertyProperty);
        }

        public static void SetFilterProperty(DependencyObject column, FilterPropertyDescription value)
        {
            column.SetValue(FilterPropertyProperty, value);
        }
    }
}
