namespace ControlLibrary.DataGridExtensions.DataGridFilters.Profile
{
    /// <summary>
    /// The view of a ProfileViewModel: a button for each profile.
    /// </summary>
    public partial class ProfileView
    {
        public ProfileView()
        {
            InitializeComponent();
        }
    }
}
