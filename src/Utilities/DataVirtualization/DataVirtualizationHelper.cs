using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities.DataVirtualization
{
    public static class DataVirtualizationHelper
    {
        /// <summary>
        /// A source that sorts, filters and reloads through its items provider.
        /// </summary>
        public static bool IsVirtualizedCollection(IEnumerable source)
        {
            return source is IRefreshableVirtualizingCollection;
        }

        /// <summary>
        /// A virtualized source whose items are IDataWrapper, loaded in the background.
        /// </summary>
        public static bool IsAsyncVirtualizedCollection(IEnumerable source)
        {
            return IsVirtualizedCollection(source) && source.GetType().GetInterfaces().Any(
                type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) &&
                        typeof(IDataWrapper).IsAssignableFrom(type.GetGenericArguments()[0]));
        }
    }
}
