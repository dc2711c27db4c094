using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Utilities.Helpers
{
    public static class DataGridHelper
    {
        /// <summary>
        /// Marks a column that Enter passes over while another editable column is left.
        /// </summary>
        public static readonly DependencyProperty SkipOnEnterKeyDownProperty =
            DependencyProperty.RegisterAttached("SkipOnEnterKeyDown", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(false));

        public static bool GetSkipOnEnterKeyDown(DependencyObject column)
        {
            return (bool)column.GetValue(SkipOnEnterKeyDownProperty);
        }

        public static void SetSkipOnEnterKeyDown(DependencyObject column, bool value)
        {
            column.SetValue(SkipOnEnterKeyDownProperty, value);
        }

        /// <summary>
        /// The row container at index, scrolled into view when it is not realized; null when the
        /// index is out of range.
        /// </summary>
        public static DataGridRow GetRow(int index, DataGrid grid)
        {
            if (index < 0 || index >= grid.Items.Count)
                return null;
            var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// The cell at row index and column index (the column's place in Columns).
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            if (column < 0 || column >= grid.Columns.Count)
                return null;
            return GetCell(grid, GetRow(row, grid), grid.Columns[column]);
        }

        public static DataGridCell GetCell(DataGrid grid, DataGridRow row, DataGridColumn column)
        {
            if (row == null || column == null)
                return null;
            FrameworkElement content = column.GetCellContent(row);
            if (content == null)
            {
                grid.ScrollIntoView(row.Item, column);
                content = column.GetCellContent(row);
            }
            return content == null ? null : content.Parent as DataGridCell;
        }

        public static int GetColumnIndex(DataGrid grid, DataGridColumn column)
        {
            return grid.Columns.IndexOf(column);
        }

        /// <summary>
        /// Applies a change of one column list to the target columns, so target mirrors the list;
        /// a reset, as Clear raises it, clears target.
        /// </summary>
        public static void ColumnsCollectionChanged(ObservableCollection<DataGridColumn> target, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        target.Insert(e.NewStartingIndex < 0 ? target.Count : e.NewStartingIndex + i, (DataGridColumn)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataGridColumn column in e.OldItems)
                        target.Remove(column);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        target[target.IndexOf((DataGridColumn)e.OldItems[i])] = (DataGridColumn)e.NewItems[i];
                    break;
                case NotifyCollectionChangedAction.Move:
                    target.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    target.Clear();
                    break;
            }
        }
    }
}
