/*
 * Backs a filter that lets the user pick which members of an enum a column may hold, keeping the
 * picks as ints in SelectedValues. The view is built lazily on first access to Content, and its
 * list box selection changes are mirrored into SelectedValues. Each change then publishes a new
 * EnumFilterValue copy, or null when nothing is picked, through Value. In the other direction,
 * ValueChanged reloads SelectedValues from a value assigned to the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter
{
    public class EnumFilterViewModel : BasicFilterType
    {
        private EnumFilterView content;
        public override Control Content
        {
            get
            {
                if (content == null)
                {
                    content = new EnumFilterView() { DataContext = this };
                    // The handler is attached only once, because the view is created only while
                    // content is still null.
                    content.lbItems.SelectionChanged += ItemsSelectionChanged;
                }
                return content;
            }
        }

        private Type enumType;
        public Type EnumType
        {
            get { return enumType; }
            set { enumType = value; }
        }

        private System.Array availableValues;
        public System.Array AvailableValues
        {
            get { return availableValues; }
            set { availableValues = value; }
        }

        private ObservableCollection<int> selectedValues;
        public ObservableCollection<int> SelectedValues
        {
            get { return selectedValues; }
            set { selectedValues = value; }
        }

        public EnumFilterViewModel()
        {
            SelectedValues = new ObservableCollection<int>();
            Name = Resources.ResStrings.EnumFilterName; 
        }

        public EnumFilterViewModel(Type enumType)
            : this()
        {
            // A non-enum type leaves EnumType and AvailableValues unset and SelectedValues empty.
            if (enumType.IsEnum)
            {
                EnumType = enumType;
                AvailableValues = Enum.GetValues(enumType);

                // Every enum member starts out selected.
                foreach (var value in AvailableValues)
                {
                    // Converted rather than unboxed, so enums over byte or long work too.
                    this.SelectedValues.Add(Convert.ToInt32(value));
                }
            }
        }

        private void ItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                foreach (var item in e.AddedItems)
                {
                    int value = Convert.ToInt32(item);
                    // The Contains check keeps the codes unique, so an item already present is not
                    // added twice.
                    if (!this.SelectedValues.Contains(value))
                    {
                        SelectedValues.Add(value);
                    }
                }
            }

            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    int value = Convert.ToInt32(item);
                    SelectedValues.Remove(value);
                }
            }

            UpdateValue();
        }

        private void UpdateValue()
        {
            // Items receives a copy of SelectedValues, so later selection changes do not alter a
            // value that has already been published.
            if (SelectedValues.Count == 0)
                this.Value = null;
            else
                this.Value = new EnumFilterValue() { Items = new ObservableCollection<int>(this.SelectedValues) };
        }

        protected override void ValueChanged(BasicFilterValue newValue)
        {
            // Clearing first means a null value or one of another filter type leaves nothing
            // selected.
            this.SelectedValues.Clear();

            if ((newValue == null) || !(newValue is EnumFilterValue))
                return;

            foreach (var item in ((EnumFilterValue)newValue).Items)
            {
                this.SelectedValues.Add(item);
            }
        }
    }
}
