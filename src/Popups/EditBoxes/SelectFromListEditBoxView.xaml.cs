/*
 * Passes each key press the view receives to a command bound from the DataContext's
 * KeyDownCommand, after the base handling has run; the command gets the KeyEventArgs as its
 * parameter and can decline it through CanExecute.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ControlLibrary.Popups.EditBoxes
{
    /// <summary>
    /// The view of a SelectFromListEditBox: keys pressed in it go to KeyDownCommand.
    /// </summary>
    public partial class SelectFromListEditBoxView
    {
        public static readonly DependencyProperty KeyDownCommandProperty =
            DependencyProperty.Register("KeyDownCommand", typeof(ICommand), typeof(SelectFromListEditBoxView));

        public ICommand KeyDownCommand
        {
            get { return (ICommand)GetValue(KeyDownCommandProperty); }
            set { SetValue(KeyDownCommandProperty, value); }
        }

        public SelectFromListEditBoxView()
        {
            InitializeComponent();
            // Binds to the DataContext's KeyDownCommand; while none is found the property stays
            // null and key presses reach no command.
            SetBinding(KeyDownCommandProperty, new Binding("KeyDownCommand"));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (KeyDownCommand != null && KeyDownCommand.CanExecute(e))
                KeyDownCommand.Execute(e);
        }
    }
}
