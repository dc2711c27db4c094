namespace ControlLibrary.SelectionControls
{
    /// <summary>
    /// What Enter does in a SingleSelectionControl when the typed text finds nothing.
    /// </summary>
    public enum SearchMode
    {
        /// <summary>Only searches.</summary>
        Search,
        /// <summary>Enter creates a new item from the text.</summary>
        SearchOrCreate,
        /// <summary>Enter creates a new item, or edits the selected one.</summary>
        SearchOrCreateOrModify,
        /// <summary>Enter creates a new item; Ctrl+Enter edits the selected one.</summary>
        SearchOrCreateSlashModify
    }
}
