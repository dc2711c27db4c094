namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter
{
    /// <summary>
    /// The view of a TextFilterViewModel.
    /// </summary>
    public partial class TextFilterView
    {
        public TextFilterView()
        {
            InitializeComponent();
        }
    }
}
