using System.Collections.Generic;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Profile
{
    /// <summary>
    /// A named set of filter values; applying it gives each column filter the value whose
    /// PropertyName is the filter's FilterId.
    /// </summary>
    public class FilterProfile
    {
        public string Name { get; set; }

        public List<BasicFilterValue> Values { get; set; }
    }
}
