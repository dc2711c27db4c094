namespace ControlLibrary.SelectionControls
{
    /// <summary>
    /// What a SingleSelectionControl does with the text selection after it filters or selects.
    /// </summary>
    public enum ItemSelectionBehavior
    {
        /// <summary>Keeps the user's caret and selection.</summary>
        KeepUserSelection,
        /// <summary>Selects the whole text.</summary>
        SelectTextAfter
    }
}
