/*
 * Converts a bound value to E_VisibleLanguage and back to int by plain casts, with no range check,
 * so a value of the wrong boxed type throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ControlLibrary.SpecialControls
{
    public class IntToVisibleLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (E_VisibleLanguage)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value;
        }
    }
}
