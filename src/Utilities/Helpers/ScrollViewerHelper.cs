using System.Windows.Controls;
using System.Windows.Input;

namespace Utilities.Helpers
{
    public static class ScrollViewerHelper
    {
        /// <summary>
        /// Scrolls the viewer one line per wheel step and marks the event handled, so a virtualized
        /// list loads only the rows that come into view.
        /// </summary>
        public static void OnScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null || e.Handled)
                return;
            if (e.Delta > 0)
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();
            e.Handled = true;
        }
    }
}
