namespace ControlLibrary.Popups.MessageBox
{
    /// <summary>
    /// The button that closed a MessageDialog; None when it was closed otherwise.
    /// </summary>
    public enum MessageDialogResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        YesToAll,
        NoToAll
    }
}
