using System;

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
        #endregion

        #region Private Member
        private static E_VisibleLanguage mainLanguage = E_VisibleLanguage.First;
        #endregion
    }
}
