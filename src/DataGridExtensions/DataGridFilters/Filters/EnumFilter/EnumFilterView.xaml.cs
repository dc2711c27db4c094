/*
 * Keeps the list box's selection in step with the model's SelectedValues. Each change to that
 * collection, and each new model set as DataContext, reselects the items.
 */
using System;
using System.Windows;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter
{
    /// <summary>
    /// The view of an EnumFilterViewModel: lbItems lists the enum's values and selects those in
    /// SelectedValues.
    /// </summary>
    public partial class EnumFilterView
    {
        public EnumFilterView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as EnumFilterViewModel;
            // Any DataContext other than an EnumFilterViewModel leaves the list as it is.
            if (model == null)
                return;
            lbItems.ItemsSource = model.AvailableValues;
            model.SelectedValues.CollectionChanged += (o, args) => SelectValues(model);
            SelectValues(model);
        }

        private void SelectValues(EnumFilterViewModel model)
        {
            // Only items whose state differs are added or removed, so the selection is not rebuilt
            // from scratch.
            foreach (object item in lbItems.Items)
            {
                // Enum items are compared by their int value, so SelectedValues holds ints, such
                // as 2 for Role.Manager.
                bool isSelected = model.SelectedValues.Contains(Convert.ToInt32(item));
                if (isSelected && !lbItems.SelectedItems.Contains(item))
                    lbItems.SelectedItems.Add(item);
                else if (!isSelected && lbItems.SelectedItems.Contains(item))
                    lbItems.SelectedItems.Remove(item);
            }
        }
    }
}
