using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using ControlLibrary.DataGridExtensions.DataGridFilters;
using System.Windows.Controls;
using Utilities.DataVirtualization;

namespace ControlLibrary.DataGridExtensions {
    /// <summary>
    ///     Сортировка по протяжению навскидку сортировки для расширение доступных для сортировки коллекций.
    ///     в стандартном DataGrid, который завязан на ListCollectionView.
    ///     Дополнительно поддерживаются виртуализированные коллекции: IRefreshableVirtualizingCollection
    /// </summary>
    public class SortableDataGrid : ExtendedDataGrid {
        /// <summary>
        ///     Gets or sets if grid is powered with Three-Way sorting.
        ///     If <see langword="true"/> then third sorting clears the sort order
        /// </summary>
        public bool IsThreeWaySorting { get; set; }
        /// <summary>
        /// Последняя ключь сортировки.
        /// </summary>
        string LastSortMemberPath { get; set; }
        /// <summary>
        /// Направление последний сортировки.
        /// </summary>
        ListSortDirection? LastSortDirection { get; set; }
        public SortableDataGrid() : base() {
            IsThreeWaySorting = true;
        }
        /// <summary>
        /// Сортировка по объекту DataGridColumn
        /// </summary>
        /// <param name="column">Объект DataGridColumn</param>
        /// <param name="sortDirection">Направление сортировки</param>
        public void Sort(DataGridColumn column, ListSortDirection? sortDirection) {
            Sort(column, column.SortMemberPath, sortDirection);
        }

        /// <summary>
        /// Сортировка по имени поля
        /// </summary>
        /// <param name="sortMemberPath">Имя поля по которому происходит сортировка</param>
        /// <param name="sortDirection">Направление сортировки</param>
        public void Sort(string sortMemberPath, ListSortDirection? sortDirection) {
            DataGridColumn column = Columns.FirstOrDefault(o => o.SortMemberPath == sortMemberPath);
            Sort(column, sortMemberPath, sortDirection);
        }
        /// <summary>
        /// Direct sorting by given name of sortMemberPath
        /// </summary>
        /// <param name="column">Optional field. Set it to null if the column no longer exists</param>
        /// <param name="sortMemberPath">Required field. Pass the name of a field which is being sorted</param>
        /// <param name="sortDirection">
        ///     Direction of sort
        /// </param>
        private void Sort(DataGridColumn column, string sortMemberPath, ListSortDirection? sortDirection) {
            // Clears the glyph on the previously sorted column so only one column shows a sort
            // arrow; the column is looked up by path because the stored path may belong to a
            // column that was removed.
            if (!string.IsNullOrEmpty(LastSortMemberPath)) {
                DataGridColumn lastSortColumn = Columns.FirstOrDefault(o => o.SortMemberPath == LastSortMemberPath);
                if (lastSortColumn != null && lastSortColumn != column) {
                    lastSortColumn.SortDirection = null;
                }
            }
            if (column != null) {
                column.SortDirection = sortDirection; //Ставим направление для указанного столбика.
            }
            // Virtualized sources are sorted by their items provider, not by the view; the
            // provider gets the field name and the collection reloads its pages.
            if (DataVirtualizationHelper.IsVirtualizedCollection(ItemsSource)) {
                FilterPropertyDescription fpd =
                     column == null ? null : FilterSettings.GetFilterProperty(column);
                // The filter settings may map the column to a different property name, and that
                // name is what the provider receives; the column's own path stays the last sort key.
                string sortField = fpd != null ? fpd.PropertyName : sortMemberPath;
                // Paths with a dot name nested properties; the provider is not asked to sort
                // these, and returning here also leaves the last sort key and direction unchanged.
                if( // приостановка сортировки при отсортированности sortMemberName 
                    // по нескольким ключам
                    sortField != null && sortField.Contains(".")){
                    Debug.WriteLine(String.Format("Не умею сортировать по вложенным(сложным) свойствам: ({0})", sortField));
                    return;
                }
               IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
               IBasicSortableItemsProvider provider =
                       (IBasicSortableItemsProvider)collection.ItemsProvider;
               provider.SortDirection = sortDirection;
               provider.UntypedSortField = sortField;
               collection.Refresh();
            } else if ((ItemsSource as IBasicVirtualizingCollection) == null) {
                Items.SortDescriptions.Clear();
                // A null direction only clears the sort, which gives the unsorted third state.
                if (sortDirection.HasValue) {
                    Items.SortDescriptions.Add(new SortDescription(sortMemberPath, sortDirection.Value));
                }
                Items.Refresh();
            }
            LastSortMemberPath = sortMemberPath;
            LastSortDirection = sortDirection;

            // Sorting or refreshing can move focus away from the grid, so focus is put back on the
            // current cell.
            if (CurrentCell.IsValid) {
                SetFocusToDataGridCell(CurrentCell);
            }
        }

        protected override void OnSorting(DataGridSortingEventArgs e) {
            // Sorting while a cell is being edited is ignored, and the event is not marked
            // handled.
            if (IsEditing) {  //Не сортируем в состоянии редактирования. пусть фейсроллят!
                return;
            }
            // Without a sort member path there is no field to sort by, so the click is swallowed.
            if (string.IsNullOrEmpty(e.Column.SortMemberPath)) {
                e.Handled = true;
                Debug.WriteLine("Не умею сортировать без \"Binding Path=PropertyName\"");
            }else {
                ListSortDirection? sortDirection;
                string sortMemberPath;
                // With three-way sorting, a click on a descending column clears the sort: null
                // direction and null path. Otherwise the direction toggles, and an unsorted column
                // starts ascending.
                if (e.Column.SortDirection == ListSortDirection.Descending && IsThreeWaySorting) {
                    sortDirection = null;
                    sortMemberPath = null;
                } else {
                    sortMemberPath = e.Column.SortMemberPath;
                    sortDirection = (e.Column.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                Sort(e.Column, sortMemberPath, sortDirection);
                e.Handled = true;
            }
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

            // Honors a sort direction declared on a column in markup by applying it once the
            // columns exist.
            DataGridColumn jobColumn = (from o in Columns where o.SortDirection.HasValue select o).FirstOrDefault();
            if (jobColumn != null) {
                Sort(jobColumn, jobColumn.SortDirection);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Reapplies the last sort to the new source so the order survives a source change; a
            // cleared sort (null direction) is not reapplied.
            if (LastSortDirection != null) {
                var lastSortColumn = Columns.FirstOrDefault(o => o.SortMemberPath == LastSortMemberPath);
                if (lastSortColumn != null) {
                    Sort(lastSortColumn, LastSortDirection);
                }
            }
        }
    }
}
