/*
 * Tests the two collection filters that turn a set of BasicFilterValue objects into filtering.
 * StandardCollectionFilter is checked through CollectionViewDouble, whose Filter predicate it sets
 * and clears; the test runs that predicate over the shared Things rows from FilterValueTests.
 * VirtualizingCollectionFilter is checked through two doubles. The provider records the values it
 * is handed and the collection counts its Refresh calls, so one ApplyFilter can be shown to do
 * both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.EnumFilter;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter;
using Utilities.DataVirtualization;
using Xunit;

namespace ControlLibrary.Tests
{
    public class CollectionFilterTests
    {
        [Fact]
        public void StandardCollectionFilterKeepsItemsMatchingEveryValue()
        {
            // The view wraps a new list made from Things, and the test runs the predicate itself
            // in the assertion below.
            var view = new CollectionViewDouble(FilterValueTests.Things.ToList());
            var filter = new StandardCollectionFilter(view);

            // An item passes only if it satisfies both values.
            filter.ApplyFilter(new BasicFilterValue[]
            {
                new TextFilterValue("a", TextFilterMode.StartsWith, "Name"),
                new EnumFilterValue { PropertyName = "Color", Items = new ObservableCollection<int> { (int)Color.Red } }
            });

            // Name starting with "a" (case ignored) keeps Apple (X1) and apricot (Y2), and Color
            // Red keeps X1 and Q, so only X1 passes both; Q, whose Name is null, is dropped.
            Assert.Equal(new[] { "X1" }, FilterValueTests.Things.Where(thing => view.Filter(thing)).Select(thing => thing.Code));

            filter.ApplyFilter(new BasicFilterValue[0]);

            // An empty set of values leaves the view with no predicate at all, not one that
            // accepts every item.
            Assert.Null(view.Filter);
        }

        [Fact]
        public void VirtualizingCollectionFilterHandsTheValuesToTheProviderAndRefreshes()
        {
            // The same double is the collection's ItemsProvider and is also given to the filter
            // constructor.
            var provider = new FilteredItemsProviderDouble();
            var collection = new VirtualizingCollectionDouble { ItemsProvider = provider };
            var value = new TextFilterValue("a", TextFilterMode.StartsWith, "Name");

            new VirtualizingCollectionFilter(collection, provider).ApplyFilter(new[] { value });

            // The provider receives exactly the values passed in, and the collection is refreshed
            // once for the single ApplyFilter call.
            Assert.Equal(new BasicFilterValue[] { value }, provider.FilterData);
            Assert.Equal(1, collection.Refreshes);
        }

        private class FilteredItemsProviderDouble : IFilteredItemsProvider
        {
            public event PropertyChangedEventHandler PropertyChanged = delegate { };

            public IEnumerable<BasicFilterValue> FilterData { get; set; }
        }

        /// <summary>
        /// Counts Refresh calls; PageSize is fixed at 10 and plays no part in these assertions.
        /// </summary>
        private class VirtualizingCollectionDouble : IRefreshableVirtualizingCollection
        {
            public int Refreshes;

            public int PageSize { get { return 10; } }

            public object ItemsProvider { get; set; }

            public void Refresh()
            {
                Refreshes++;
            }
        }

        /// <summary>
        /// A collection view over a list that only keeps its Filter.
        /// </summary>
        private class CollectionViewDouble : ICollectionView
        {
            private readonly IList source;

            public CollectionViewDouble(IList source)
            {
                this.source = source;
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged = delegate { };
            public event CurrentChangingEventHandler CurrentChanging = delegate { };
            public event EventHandler CurrentChanged = delegate { };

            /// <summary>
            /// Refresh below does nothing, so this property is the only place the test can see what
            /// StandardCollectionFilter did.
            /// </summary>
            public Predicate<object> Filter { get; set; }
            public IEnumerable SourceCollection { get { return source; } }
            public bool CanFilter { get { return true; } }
            public CultureInfo Culture { get; set; }
            public bool CanGroup { get { return false; } }
            public bool CanSort { get { return false; } }
            public ObservableCollection<GroupDescription> GroupDescriptions { get { return null; } }
            public ReadOnlyObservableCollection<object> Groups { get { return null; } }
            public SortDescriptionCollection SortDescriptions { get { return null; } }
            public bool IsEmpty { get { return source.Count == 0; } }
            public object CurrentItem { get { return null; } }
            public int CurrentPosition { get { return -1; } }
            public bool IsCurrentAfterLast { get { return false; } }
            public bool IsCurrentBeforeFirst { get { return true; } }

            public bool Contains(object item) { return source.Contains(item); }
            public IDisposable DeferRefresh() { return null; }
            public IEnumerator GetEnumerator() { return source.GetEnumerator(); }
            public bool MoveCurrentTo(object item) { return false; }
            public bool MoveCurrentToFirst() { return false; }
            public bool MoveCurrentToLast() { return false; }
            public bool MoveCurrentToNext() { return false; }
            public bool MoveCurrentToPosition(int position) { return false; }
            public bool MoveCurrentToPrevious() { return false; }
            public void Refresh() { }
        }
    }
}
