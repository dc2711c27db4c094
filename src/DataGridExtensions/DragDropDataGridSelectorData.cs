/*
 * Carries a drag started by the selector: the selector's name, its grid and the list of dragged
 * items.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace ControlLibrary.DataGridExtensions
{
    public class DragDropDataGridSelectorData
    {
        public string SelectorName { get; set; }
        public DataGrid SelectorDataGrid { get; set; }
        public List<object> DataObjects { get; set; }

        public DragDropDataGridSelectorData(string selectorName,DataGrid selectorDataGrid, List<object> dataObjects)
        {
            SelectorName = selectorName;
            DataObjects = dataObjects;
            SelectorDataGrid = selectorDataGrid;
        }
    }
}
