namespace Utilities.DataVirtualization
{
    /// <summary>
    /// An item of an async virtualizing collection: its data, which is still loading while
    /// IsLoading is true.
    /// </summary>
    public interface IDataWrapper
    {
        object UnifiedData { get; set; }

        bool IsLoading { get; }
    }
}
