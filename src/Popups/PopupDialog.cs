using System;
using System.Windows;
using Utilities.MVVM;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// Makes the window that shows a workspace: its Content, titled with its DisplayName, closed
    /// when the workspace asks. A window closed by the user runs the workspace's CloseCommand, so
    /// the workspace learns of it either way.
    /// </summary>
    public static class PopupDialog
    {
        public static Window Create<TView>(MultiViewWorkspace<TView> workspace) where TView : FrameworkElement, new()
        {
            var window = new Window
            {
                Title = workspace.DisplayName ?? string.Empty,
                Content = workspace.Content,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
            bool isClosed = false;
            EventHandler requestClose = (sender, e) =>
            {
                if (!isClosed)
                {
                    isClosed = true;
                    window.Close();
                }
            };
            workspace.RequestClose += requestClose;
            window.Closed += (sender, e) =>
            {
                workspace.RequestClose -= requestClose;
                if (!isClosed)
                {
                    isClosed = true;
                    workspace.CloseCommand.Execute(null);
                }
            };
            return window;
        }

        /// <summary>
        /// A window sized to its content that the user can't resize.
        /// </summary>
        public static Window CreateMinimized<TView>(MultiViewWorkspace<TView> workspace) where TView : FrameworkElement, new()
        {
            Window window = Create(workspace);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            return window;
        }
    }
}
