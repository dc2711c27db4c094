/*
 * Lists the filter profiles for a grid and records the one the user picks. SelectCommand stores
 * the chosen profile in SelectedProfile and then executes CloseCommand. Whoever handles the close
 * can therefore read the choice from SelectedProfile.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Utilities.MVVM;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Profile
{
    /// <summary>
    /// The profile list a FilteredDataGrid shows above itself: choosing a profile makes it the
    /// SelectedProfile and asks to close, and the grid applies it.
    /// </summary>
    public class ProfileViewModel : MultiViewWorkspace<ProfileView>, INotifyPropertyChanged
    {
        private ObservableCollection<FilterProfile> availableProfiles;
        private ObjectRelayCommand selectCommand;

        public ProfileViewModel(FilteredDataGrid grid)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<FilterProfile> AvailableProfiles
        {
            get { return availableProfiles; }
            set
            {
                availableProfiles = value;
                // Raising the change lets a bound view pick up a replaced list; changes inside the
                // list are reported by the ObservableCollection itself.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("AvailableProfiles"));
            }
        }

        public FilterProfile SelectedProfile { get; set; }

        public ObjectRelayCommand SelectCommand
        {
            get
            {
                if (selectCommand == null)
                {
                    selectCommand = new ObjectRelayCommand(profile =>
                    {
                        // The command parameter must be a FilterProfile. SelectedProfile is set
                        // before closing so the choice is ready when the close is handled.
                        SelectedProfile = (FilterProfile)profile;
                        CloseCommand.Execute(null);
                    });
                }
                return selectCommand;
            }
        }
    }
}
