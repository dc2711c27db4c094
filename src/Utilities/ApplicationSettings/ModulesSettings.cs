using System.Collections.Generic;

namespace Utilities.ApplicationSettings
{
    /// <summary>
    /// Settings objects kept by name.
    /// </summary>
    public class ModulesSettings
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        /// <summary>
        /// The settings kept under name; on first use a new T is made and kept under it.
        /// </summary>
        public T Get<T>(string name) where T : new()
        {
            object value;
            if (!settings.TryGetValue(name, out value))
            {
                value = new T();
                settings.Add(name, value);
            }
            return (T)value;
        }
    }
}
