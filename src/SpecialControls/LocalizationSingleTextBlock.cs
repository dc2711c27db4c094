/*
 * Binds a TextBlock's Text to one of two language variants of a DataContext property:
 * LocalizePropertyPath plus the suffix 1 or 2, chosen by LocalizationControls.MainLanguage.
 * updateBindings runs when the path changes, and also when the shared language changes while the
 * block is loaded. Each run replaces the previous Text binding with a new one, so only the current
 * language's variant is ever bound.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using CommonLib;

namespace ControlLibrary.SpecialControls
{
    public class LocalizationSingleTextBlock : TextBlock
    {
        public LocalizationSingleTextBlock()
            : base()
        {
            // Both constructors must subscribe so the block follows language changes either way.
            LocalizationControls.FollowMainLanguage(this, LocalizationSingleTextBlock_MainLanguageChanged);
        }

        public LocalizationSingleTextBlock(Inline inline)
            : base(inline)
        {
            LocalizationControls.FollowMainLanguage(this, LocalizationSingleTextBlock_MainLanguageChanged);
        }

        #region LocalizePropertyPath Dependency Property

        public static readonly DependencyProperty LocalizePropertyPathProperty = DependencyProperty.Register("LocalizePropertyPath",
            typeof(string), typeof(LocalizationSingleTextBlock), new PropertyMetadata(null, OnLocalizePropertyPathChanged));

        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }

        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationSingleTextBlock)d).OnLocalizePropertyPathChanged(e);
        }

        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            updateBindings();
        }
        #endregion

        #region LocalizationControlClient Implementation

        private void LocalizationSingleTextBlock_MainLanguageChanged(object sender, EventArgs e)
        {
            updateBindings();
        }

        /// <summary>
        /// SetBinding replaces whatever binding Text held, so switching languages swaps "Label1"
        /// for "Label2" without stacking bindings. The Binding has no Source, so it resolves
        /// against the block's DataContext.
        /// </summary>
        private void updateBindings()
        {
            if (string.IsNullOrEmpty(LocalizePropertyPath))
            {
                // With no path there is nothing to bind, so the shown text is set to null.
                Text = null;
            }
            else
            {
                if (LocalizationControls.MainLanguage == E_VisibleLanguage.First)
                    this.SetBinding(TextBlock.TextProperty, new Binding(string.Format("{0}1", LocalizePropertyPath)));
                else
                    this.SetBinding(TextBlock.TextProperty, new Binding(string.Format("{0}2", LocalizePropertyPath)));
            }
        }
        #endregion        
    }
}
