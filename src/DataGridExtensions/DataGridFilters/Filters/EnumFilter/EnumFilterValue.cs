/*
 * Holds a set of integer codes for an enum-valued column and turns them into a LINQ expression
 * that matches when the named property equals any code. Equality treats the codes as a multiset,
 * ignoring their order.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter
{
    public class EnumFilterValue : BasicFilterValue
    {
        private ObservableCollection<int> items;
        public ObservableCollection<int> Items
        {
            get { return items; }
            set { items = value; }
        }



        /// <summary>
        /// Order-insensitive comparison: same count and every item as often in the other list.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as EnumFilterValue;
            if (other == null)
                return false;

            if (this.Items == null && other.Items == null)
                return true;

            if (this.Items == null && other.Items != null)
                return false;

            if (this.Items != null && other.Items == null)
                return false;

            // The equal-count check lets the loop test multiplicities from this list only, because
            // equal sizes with matching counts per item mean the same multiset; for example,
            // [1,1,2] against [1,2,2] fails on item 1 (2 versus 1).
            if (this.Items.Count != other.Items.Count)
                return false;

            foreach (var item in this.Items)
            {
                if (this.Items.Count(o => o == item) != other.Items.Count(o => o == item))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Only the item count feeds the hash, so it ignores order as Equals does.
            return (Items == null) ? 0 : Items.Count;
        }

        public override Expression GetFilterExpressionBody<TEntityDB>(string fieldName, ParameterExpression parameter)
        {
            // An empty set yields null rather than an expression body.
            if (Items.Count == 0)
                return null;

            Type fieldType = typeof(TEntityDB).GetProperty(fieldName).PropertyType;
            Expression body = null;
            
            MemberExpression exp = Expression.Property(parameter, fieldName);
            foreach (var item in Items)
            {
                // Each int is turned back into the property's type, with Enum.ToObject for enum
                // properties and Convert.ChangeType otherwise, so the constant's type matches the
                // member's type.
                Expression currExp = Expression.Equal(exp, Expression.Constant(fieldType.IsEnum ? Enum.ToObject(fieldType, item) : Convert.ChangeType(item, fieldType)));
                // The comparisons are chained left to right with OrElse, so items [2,5] give Field
                // == 2 || Field == 5.
                if (body == null)
                    body = currExp;
                else
                    body = Expression.OrElse(body, currExp);
            }

            return body;
        }
    }


}
