using System.Linq.Expressions;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters
{
    /// <summary>
    /// A value entered in a filter, for the property PropertyName of the grid's items.
    /// </summary>
    public abstract class BasicFilterValue
    {
        public string PropertyName { get; set; }

        /// <summary>
        /// The condition on fieldName of parameter, a TEntityDB, that an item must meet; null
        /// means no condition.
        /// </summary>
        public virtual Expression GetFilterExpressionBody<TEntityDB>(string fieldName, ParameterExpression parameter)
        {
            return null;
        }
    }
}
