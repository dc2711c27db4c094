namespace Utilities.Helpers
{
    /// <summary>
    /// A cell editor that wants the Enter key for itself while IsNeedEnterKey is true, so the grid
    /// does not move to the next cell.
    /// </summary>
    public interface IEnterKeySpecialBehavior
    {
        bool IsNeedEnterKey { get; }
    }
}
