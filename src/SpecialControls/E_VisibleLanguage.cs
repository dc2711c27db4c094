namespace ControlLibrary.SpecialControls
{
    /// <summary>
    /// Which of an item's two languages is shown first.
    /// </summary>
    public enum E_VisibleLanguage
    {
        First,
        Second
    }
}
