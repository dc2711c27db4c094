using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.GridControls
{
    /// <summary>
    /// A caller's control whose TheGrid holds the panes, each a HideableGridSplitter in row i and
    /// its content in row i+1; removed panes wait as labels in RestorationPanel.
    /// </summary>
    public interface IWindowsStyleGridContainer
    {
        Grid TheGrid { get; }

        Panel RestorationPanel { get; }

        event RoutedEventHandler Unloaded;
    }
}
