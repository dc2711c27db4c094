/*
 * Gives derived text boxes an error popup that shows a warning icon and the InputErrorMessage text
 * below the box, plus helpers that predict the text an input would produce. The constructor builds
 * the popup once from ErrorPopupStyle, later style changes are copied onto it, and Show/Hide
 * toggle it. The two MergeWithInput overloads compute the would-be text from Text, the caret and
 * the selection without changing anything, so a subclass can validate input before the control
 * applies it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using Utilities.Utils;

namespace ControlLibrary.TextBoxExtensions
{
    public class TextBoxWithPopupsBase : TextBox
    {
        #region Public props

        public string InputErrorMessage
        {
            get { return (string)GetValue(InputErrorMessageProperty); }
            set { SetValue(InputErrorMessageProperty, value); }
        }

        public Style ErrorPopupStyle
        {
            get { return (Style)GetValue(ErrorPopupStyleProperty); }
            set { SetValue(ErrorPopupStyleProperty, value); }
        }

        #endregion

        #region Public static fields

        public static readonly DependencyProperty InputErrorMessageProperty =
            DependencyProperty.Register("InputErrorMessage", typeof(string), typeof(TextBoxWithPopupsBase), new PropertyMetadata(null));

        /// <summary>
        /// The default Style is built once, when this field is initialised, and is shared by every
        /// instance that does not set its own.
        /// </summary>
        public static readonly DependencyProperty ErrorPopupStyleProperty =
            DependencyProperty.Register("ErrorPopupStyle", typeof(Style), typeof(TextBoxWithPopupsBase),
                                        new PropertyMetadata(DefaultPopupStyle, OnErrorPopupStyleChanged));
        #endregion

        #region Private fields
        #endregion

        #region Private static fields

        protected static void OnErrorPopupStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextBoxWithPopupsBase)d).OnErrorPopupStyleChanged(e);
        }

        #endregion

        #region Constructors

        public TextBoxWithPopupsBase()
        {
            errorPopup = this.CreatePopup(Brushes.Red, System.Drawing.SystemIcons.Warning, "InputErrorMessage", ErrorPopupStyle, false);
        }

        #endregion

        protected Popup errorPopup;

        #region Protected methods

        /// <summary>
        /// errorPopup stays null until the constructor's CreatePopup call returns, so changes
        /// arriving before then are skipped; the constructor passes the current style itself.
        /// </summary>
        protected void OnErrorPopupStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            if (errorPopup!=null)
            {
                errorPopup.Style = e.NewValue as Style;
            }
        }

        /// <summary>
        /// With no message set, the popup stays closed even when input is rejected.
        /// </summary>
        protected void ShowInputErrorMessage()
        {
            if (!string.IsNullOrEmpty(InputErrorMessage))
                errorPopup.IsOpen = true;
        }

        protected void HideInputErrorMessage()
        {
            if (errorPopup.IsOpen)
                errorPopup.IsOpen = false;
        }

        /// <summary>
        /// Returns the text after Space, Backspace or Delete, or null when the key changes nothing
        /// or is some other key. Backspace in "abc" with the caret at 2 gives "ac". Backspace at
        /// caret 0, or Delete at the end with no selection, gives null.
        /// </summary>
        protected string MergeWithInput(Key key)
        {
            if (key == Key.Space)
            {
                // Space goes in at the caret or over the selection, like any typed text.
                return MergeWithInput(" ");
            }
            if (key == Key.Back)
            {
                if (SelectionLength > 0)
                {
                    return Text.Remove(SelectionStart, SelectionLength);
                }
                if (CaretIndex > 0)
                    return Text.Remove(CaretIndex - 1, 1);
            }
            if (key == Key.Delete)
            {
                if (SelectionLength > 0)
                {
                    return Text.Remove(SelectionStart, SelectionLength);
                }
                if (CaretIndex < Text.Length)
                    return Text.Remove(CaretIndex, 1);
            }
            return null;
        }

        /// <summary>
        /// Inserts inputStr at the caret or in place of the selection. With Text "abcd", selection
        /// start 1 and length 2, "X" gives "aXd". With no selection and the caret at 1 in "abc",
        /// "Z" gives "aZbc". An empty box returns inputStr as is.
        /// </summary>
        protected string MergeWithInput(string inputStr)
        {
            if (String.IsNullOrEmpty(Text))
                return inputStr;
            if (SelectionLength > 0)
            {
                // A selection reaching the end keeps only the prefix before it.
                if (SelectionStart + SelectionLength == Text.Length)
                {
                    return String.Format("{0}{1}", Text.Substring(0, SelectionStart), inputStr);
                }
                if (SelectionStart == 0)
                {
                    return String.Format("{0}{1}", inputStr, Text.Substring(SelectionLength));
                }
                return String.Format("{0}{1}{2}", Text.Substring(0, SelectionStart), inputStr,
                                     Text.Substring(SelectionStart + SelectionLength));
            }
            if (CaretIndex == 0)
            {
                return String.Format("{0}{1}", inputStr, Text);
            }
            if (CaretIndex == Text.Length)
            {
                return String.Format("{0}{1}", Text, inputStr);
            }
            return string.Format("{0}{1}{2}", Text.Substring(0, CaretIndex), inputStr,
                                 Text.Substring(CaretIndex));
        }

        #endregion

        #region Private static properties

        /// <summary>
        /// Each read builds a new Style that places the popup below its target and fades it in.
        /// </summary>
        protected static Style DefaultPopupStyle
        {
            get
            {
                Style style = new Style(typeof(Popup));
                Setter setter = new Setter();
                setter.Property = Popup.PlacementProperty;
                setter.Value = PlacementMode.Bottom;
                style.Setters.Add(setter);
                setter = new Setter();
                setter.Property = Popup.PopupAnimationProperty;
                setter.Value = PopupAnimation.Fade;
                style.Setters.Add(setter);
                setter = new Setter();
                setter.Property = Popup.PlacementProperty;
                setter.Value = PlacementMode.Bottom;
                style.Setters.Add(setter);
                return style;
            }
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Lays out the icon and the message in two auto-sized grid columns inside a bordered,
        /// light yellow box, with the message wrapped at 400 units wide.
        /// </summary>
        protected Popup CreatePopup(Brush borderBrush, System.Drawing.Icon icon, string messagePath, Style style, bool staysOpen)
        {
            Popup popup = new Popup();
            popup.Style = style;
            popup.PlacementTarget = this;
            // With staysOpen false, as the constructor passes, the popup closes when the mouse is
            // clicked outside it.
            popup.StaysOpen = staysOpen;
            popup.AllowsTransparency = true;
            Grid gridContent = new Grid();
            
            var col = new ColumnDefinition();
            col.Width = new GridLength(0, GridUnitType.Auto);
            gridContent.ColumnDefinitions.Add(col);

            

            col = new ColumnDefinition();
            col.Width = new GridLength(0, GridUnitType.Auto);
            gridContent.ColumnDefinitions.Add(col);

            Image image = new Image();
            image.Source = ModuleUtilites.ConvertToBitmapImage(icon);
            image.SetValue(DockPanel.DockProperty, Dock.Left);
            image.Margin = new Thickness(5);
            image.SetValue(Grid.ColumnProperty, 0);
            image.VerticalAlignment = VerticalAlignment.Top;
            image.HorizontalAlignment = HorizontalAlignment.Left;
            gridContent.Children.Add(image);


            TextBlock textBlock = new TextBlock();
            // Binds to this control by property name, so the message follows later changes to that
            // property without rebuilding the popup.
            var bind = new Binding()
            {
                Path = new PropertyPath(messagePath),
                Source = this,
            };
            textBlock.SetBinding(TextBlock.TextProperty, bind);
            textBlock.Foreground = Brushes.Black;
            textBlock.Background = Brushes.Transparent;
            textBlock.FontSize = 14;
            textBlock.Margin = new Thickness(5);
            textBlock.TextAlignment = TextAlignment.Left;
            textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
            textBlock.VerticalAlignment = VerticalAlignment.Stretch;
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.SetValue(Grid.ColumnProperty, 1);
            textBlock.MaxWidth = 400;
            gridContent.Children.Add(textBlock);


            Border border = new Border();
            border.Child = gridContent;
            border.BorderBrush = borderBrush;
            border.BorderThickness = new Thickness(2);
            border.Background = Brushes.LightYellow;
            popup.Child = border;
            return popup;
        }

        #endregion
    }
}
