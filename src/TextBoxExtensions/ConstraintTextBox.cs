/*
 * Restricts the text box to text that matches a regular expression. Before a typed character,
 * Space, Backspace, Delete or a paste is applied, it predicts the resulting text with the base
 * class's MergeWithInput and cancels the input when that text fails the pattern. CheckText also
 * opens or closes the base class's error popup, so every check updates the popup. Changing
 * RegularExpMask rebuilds the cached Regex and rechecks the current text.
 */
using System;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace ControlLibrary.TextBoxExtensions
{
    public class ConstraintTextBox : TextBoxWithPopupsBase, IDisposable
    {
        #region Public props

        public string RegularExpMask
        {
            get { return (string)GetValue(RegularExpMaskProperty); }
            set { SetValue(RegularExpMaskProperty, value); }
        }

        #endregion

        #region Public static fields

        public static readonly DependencyProperty RegularExpMaskProperty =
            DependencyProperty.Register("RegularExpMask", typeof(string), typeof(ConstraintTextBox), new PropertyMetadata(null, OnRegularExpMaskChanged));

        #endregion

        #region Private fields

        /// <summary>
        /// Compiled form of RegularExpMask; null means no constraint, so CheckText accepts
        /// anything.
        /// </summary>
        protected Regex maskRegex = null;

        #endregion

        #region Private static methods

        protected static void OnRegularExpMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ConstraintTextBox)d).OnRegularExpMaskChanged(e);
        }

        #endregion

        #region Constructors

        public ConstraintTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasteData);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// An invalid pattern is swallowed and leaves the box unconstrained. After the swap the
        /// current text is rechecked and cleared if it no longer fits, e.g. mask ^\d*$ applied to
        /// "ab" empties the box.
        /// </summary>
        protected void OnRegularExpMaskChanged(DependencyPropertyChangedEventArgs e)
        {
            string mask = e.NewValue as string;
            if (string.IsNullOrEmpty(mask))
                maskRegex = null;
            else
            {
                try
                {
                    maskRegex = new Regex(mask);
                }
                catch (Exception)
                {
                    maskRegex = null;
                }
            }
            if (!CheckText(Text))
                Text = "";
        }
        #endregion

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!e.Handled)
            {
                // Only Space, Backspace and Delete give a predicted text; other keys give null and
                // go on to the base handler unchecked.
                string input = MergeWithInput(e.Key);
                if (input != null && !CheckText(input))
                {
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewKeyDown(e);
                }
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (CheckText(MergeWithInput(e.Text)))
            {
                base.OnPreviewTextInput(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// IsMatch is unanchored, so a pattern without ^ and $ accepts text containing a match
        /// anywhere: \d passes "a1b".
        /// </summary>
        protected bool CheckText(string text)
        {
            if (maskRegex != null)
            {
                bool isOk = maskRegex.IsMatch(text);
                if (isOk)
                    HideInputErrorMessage();
                else
                    ShowInputErrorMessage();
                return isOk;
            }
            return true;
        }

        protected void OnPasteData(object sender, DataObjectPastingEventArgs e)
        {
            string input = e.DataObject.GetData(typeof(string)) as string;
            // Line breaks become spaces, so "a\r\nb" is checked and pasted as "a b".
            input = input.Replace("\r\n", " ");
            string outputValue = MergeWithInput(input);
            if (outputValue != null && !CheckText(outputValue))
            {
                e.CancelCommand();
                e.Handled = true;
            }
            // The replaced text is put back as the paste data, so the inserted text is the same
            // string that was checked.
            DataObject transformedData = new DataObject();
            transformedData.SetData(DataFormats.Text, input);
            e.DataObject = transformedData;
        }

        /// <summary>
        /// Detaches the paste handler registered in the constructor.
        /// </summary>
        public void Dispose()
        {
            DataObject.RemovePastingHandler(this, OnPasteData);
        }
    }
}
