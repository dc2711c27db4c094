/*
 * Applies the same language switch to a SingleSelectionControl, where the displayed member and the
 * searched member must both follow the language. updateBindings derives both paths from
 * LocalizePropertyPath with the suffix 1 or 2. It runs when the path changes, and also on
 * LocalizationControls.MainLanguageChanged while the control is loaded. After setting non-empty
 * paths it calls OnDropDownClosed.
 */
using System;
using System.Linq;
using System.Windows;
using ControlLibrary.SelectionControls;

namespace ControlLibrary.SpecialControls
{
    public class LocalizationSingleSelectionControl : SingleSelectionControl
    {
        public LocalizationSingleSelectionControl()
            : base()
        {
            LocalizationControls.FollowMainLanguage(this, LocalizationSingleSelectionControl_MainLanguageChanged);
        }

        #region LocalizePropertyPath Dependency Property

        public static readonly DependencyProperty LocalizePropertyPathProperty = DependencyProperty.Register("LocalizePropertyPath",
            typeof(string), typeof(LocalizationSingleSelectionControl), new PropertyMetadata(null, OnLocalizePropertyPathChanged));

        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }

        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationSingleSelectionControl)d).OnLocalizePropertyPathChanged(e);
        }

        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            updateBindings();
        }
        #endregion

        #region LocalizationControlClient Implementation

        private void LocalizationSingleSelectionControl_MainLanguageChanged(object sender, EventArgs e)
        {
            updateBindings();
        }

        /// <summary>
        /// Display and search always get the same suffix, so typed search text matches what is
        /// shown in the chosen language. For path "Title" in the first language, both become
        /// "Title1"; in any other language, both become "Title2".
        /// </summary>
        private void updateBindings()
        {
            if (string.IsNullOrEmpty(LocalizePropertyPath))
            {
                // An empty path clears both paths.
                DisplayMemberPath = string.Empty;
                SearchMemberPath = string.Empty;
            }
            else
            {
                if (LocalizationControls.MainLanguage == E_VisibleLanguage.First)
                {
                    DisplayMemberPath = string.Format("{0}1", LocalizePropertyPath);
                    SearchMemberPath = string.Format("{0}1", LocalizePropertyPath);
                }
                else
                {
                    DisplayMemberPath = string.Format("{0}2", LocalizePropertyPath);
                    SearchMemberPath = string.Format("{0}2", LocalizePropertyPath);
                }

                // This is reached only after new non-empty paths are set, so the base class's
                // drop-down-closed handling runs against the switched paths. The empty-path branch
                // skips it.
                OnDropDownClosed(EventArgs.Empty);
            }
        }
        #endregion        
    }
}
