namespace Utilities.DataVirtualization
{
    /// <summary>
    /// A virtualizing collection whose pages come from ItemsProvider and are loaded anew by
    /// Refresh, after the provider's sort or filter has changed.
    /// </summary>
    public interface IRefreshableVirtualizingCollection : IBasicVirtualizingCollection
    {
        object ItemsProvider { get; }

        void Refresh();
    }
}
