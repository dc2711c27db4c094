namespace ControlLibrary.GridControls
{
    /// <summary>
    /// The state of a pane of a WindowsStyleGrid.
    /// </summary>
    public enum HideState
    {
        Normal,
        Extended,
        Removed
    }
}
