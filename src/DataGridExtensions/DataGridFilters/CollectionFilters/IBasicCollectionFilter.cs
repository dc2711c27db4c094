using System.Collections.Generic;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters
{
    /// <summary>
    /// Filters a collection so that only the items meeting every value are shown.
    /// </summary>
    public interface IBasicCollectionFilter
    {
        void ApplyFilter(IEnumerable<BasicFilterValue> values);
    }
}
