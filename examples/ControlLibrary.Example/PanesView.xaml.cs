using System.Windows.Controls;
using ControlLibrary.GridControls;

namespace ControlLibrary.Example
{
    /// <summary>
    /// Two collapsible panes whose states the application keeps under "ExamplePanes".
    /// </summary>
    public partial class PanesView : IWindowsStyleGridContainer
    {
        public PanesView()
        {
            InitializeComponent();
            WindowsGridSettings.GetSettings("ExamplePanes").Initialize(this);
        }

        public Grid TheGrid
        {
            get { return theGrid; }
        }

        public Panel RestorationPanel
        {
            get { return restorationPanel; }
        }
    }
}
