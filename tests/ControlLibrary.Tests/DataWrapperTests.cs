/*
 * Checks DataWrapper equality as List.IndexOf uses it. A wrapper equals another that holds equal
 * Data, while a wrapper without Data equals only itself. So IndexOf returns 2, not 1, for
 * items[2], and -1 for a fresh empty wrapper.
 */
using System.Collections.Generic;
using Utilities.DataVirtualization;
using Xunit;

namespace ControlLibrary.Tests
{
    public class DataWrapperTests
    {
        [Fact]
        public void LookupFindsTheWrapperOfEqualDataAndEachLoadingWrapperOnlyAsItself()
        {
            var items = new List<DataWrapper<string>> { new DataWrapper<string> { Data = "a" }, new DataWrapper<string>(), new DataWrapper<string>() };

            Assert.Equal(0, items.IndexOf(new DataWrapper<string> { Data = "a" }));
            Assert.Equal(2, items.IndexOf(items[2]));
            Assert.Equal(-1, items.IndexOf(new DataWrapper<string>()));
        }
    }
}
