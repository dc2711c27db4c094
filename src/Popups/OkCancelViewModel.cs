/*
 * Builds a reusable Ok/Cancel button row and the view-model base it binds to. OkCancelView lays
 * out two buttons whose commands bind by name to ApplyCommand and CloseCommand on the inherited
 * DataContext. OkCancelViewModel<T> supplies ApplyCommand, which is gated by CanApply and, when
 * run, sets IsApply and then executes CloseCommand. The button captions come from static styles
 * built once in the static constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Utilities.MVVM;

namespace ControlLibrary.Popups
{
    public class OkCancelView : UserControl
    {
        #region OkButtonStyle
        /// <summary>
        /// The style is static, so assigning it changes the Ok button in every instance created
        /// afterwards.
        /// </summary>
        private static Style okButtonStyle;

        /// <summary>
        /// Style for Ok Button
        /// </summary>
        public static Style OkButtonStyle
        {
            get => okButtonStyle;
            set => okButtonStyle = value;
        }
        #endregion OkButtonStyle

        #region CancelButtonStyle
        private static Style cancelButtonStyle;

        /// <summary>
        /// Style for Cancel Button Style
        /// </summary>
        public static Style CancelButtonStyle
        {
            get => cancelButtonStyle;
            set => cancelButtonStyle = value;
        }
        #endregion CancelButtonStyle

        /// <summary>
        /// The runtime runs this before any static member is touched, so a caller's assignment to
        /// OkButtonStyle or CancelButtonStyle always lands after these defaults and is never
        /// overwritten by them.
        /// </summary>
        static OkCancelView()
        {
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // The caption comes from a ContentTemplate holding a fixed TextBlock, so anything
            // placed in the button's Content is not displayed.
            textBlockFactory.SetValue(TextBlock.TextProperty, "Ok");

            DataTemplate template = new DataTemplate {VisualTree = textBlockFactory};

            Style style = new Style(typeof(Button));
            style.Setters.Add(new Setter(ContentTemplateProperty, template));

            OkButtonStyle = style;

            // A new factory is created because the Ok template still references the first one, and
            // changing that one would alter the Ok caption.
            textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(TextBlock.TextProperty, "Cancel");


            template = new DataTemplate { VisualTree = textBlockFactory };

            style = new Style(typeof(Button));
            style.Setters.Add(new Setter(ContentTemplateProperty, template));

            CancelButtonStyle = style;

        }

        /// <summary>
        /// IsDefault makes pressing Enter invoke the Ok button's command.
        /// </summary>
        private Button okButton = new Button {Margin = new Thickness(2), IsDefault = true};

        private Button cancelButton = new Button {Margin = new Thickness(2)};

        public OkCancelView()
        {
            StackPanel panel = new StackPanel
                               {
                                   Margin = new Thickness(0, 3, 0, 0), 
                                   Orientation = Orientation.Horizontal,
                                   HorizontalAlignment = HorizontalAlignment.Right
                               };

            // A binding path cannot reach a static property through an instance source, so the
            // styles are read once here.
            okButton.Style = OkButtonStyle;
            // The path resolves against the DataContext; if it has no ApplyCommand, the binding
            // leaves Command unset and the button does nothing.
            okButton.SetBinding(Button.CommandProperty, new Binding("ApplyCommand"));

            cancelButton.Style = CancelButtonStyle;
            cancelButton.SetBinding(Button.CommandProperty, new Binding("CloseCommand"));
            
            panel.Children.Add(okButton);
            panel.Children.Add(cancelButton);
            Content = panel;
        }
    }

    public abstract class OkCancelViewModel<T> : MultiViewWorkspace<T> where T : FrameworkElement, new()
    {
        private ObjectRelayCommand applyCommand;
        public ObjectRelayCommand ApplyCommand
        {
            get
            {
                // The command is created on first read and then reused, so the bound button keeps
                // a single command instance.
                if (applyCommand == null)
                {
                    applyCommand = new ObjectRelayCommand(o => Apply(),
                                                          o => CanApply());
                }
                return applyCommand;
            }
        }

        /// <summary>
        /// This is the command's can-execute predicate; an override returning false makes
        /// ApplyCommand report that it cannot run.
        /// </summary>
        protected virtual bool CanApply() => true;

        private bool isApply;

        /// <summary>
        /// This stays false when the dialog is closed through Cancel's CloseCommand, which is how
        /// Ok is told apart from Cancel.
        /// </summary>
        public bool IsApply
        {
            get => isApply;
            private set => isApply = value;
        }

        /// <summary>
        /// The setter of IsApply is private, so an override that skips base.Apply() neither marks
        /// the result as applied nor closes the view.
        /// </summary>
        protected virtual void Apply()
        {
            IsApply = true;
            CloseCommand.Execute(null);
        }
    }
}
