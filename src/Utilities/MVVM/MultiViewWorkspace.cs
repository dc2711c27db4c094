using System;
using System.Windows;

namespace Utilities.MVVM
{
    /// <summary>
    /// View model that makes its own view: Content is a TView whose DataContext is this workspace.
    /// A host shows Content under DisplayName and closes it on RequestClose.
    /// </summary>
    public abstract class MultiViewWorkspace<TView> where TView : FrameworkElement, new()
    {
        private TView content;
        private ObjectRelayCommand closeCommand;

        public string DisplayName { get; set; }

        /// <summary>
        /// Made once, on first read.
        /// </summary>
        public TView Content
        {
            get
            {
                if (content == null)
                    content = new TView { DataContext = this };
                return content;
            }
        }

        public ObjectRelayCommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                    closeCommand = new ObjectRelayCommand(o => OnRequestClose());
                return closeCommand;
            }
        }

        public event EventHandler RequestClose;

        protected virtual void OnRequestClose()
        {
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }
    }
}
