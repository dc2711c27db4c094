/*
 * Saves and restores, under a settings name, the state and content-row height of each named
 * HideableGridSplitter in a container's grid. Initialize applies the stored PartSettings to the
 * live splitters and hooks the container's Unloaded event. Stop, which runs on unload, rebuilds
 * the stored list from the splitters, saves the application's module settings and detaches from
 * the container.
 */
using System.Windows;
using Utilities;
using Utilities.ApplicationSettings;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace ControlLibrary.GridControls
{
    #region вспомогательные классы
    /// <summary>
    /// One saved splitter, matched back to its live splitter by PartName.
    /// </summary>
    public class PartSettings
    {
        public string PartName { get; set; }
        public HideState State { get; set; }
        public int RowIndx { get; set; }
        public GridLength Height { get; set; }
    }
    #endregion вспомогательные классы

    public class WindowsGridSettings
    {
        IWindowsStyleGridContainer container;
        readonly List<HideableGridSplitter> parts;

        #region настройки
        public List<PartSettings> gridPartsState { get; set; }
        #endregion настройки

        /// <summary>
        /// The application object must implement IModulesSettings, otherwise the cast throws.
        /// </summary>
        public static WindowsGridSettings GetSettings(string name)
        {
            return ((IModulesSettings) Application.Current).ModulesSettings.Get<WindowsGridSettings>(name);
        }

        public WindowsGridSettings()
        {
            gridPartsState = new List<PartSettings>();
            parts = new List<HideableGridSplitter>();
        }

        public void Initialize(IWindowsStyleGridContainer listCtrl)
        {
            container = listCtrl;

            // список важен, в том числе, что он в правильном порядке
            foreach (var o in container.TheGrid.Children)
            {
                // Only named splitters are tracked, kept in grid child order, because unnamed ones
                // can't be matched to saved entries.
                var part = o as HideableGridSplitter;
                if (part != null && !string.IsNullOrEmpty(part.Name))
                    parts.Add(part);
            }


            foreach (var part in parts)
            {
                // SingleOrDefault throws if the saved list holds two entries with the same name.
                // Splitters that have no saved entry keep their current state.
                var controlSettings = gridPartsState.SingleOrDefault(o => o.PartName == part.Name);
                if (controlSettings != null)
                {
                    container.SetState(part, controlSettings.State);
                    if (part.State == HideState.Normal)
                    {                    
                        // Each content row sits directly below its splitter, so the saved height
                        // goes to the next row. A removed or extended part keeps its row height as
                        // it is.
                        var contentRow = ((int) part.GetValue(Grid.RowProperty)) + 1;
                        container.TheGrid.RowDefinitions[contentRow].Height = controlSettings.Height;
                    }                     
                }
            }

            container.Unloaded += Stop;
        }

        private void Stop(object sender, RoutedEventArgs e)
        {           
            gridPartsState.Clear();

            foreach (var part in parts)
            {
                if (part != null && !string.IsNullOrEmpty(part.Name))
                {
                    var contentRow = ((int)part.GetValue(Grid.RowProperty))+1;
                    // A removed part's rows are no longer in the grid, so its height is read from
                    // the Removed record that DoRemove left on the label stored in the splitter's
                    // Tag.
                    var itemSettings = new PartSettings { PartName = part.Name, RowIndx = part.RowIndx, State = part.State, 
                        Height = part.State == HideState.Removed ? ((Removed)((FrameworkElement)part.Tag).Tag).ContentRow.Height : container.TheGrid.RowDefinitions[contentRow].Height };
                    gridPartsState.Add(itemSettings);
                }
            }

            parts.Clear();
            ((IModulesSettings)Application.Current).Save();
            // Because the handler is unhooked and the container dropped, any later use needs a
            // fresh Initialize call.
            container.Unloaded -= Stop;
            container = null;
        }



    }
}
