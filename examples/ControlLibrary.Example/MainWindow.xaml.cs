/*
 * Fills the example window's controls from one in-memory list of four people. The filtered grid
 * shows them and offers one filter profile, and two selectors show them too. A button asks a
 * question and writes the answer. The grid and the two-column selector share the same
 * ObservableCollection, while personSelector gets its own copy of the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter;
using ControlLibrary.DataGridExtensions.DataGridFilters.Profile;
using ControlLibrary.Popups.MessageBox;

namespace ControlLibrary.Example
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();

            var people = new ObservableCollection<Person>
            {
                new Person { Id = 1, Name = "Anna", Role = Role.Developer },
                new Person { Id = 2, Name = "Boris", Role = Role.Tester },
                new Person { Id = 3, Name = "Clara", Role = Role.Manager },
                new Person { Id = 4, Name = "Dmitri", Role = Role.Developer }
            };

            peopleGrid.ItemsSource = people;
            // The profile's enum value holds the Role as an int, Manager being 2 by its place in
            // the enum. Applying the profile selects Manager in the column filter whose FilterId
            // is Role.
            peopleGrid.AvailableProfiles = new ObservableCollection<FilterProfile>
            {
                new FilterProfile
                {
                    Name = "Managers",
                    Values = new List<BasicFilterValue>
                    {
                        new EnumFilterValue { PropertyName = "Role", Items = new ObservableCollection<int> { (int)Role.Manager } }
                    }
                }
            };

            personSelector.ItemsSource = new List<Person>(people);

            peopleSelector.LeftColumns.Add(new DataGridTextColumn { Header = "Name", Binding = new Binding("Name") });
            peopleSelector.RightColumns.Add(new DataGridTextColumn { Header = "Name", Binding = new Binding("Name") });
            peopleSelector.ItemsSource = people;
        }

        private void AskQuestion_Click(object sender, RoutedEventArgs e)
        {
            // True from the dialog shows Yes, false shows No.
            answer.Text = MessageDialog.AskQuestion("Do you like these controls?") ? "Yes" : "No";
        }
    }
}
