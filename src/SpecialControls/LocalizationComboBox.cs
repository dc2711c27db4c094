/*
 * Makes a ComboBox show one of two language variants of its items. The path in
 * LocalizePropertyPath gets the suffix 1 or 2, chosen by LocalizationControls.MainLanguage, and
 * the result becomes DisplayMemberPath. updateBindings rebuilds it when the path property changes,
 * and also when the shared language changes while the box is loaded, through the handler the
 * constructor passes to FollowMainLanguage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.SpecialControls
{
    public class LocalizationComboBox : ComboBox
    {
        public LocalizationComboBox()
            : base()
        {
            // The handler is attached only while the box is loaded, and a language change made
            // while it was unloaded is applied on the next Loaded.
            LocalizationControls.FollowMainLanguage(this, LocalizationComboBox_MainLanguageChanged);
        }


        #region LocalizePropertyPath Dependency Property

        public static readonly DependencyProperty LocalizePropertyPathProperty = DependencyProperty.Register("LocalizePropertyPath",
            typeof(string), typeof(LocalizationComboBox), new PropertyMetadata(null, OnLocalizePropertyPathChanged));

        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }

        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationComboBox)d).OnLocalizePropertyPathChanged(e);
        }

        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            updateBindings();
        }
        #endregion

        #region LocalizationControlClient Implementation

        private void LocalizationComboBox_MainLanguageChanged(object sender, EventArgs e)
        {
            updateBindings();
        }

        /// <summary>
        /// Example: path "Name" gives "Name1" under E_VisibleLanguage.First and "Name2" under any
        /// other language. A null or empty path sets DisplayMemberPath to null, so items fall back
        /// to their default display.
        /// </summary>
        private void updateBindings()
        {
            if (string.IsNullOrEmpty(LocalizePropertyPath))
            {
                DisplayMemberPath = null;
            }
            else
            {
                if (LocalizationControls.MainLanguage == E_VisibleLanguage.First)
                    DisplayMemberPath = string.Format("{0}1", LocalizePropertyPath);
                else
                    DisplayMemberPath = string.Format("{0}2", LocalizePropertyPath);
            }
        }
        #endregion
    }
}
