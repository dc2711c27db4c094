/*
 * Puts a funnel button into a DataGridColumnHeader and, on first click, builds a popup with an
 * enum or text filter for the column's property. When loaded, it finds its header and
 * FilteredDataGrid, works out FilterId and registers itself unless that id is taken. Values flow
 * both ways: user input passes from the model's PropertyChanged into Value, and an outside Value
 * goes to the model through SetValueFromOutside.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter;
using Utilities.Helpers;

namespace ControlLibrary.DataGridExtensions.DataGridFilters
{
    /// <summary>
    /// The filter in a FilteredDataGrid's column header: a button that opens DropDown, which holds
    /// the filter for the type of the column's property. What is entered there becomes Value; a
    /// Value set from outside is shown in the filter.
    /// </summary>
    public class DataGridColumnFilter : ContentControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(BasicFilterValue), typeof(DataGridColumnFilter), new PropertyMetadata(null, OnValueChanged));

        private readonly Button button;
        private FilteredDataGrid grid;
        private DataGridColumn column;
        private BasicFilterType filterType;
        /// <summary>
        /// True only while FilterTypePropertyChanged sets Value, so OnValueChanged does not hand
        /// the value back to the model it came from.
        /// </summary>
        private bool isValueFromFilter;

        public DataGridColumnFilter()
        {
            button = new Button
            {
                Padding = new Thickness(2),
                Margin = new Thickness(3, 0, 0, 0),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Visibility = Visibility.Collapsed,
                Content = new Path { Data = Geometry.Parse("M0,0 L8,0 L5,4 L5,8 L3,8 L3,4 Z"), Fill = Brushes.Gray }
            };
            button.Click += (sender, e) => OpenDropDown();
            Content = button;
            // StaysOpen false closes the popup on a click outside it.
            DropDown = new Popup { PlacementTarget = button, Placement = PlacementMode.Bottom, StaysOpen = false };
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public BasicFilterValue Value
        {
            get { return (BasicFilterValue)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The property the column filters by: FilterSettings.FilterProperty of the column, else
        /// its SortMemberPath.
        /// </summary>
        public string FilterId { get; private set; }

        public Popup DropDown { get; private set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = (DataGridColumnFilter)d;
            // Before the first opening there is no model yet; OpenDropDown seeds it from Value
            // instead.
            if (!filter.isValueFromFilter && filter.filterType != null)
                filter.filterType.SetValueFromOutside((BasicFilterValue)e.NewValue);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var header = this.GetVisualParent<DataGridColumnHeader>();
            column = header == null ? null : header.Column;
            grid = header == null ? null : header.GetVisualParent<FilteredDataGrid>();
            // Outside a FilteredDataGrid's column header the button stays collapsed and nothing is
            // registered.
            if (column == null || grid == null)
                return;
            FilterPropertyDescription property = FilterSettings.GetFilterProperty(column);
            FilterId = property != null ? property.PropertyName : column.SortMemberPath;
            // A column with neither a FilterProperty nor a SortMemberPath gets no filter.
            if (string.IsNullOrEmpty(FilterId))
                return;
            button.Visibility = Visibility.Visible;
            // The grid keeps the first filter registered for an id. A second filter with the same
            // FilterId shows its button but is not registered.
            if (grid.IsFilterRegistered(FilterId) == null)
                grid.RegisterFilter(this);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unregisters only when this filter is the registered one, so unloading a duplicate
            // leaves the first in place.
            if (grid != null && grid.IsFilterRegistered(FilterId) == this)
                grid.UnRegisterFilter(this);
        }

        private void OpenDropDown()
        {
            // Built on first opening, when OnLoaded has already set grid and FilterId, and reused
            // on every later opening.
            if (filterType == null)
            {
                filterType = CreateFilterType();
                // Shows in the new filter a Value set before the first opening, such as one from a
                // profile.
                filterType.SetValueFromOutside(Value);
                filterType.PropertyChanged += FilterTypePropertyChanged;
                var panel = new StackPanel { Margin = new Thickness(4) };
                panel.Children.Add(new TextBlock { Text = filterType.Name, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) });
                panel.Children.Add(filterType.Content);
                DropDown.Child = new Border
                {
                    Child = panel,
                    Background = SystemColors.WindowBrush,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1)
                };
            }
            DropDown.IsOpen = true;
        }

        /// <summary>
        /// An enum property gets the enum filter, any other (a nullable enum too) the text filter.
        /// </summary>
        private BasicFilterType CreateFilterType()
        {
            // The type comes from the grid's items, so an empty source with no generic item type
            // falls back to the text filter.
            Type propertyType = GetPropertyType(StandardCollectionFilter.GetItemType(grid.ItemsSource), FilterId);
            if (propertyType != null && propertyType.IsEnum)
                return new EnumFilterViewModel(propertyType);
            return new TextFilterViewModel(FilterId);
        }

        private void FilterTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            BasicFilterValue value = filterType.Value;
            // The value is stamped with this column's FilterId, which is what a profile's values
            // are matched against.
            if (value != null)
                value.PropertyName = FilterId;
            // The flag is reset in finally, so an exception from a Value handler cannot leave
            // outside values blocked.
            isValueFromFilter = true;
            try
            {
                Value = value;
            }
            finally
            {
                isValueFromFilter = false;
            }
        }

        private static Type GetPropertyType(Type type, string name)
        {
            var property = type == null ? null : type.GetProperty(name);
            return property == null ? null : property.PropertyType;
        }
    }
}
