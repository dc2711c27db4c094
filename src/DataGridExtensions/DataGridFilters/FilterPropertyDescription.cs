namespace ControlLibrary.DataGridExtensions.DataGridFilters
{
    /// <summary>
    /// The property of the grid's items that a column sorts and filters by.
    /// </summary>
    public class FilterPropertyDescription
    {
        public string PropertyName { get; set; }
    }
}
