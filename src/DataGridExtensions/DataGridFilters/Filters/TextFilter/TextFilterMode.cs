namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter
{
    public enum TextFilterMode
    {
        /// <summary>
        /// The value starts with the text.
        /// </summary>
        StartsWith
    }
}
