/*
 * Filters a virtualizing collection by handing the filter values to its items provider, then
 * refreshing the collection so it reloads its items through that provider.
 */
using System.Collections.Generic;
using System.Linq;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using Utilities.DataVirtualization;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters
{
    /// <summary>
    /// Hands the values to the collection's provider and reloads the collection.
    /// </summary>
    public class VirtualizingCollectionFilter : IBasicCollectionFilter
    {
        private readonly IRefreshableVirtualizingCollection collection;
        private readonly IFilteredItemsProvider provider;

        public VirtualizingCollectionFilter(IRefreshableVirtualizingCollection collection, IFilteredItemsProvider provider)
        {
            this.collection = collection;
            this.provider = provider;
        }

        public void ApplyFilter(IEnumerable<BasicFilterValue> values)
        {
            // Null becomes an empty list, and the values are copied into a list before Refresh
            // reloads the items. Later changes to the caller's sequence therefore do not reach the
            // provider.
            provider.FilterData = values == null ? new List<BasicFilterValue>() : values.ToList();
            collection.Refresh();
        }
    }
}
