using System;
using System.Windows;

namespace Utilities.Xaml
{
    public static class XamlUtilites
    {
        /// <summary>
        /// Loads the resource dictionary at a component path such as
        /// "ControlLibrary;component\\Popups/Styles.xaml" and returns its resource under key. The
        /// dictionary is loaded on every call, so the resource belongs to the calling thread.
        /// </summary>
        public static T GetResource<T>(string path, string key)
        {
            var dictionary = new ResourceDictionary { Source = new Uri("/" + path.Replace('\\', '/'), UriKind.Relative) };
            return (T)dictionary[key];
        }
    }
}
