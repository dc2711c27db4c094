namespace ControlLibrary.Popups.MessageBox
{
    /// <summary>
    /// The view of a MessageDialogViewModel.
    /// </summary>
    public partial class MessageDialogView
    {
        public MessageDialogView()
        {
            InitializeComponent();
        }
    }
}
