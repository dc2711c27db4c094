namespace Utilities
{
    /// <summary>
    /// An item the user has created but not yet saved; removing it asks ConfirmRemoveQuestion first.
    /// </summary>
    public interface INewItem
    {
        bool IsNew { get; }

        string ConfirmRemoveQuestion { get; }
    }
}
