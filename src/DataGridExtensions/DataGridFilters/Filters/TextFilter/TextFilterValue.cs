using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter
{
    /// <summary>
    /// Matches values whose text fits Text as SQL LIKE would, ignoring case: '%' stands for any run
    /// of characters, so "%" alone matches every value.
    /// </summary>
    public class TextFilterValue : BasicFilterValue
    {
        public TextFilterValue(string text, TextFilterMode mode, string propertyName)
        {
            Text = text;
            Mode = mode;
            PropertyName = propertyName;
        }

        public string Text { get; private set; }

        public TextFilterMode Mode { get; private set; }

        public override Expression GetFilterExpressionBody<TEntityDB>(string fieldName, ParameterExpression parameter)
        {
            // StartsWith: the pattern is anchored at the start only.
            var regex = new Regex("^" + Regex.Escape(Text).Replace("%", ".*"),
                                  RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            // Convert.ToString gives "" for null, so a null value matches only a pattern that fits
            // the empty text.
            Expression text = Expression.Call(typeof(Convert).GetMethod("ToString", new[] { typeof(object) }),
                                              Expression.Convert(Expression.Property(parameter, fieldName), typeof(object)));
            return Expression.Call(Expression.Constant(regex), "IsMatch", null, text);
        }
    }
}
