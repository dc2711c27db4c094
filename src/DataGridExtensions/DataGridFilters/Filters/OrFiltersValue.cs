using System.Collections.Generic;
using System.Linq.Expressions;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters
{
    /// <summary>
    /// Matches when any of its Filters matches, each on its own PropertyName.
    /// </summary>
    public class OrFiltersValue : BasicFilterValue
    {
        public IEnumerable<BasicFilterValue> Filters { get; set; }

        public override Expression GetFilterExpressionBody<TEntityDB>(string fieldName, ParameterExpression parameter)
        {
            Expression body = null;
            foreach (BasicFilterValue filter in Filters)
            {
                Expression condition = filter.GetFilterExpressionBody<TEntityDB>(filter.PropertyName, parameter);
                // A filter without a condition matches every item, and so does the whole value.
                if (condition == null)
                    return null;
                body = body == null ? condition : Expression.OrElse(body, condition);
            }
            return body;
        }
    }
}
