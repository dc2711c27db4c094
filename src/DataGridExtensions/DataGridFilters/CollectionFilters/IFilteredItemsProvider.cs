using System.Collections.Generic;
using System.ComponentModel;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters
{
    /// <summary>
    /// A caller's items provider of a virtualizing collection that loads only the items meeting
    /// FilterData.
    /// </summary>
    public interface IFilteredItemsProvider : INotifyPropertyChanged
    {
        IEnumerable<BasicFilterValue> FilterData { get; set; }
    }
}
