using System.Collections.Generic;

namespace Utilities.DataVirtualization
{
    /// <summary>
    /// A caller's items provider that leaves out the items whose ids are in MinusItems.
    /// </summary>
    public interface IMinusItemsProvider
    {
        IList<long> MinusItems { get; }
    }
}
