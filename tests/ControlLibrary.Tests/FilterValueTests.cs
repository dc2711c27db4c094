/*
 * Tests how the filter value types build LINQ expression conditions and how they compare for
 * equality. Matching is the shared path: it asks a value for an expression body over a Thing
 * parameter, compiles it to a delegate and returns the Codes of the Things rows that pass, in
 * array order. The equality tests compare values directly and build no expressions. The Things
 * rows are also used by CollectionFilterTests.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.ItemsSourceFilter;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter;
using Xunit;

namespace ControlLibrary.Tests
{
    public enum Color
    {
        Red,
        Green,
        Blue
    }

    public class Thing
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Color Color { get; set; }
        public int Size { get; set; }
    }

    public class FilterValueTests
    {
        /// <summary>
        /// Row Q has a null Name, so the text filters are also run against a missing value.
        /// </summary>
        internal static readonly Thing[] Things =
        {
            new Thing { Name = "Apple", Code = "X1", Color = Color.Red, Size = 1 },
            new Thing { Name = "apricot", Code = "Y2", Color = Color.Green, Size = 2 },
            new Thing { Name = "Banana", Code = "AZ", Color = Color.Blue, Size = 3 },
            new Thing { Name = null, Code = "Q", Color = Color.Red, Size = 4 }
        };

        private static string[] Matching(BasicFilterValue value)
        {
            ParameterExpression parameter = Expression.Parameter(typeof(Thing), "item");
            // The property name comes from the value itself. A null body would make
            // Expression.Lambda throw, so the empty-items test calls GetFilterExpressionBody
            // directly.
            Expression body = value.GetFilterExpressionBody<Thing>(value.PropertyName, parameter);
            Func<Thing, bool> test = Expression.Lambda<Func<Thing, bool>>(body, parameter).Compile();
            return Things.Where(test).Select(thing => thing.Code).ToArray();
        }

        [Fact]
        public void EnumFilterValueMatchesAnyOfItsValues()
        {
            var value = new EnumFilterValue { PropertyName = "Color", Items = new ObservableCollection<int> { (int)Color.Red, (int)Color.Blue } };

            // Red and Blue are stored as their int values 0 and 2, so X1 (Red), AZ (Blue) and Q
            // (Red) pass, and Y2 (Green) does not.
            Assert.Equal(new[] { "X1", "AZ", "Q" }, Matching(value));
        }

        [Fact]
        public void EnumFilterValueOnAnIntPropertyComparesTheNumbers()
        {
            var value = new EnumFilterValue { PropertyName = "Size", Items = new ObservableCollection<int> { 2 } };

            // The number 2 is compared with the int Size, so only the row whose Size is 2 passes.
            Assert.Equal(new[] { "Y2" }, Matching(value));
        }

        [Fact]
        public void EmptyEnumFilterValueGivesNoCondition()
        {
            var value = new EnumFilterValue { PropertyName = "Color", Items = new ObservableCollection<int>() };

            // With no items there is no condition, and the result is null rather than an
            // expression that rejects every row.
            Assert.Null(value.GetFilterExpressionBody<Thing>("Color", Expression.Parameter(typeof(Thing), "item")));
        }

        [Theory]
        [InlineData("Ap", new[] { "X1", "Y2" })]
        [InlineData("a%o", new[] { "Y2" })]
        [InlineData("%", new[] { "X1", "Y2", "AZ", "Q" })]
        [InlineData("ple", new string[0])]
        public void TextFilterValueMatchesLikeSqlLikeIgnoringCase(string text, string[] codes)
        {
            // "Ap" keeps Apple and apricot whatever their case, and "a%o" keeps apricot, with %
            // covering "pric". "%" keeps every row, even Q with its null Name. "ple" keeps none,
            // because the match is anchored at the start even though Apple contains "ple".
            Assert.Equal(codes, Matching(new TextFilterValue(text, TextFilterMode.StartsWith, "Name")));
        }

        [Fact]
        public void OrFiltersValueMatchesWhenAnyFilterMatchesOnItsOwnProperty()
        {
            var value = new OrFiltersValue
            {
                Filters = new[]
                {
                    new TextFilterValue("ban", TextFilterMode.StartsWith, "Name"),
                    new TextFilterValue("y", TextFilterMode.StartsWith, "Code")
                }
            };

            // Banana passes on Name and Y2 passes on Code. Results follow array order, so Y2 comes
            // before AZ.
            Assert.Equal(new[] { "Y2", "AZ" }, Matching(value));
        }

        [Fact]
        public void EnumFilterValuesWithTheSameItemsInAnotherOrderAreEqual()
        {
            var first = new EnumFilterValue { Items = new ObservableCollection<int> { 1, 2 } };

            // The order of Items does not matter. A value whose Items were never set is not equal
            // to one that has items.
            Assert.Equal(first, new EnumFilterValue { Items = new ObservableCollection<int> { 2, 1 } });
            Assert.NotEqual(first, new EnumFilterValue { Items = new ObservableCollection<int> { 1, 3 } });
            Assert.NotEqual(first, new EnumFilterValue());
        }

        [Fact]
        public void ItemsSourceFilterValuesEqualByNameAndItemsInAnyOrder()
        {
            var first = new ItemsSourceFilterValue { ItemsSourcePropertyName = "Tags", Items = new ObservableCollection<object> { "a", "b" } };

            Assert.Equal(first, new ItemsSourceFilterValue { ItemsSourcePropertyName = "Tags", Items = new ObservableCollection<object> { "b", "a" } });
            // The hash codes match even though the second value has no ItemsSourcePropertyName,
            // while the next assertion shows that the name still decides equality.
            Assert.Equal(first.GetHashCode(), new ItemsSourceFilterValue { Items = new ObservableCollection<object> { "b", "a" } }.GetHashCode());
            Assert.NotEqual(first, new ItemsSourceFilterValue { ItemsSourcePropertyName = "Other", Items = new ObservableCollection<object> { "a", "b" } });
        }
    }
}
