/*
 * Groups two grid rows, a splitter and a content element with a name and an index, all as
 * unvalidated settable properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.GridControls
{
    public class Removed
    {
        public RowDefinition SplitterRow { get; set; }
        public RowDefinition ContentRow { get; set; }
        public int SplitterIndx { get; set; }
        public string Name { get; set; }
        public HideableGridSplitter Splitter { get; set; }
        public UIElement Content { get; set; }
    }
}
