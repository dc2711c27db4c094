using System.ComponentModel;

namespace Utilities.DataVirtualization
{
    /// <summary>
    /// An items provider that sorts by the field named UntypedSortField; no direction, no sort.
    /// </summary>
    public interface IBasicSortableItemsProvider
    {
        ListSortDirection? SortDirection { get; set; }

        string UntypedSortField { get; set; }
    }
}
