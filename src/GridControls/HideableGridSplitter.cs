using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Utilities.Helpers;

namespace ControlLibrary.GridControls
{
    /// <summary>
    /// The splitter above a pane of a WindowsStyleGrid: it resizes the rows as a GridSplitter and
    /// shows the pane's caption with the buttons HorizontalMoveDownButton (remove the pane) and
    /// HorizontalMoveUpButton (extend it), which go to the container among its visual parents.
    /// </summary>
    public class HideableGridSplitter : GridSplitter
    {
        public static readonly DependencyProperty SplitterCaptionStringProperty =
            DependencyProperty.Register("SplitterCaptionString", typeof(string), typeof(HideableGridSplitter), new PropertyMetadata(null));

        static HideableGridSplitter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HideableGridSplitter), new FrameworkPropertyMetadata(typeof(HideableGridSplitter)));
        }

        public string SplitterCaptionString
        {
            get { return (string)GetValue(SplitterCaptionStringProperty); }
            set { SetValue(SplitterCaptionStringProperty, value); }
        }

        public HideState State { get; set; }

        /// <summary>
        /// The pane's place among the panes, which a restored pane goes back to.
        /// </summary>
        public int RowIndx { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (string name in new[] { "HorizontalMoveDownButton", "HorizontalMoveUpButton" })
            {
                var button = GetTemplateChild(name) as ButtonBase;
                if (button != null)
                    button.Click += OnMoveButtonClick;
            }
        }

        private void OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            var container = this.GetVisualParent<IWindowsStyleGridContainer>();
            if (container != null)
                container.OnCollapseButtonClick(sender, this);
        }
    }
}
