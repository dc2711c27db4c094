namespace Utilities.DataVirtualization
{
    /// <summary>
    /// A caller's collection that loads its items a page at a time.
    /// </summary>
    public interface IBasicVirtualizingCollection
    {
        int PageSize { get; }
    }
}
