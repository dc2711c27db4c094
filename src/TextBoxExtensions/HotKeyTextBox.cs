/*
 * Captures a keyboard shortcut in a text box: each key press other than the editing or ignored
 * keys becomes a HotKey made of that key and the current modifiers. The property-change callback
 * keeps the box's text showing that HotKey's readable form. HotKey renders itself as text like
 * "Control + Shift + A" and converts to and from a one-element XML string, and an extension method
 * offers the XML conversion as an instance call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ControlLibrary.TextBoxExtensions
{
    public class HotKeyTextBox : System.Windows.Controls.TextBox
    {
        #region Public props

        public HotKey HotKey
        {
            get { return (HotKey)GetValue(HotKeyProperty);}
            set { SetValue(HotKeyProperty, value); }
        }

        #endregion

        #region Public static fields

        public static readonly DependencyProperty HotKeyProperty =
            DependencyProperty.Register("HotKey", typeof(HotKey), typeof(HotKeyTextBox), new PropertyMetadata(null, HotKeyChangedCallback));
        
        #endregion

        #region Private fields

        /// <summary>
        /// Keys passed through untouched so they keep their normal role, such as Tab moving focus;
        /// callers can change the list through IgnoredKeys.
        /// </summary>
        private readonly List<Key> ignoredKeys = new List<Key> { Key.Escape, Key.Tab, Key.Return };

        #endregion

        #region Private static methods

        /// <summary>
        /// Keeps Text in step with HotKey; a null HotKey shows an empty box.
        /// </summary>
        private static void HotKeyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HotKeyTextBox hotKeyTB = (HotKeyTextBox)d;
            HotKey hotKey = (HotKey)e.NewValue;
            hotKeyTB.HotKey = hotKey;
            hotKeyTB.Text = (e.NewValue != null) ? hotKey.ToString() : string.Empty;
        }
        #endregion

        #region Public properties

        public List<Key> IgnoredKeys
        {
            get { return ignoredKeys; }
        }

        #endregion
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Alt without Control exits before anything is recorded or handled, so those
            // combinations reach the text box unchanged; Control+Alt carries on.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                if (!((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    return;
            }
            // Backspace and Delete clear the shortcut, which empties the box through the change
            // callback; Handled stays false.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                HotKey = null;
            }
            else
            {
                if (IgnoredKeys.Contains(e.Key))
                    return;
                // Handled is set so the key press records the shortcut without typing a character
                // into the box.
                HotKey = new HotKey { Key = e.Key, Modifiers = Keyboard.Modifiers };
                e.Handled = true;
            }
        }
    }

    #region Classes

    public class HotKey
    {
        #region Public props

        public ModifierKeys Modifiers { get; set; }

        public Key Key { get; set; }
        #endregion

        #region Public methods
        #endregion

        #region Object overrides

        /// <summary>
        /// Builds "Modifier + ... + Key" and drops the separator where the key itself is a
        /// modifier, so no trailing " + " is left. Control|Shift with A gives "Control + Shift +
        /// A", Control with LeftCtrl gives "Control", and Alt|Shift with LeftShift gives "Alt +
        /// Shift".
        /// </summary>
        public override string ToString()
        {
            string result = "";

            if ((Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                result += ModifierKeys.Control;
                if (!((Key == Key.LeftCtrl || Key == Key.RightCtrl) && Modifiers == ModifierKeys.Control))
                {
                    result += " + ";
                }
            }

            if ((Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                result += ModifierKeys.Alt;
                if (!((Key == Key.LeftAlt || Key == Key.RightAlt || Key == Key.LeftCtrl || Key == Key.RightCtrl) &&
                      (Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift))
                {
                    result += " + ";
                }
            }

            if ((Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                result += ModifierKeys.Shift;
                if (
                    !((Key == Key.LeftShift || Key == Key.RightShift ||
                       Key == Key.LeftAlt || Key == Key.RightAlt ||
                       Key == Key.LeftCtrl || Key == Key.RightCtrl)))
                {
                    result += " + ";
                }
            }

            // A modifier key pressed on its own shows only through its modifier name, not as a key
            // name.
            if (!((Key == Key.LeftCtrl || Key == Key.RightCtrl || Key == Key.LeftAlt || Key == Key.RightAlt ||
                   Key == Key.LeftShift || Key == Key.RightShift)))
                result += Key;

            return result;
        }

        #endregion
        #region Public static expansion

        /// <summary>
        /// Writes the key and modifiers by enum name, e.g. &lt;HotKey Key="A" Modifiers="Control,
        /// Shift" /&gt;; a null HotKey gives null.
        /// </summary>
        public static string ToXmlString(HotKey hotKey)
        {
            if (hotKey == null)
            {
                return null;
            }
            var xml = new System.Xml.Linq.XDocument(
                new System.Xml.Linq.XElement("HotKey",
                                             new System.Xml.Linq.XAttribute("Key", hotKey.Key),
                                             new System.Xml.Linq.XAttribute("Modifiers", hotKey.Modifiers)));
            return xml.ToString();
        }

        /// <summary>
        /// Null, empty, rootless or attribute-less input gives null, while malformed XML or unknown
        /// enum names make Parse throw. Enum.Parse accepts the comma-separated flag list that
        /// ToXmlString writes, so the two methods round-trip.
        /// </summary>
        public static HotKey FromXmlString(string hotKey)
        {
            if (string.IsNullOrEmpty(hotKey))
            {
                return null;
            }
            System.Xml.Linq.XDocument xml = System.Xml.Linq.XDocument.Parse(hotKey);
            if (xml.Root == null)
                return null;
            System.Xml.Linq.XAttribute keyAtr = xml.Root.Attribute("Key");
            System.Xml.Linq.XAttribute modifiersAtr = xml.Root.Attribute("Modifiers");
            if (keyAtr == null || modifiersAtr == null || string.IsNullOrEmpty(keyAtr.Value) ||
                string.IsNullOrEmpty(modifiersAtr.Value))
                return null;
            HotKey result = new HotKey()
                                  {
                                      Key = (Key)Enum.Parse(typeof(Key), keyAtr.Value),
                                      Modifiers =
                                          (ModifierKeys)Enum.Parse(typeof(ModifierKeys), modifiersAtr.Value)
                                  };
            return result;
        }
        #endregion
    }
    #endregion
    public static class Helpers
    {
        /// <summary>
        /// As an extension method it can be called on a null reference, and it then returns null.
        /// </summary>
        public static string ToXmlString(this HotKey hotKey)
        {
            return HotKey.ToXmlString(hotKey);
        }
    }
}
