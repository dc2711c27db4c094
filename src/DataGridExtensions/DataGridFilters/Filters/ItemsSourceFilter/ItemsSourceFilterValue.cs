/*
 * Holds a filter value that pairs a property name with a list of objects and gives it value
 * equality: the same name and the same items, in any order, with duplicates counted.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.ItemsSourceFilter
{
    public class ItemsSourceFilterValue : BasicFilterValue
    {
        private string _itemsSourcePropertyName;
        private ObservableCollection<object> _items;

        public string ItemsSourcePropertyName
        {
            get { return _itemsSourcePropertyName; }
            set { _itemsSourcePropertyName = value; }
        }

        public ObservableCollection<object> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public override bool Equals(object obj)
        {
            ItemsSourceFilterValue filterValue = obj as ItemsSourceFilterValue;
            if (filterValue == null) return false;
            if (this.ItemsSourcePropertyName != filterValue.ItemsSourcePropertyName) return false;
            // Two null lists match, but a null list never equals an empty one.
            if (this.Items == null && filterValue.Items == null) return true;
            if (this.Items == null && filterValue.Items != null) return false;
            if (this.Items != null && filterValue.Items == null) return false;
            // Both lists are non-null here. With equal counts, finding each item of this list as
            // often in the other matches them regardless of order.
            if (this.Items.Count != filterValue.Items.Count) return false;
            foreach (var item in this.Items)
            {
                // For example, {a, a, b} against {a, b, b} passes the count check, then fails on
                // a, which appears twice here but once there.
                if (this.Items.Count(o => Equals(o, item)) != filterValue.Items.Count(o => Equals(o, item))) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Only the item count is used, and Equals requires the counts to match, so equal
            // values always hash alike; null and empty lists both give 0.
            return this.Items != null ? this.Items.Count : 0;
        }
    }
}
