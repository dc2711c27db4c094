using System;
using System.Windows;

namespace ControlLibrary.SpecialControls
{
    /// <summary>
    /// Shared switch for which language comes first; every localization control follows this one
    /// static value.
    /// </summary>
    public static class LocalizationControls
    {
        #region Public Member/Event
        public static E_VisibleLanguage MainLanguage
        {
            get { return mainLanguage; }

            set
            {
                // Raises the event only on a real change, so setting the same value again does not
                // make every control rebind.
                if (mainLanguage != value)
                {
                    mainLanguage = value;

                    if (MainLanguageChanged != null)
                        MainLanguageChanged(null, EventArgs.Empty);
                }
            }
        }

        public static event EventHandler MainLanguageChanged;

        /// <summary>
        /// Hands handler to MainLanguageChanged only while element is loaded, so the static event
        /// keeps no discarded control alive; a change made while it was not loaded reaches it when
        /// it loads.
        /// </summary>
        internal static void FollowMainLanguage(FrameworkElement element, EventHandler handler)
        {
            E_VisibleLanguage seenLanguage = mainLanguage;
            element.Loaded += (sender, e) =>
            {
                MainLanguageChanged -= handler;
                MainLanguageChanged += handler;
                if (seenLanguage != mainLanguage)
                    handler(element, EventArgs.Empty);
            };
            element.Unloaded += (sender, e) =>
            {
                MainLanguageChanged -= handler;
                seenLanguage = mainLanguage;
            };
        }
        #endregion

        #region Private Member
        private static E_VisibleLanguage mainLanguage = E_VisibleLanguage.First;
        #endregion
    }
}
