namespace ControlLibrary.SelectionControls
{
    /// <summary>
    /// Marks a view that selects several items from a list.
    /// </summary>
    public interface IMultiSelectionView
    {
    }
}
