/*
 * Turns filter values into a single compiled predicate for an ICollectionView. ApplyFilter finds
 * the item type, invokes CreatePredicate for that type through reflection, and sets the result as
 * the view's Filter. Column filters also call GetItemType to find property types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters
{
    /// <summary>
    /// Filters an in-memory collection view: its Filter keeps the items that meet every value,
    /// each value's expression compiled for the item type. No values clear the Filter.
    /// </summary>
    public class StandardCollectionFilter : IBasicCollectionFilter
    {
        private readonly ICollectionView view;

        public StandardCollectionFilter(ICollectionView view)
        {
            this.view = view;
        }

        public void ApplyFilter(IEnumerable<BasicFilterValue> values)
        {
            List<BasicFilterValue> list = values == null ? new List<BasicFilterValue>() : values.ToList();
            // With no values the type is not looked up, and the Filter below becomes null, which
            // shows every item.
            Type itemType = list.Count == 0 ? null : GetItemType(view.SourceCollection);
            // CreatePredicate is found by its name, so renaming it breaks this call; a null from
            // it also clears the Filter.
            view.Filter = itemType == null
                ? null
                : (Predicate<object>)typeof(StandardCollectionFilter)
                      .GetMethod("CreatePredicate", BindingFlags.NonPublic | BindingFlags.Static)
                      .MakeGenericMethod(itemType)
                      .Invoke(null, new object[] { list });
        }

        /// <summary>
        /// The T of the items' IEnumerable&lt;T&gt;, else the type of their first item; null for no
        /// items.
        /// </summary>
        internal static Type GetItemType(IEnumerable items)
        {
            if (items == null)
                return null;
            Type enumerable = items.GetType().GetInterfaces().FirstOrDefault(
                type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            // For an ObservableCollection<Person> this gives Person; a plain IEnumerable or an
            // IEnumerable<object> falls through to the first non-null item.
            if (enumerable != null && enumerable.GetGenericArguments()[0] != typeof(object))
                return enumerable.GetGenericArguments()[0];
            object first = items.Cast<object>().FirstOrDefault(item => item != null);
            return first == null ? null : first.GetType();
        }

        private static Predicate<object> CreatePredicate<T>(List<BasicFilterValue> values)
        {
            ParameterExpression parameter = Expression.Parameter(typeof(T), "item");
            Expression body = null;
            foreach (BasicFilterValue value in values)
            {
                Expression condition = value.GetFilterExpressionBody<T>(value.PropertyName, parameter);
                // Values that give no condition are skipped, and the rest are joined with AndAlso,
                // so an item must meet each of them.
                if (condition != null)
                    body = body == null ? condition : Expression.AndAlso(body, condition);
            }
            if (body == null)
                return null;
            Func<T, bool> test = Expression.Lambda<Func<T, bool>>(body, parameter).Compile();
            // Items not of type T, possible when T came from the first item, are filtered out
            // rather than cast.
            return item => item is T && test((T)item);
        }
    }
}
