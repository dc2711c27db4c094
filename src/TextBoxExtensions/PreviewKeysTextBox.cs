/*
 * Routes each preview key-down to PrePreviewKeyDown subscribers with the original arguments, in
 * place of the text box's own preview handling.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlLibrary.TextBoxExtensions
{
    public class PreviewKeysTextBox : TextBox
    {
        public event KeyEventHandler PrePreviewKeyDown;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (PrePreviewKeyDown!=null)
            {
                PrePreviewKeyDown(this, e);
            }
        }
    }
}
