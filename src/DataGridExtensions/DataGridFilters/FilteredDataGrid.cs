/*
 * A WPF DataGrid that filters its rows by the values entered in per-column filter controls, and
 * that saves and restores sets of those values as profiles. Each column filter registers itself,
 * and a change to its Value is stored in FiltersValues and restarts a timer. When the timer fires,
 * the work moves to the UI thread and the non-null values go to a collection filter chosen by the
 * kind of ItemsSource: a virtualizing collection or the default collection view. When they are
 * watched, source collection changes and item property changes reapply the filter at once. The
 * isFilterAppling flag stops these paths from re-entering while a pass runs. A popup placed above
 * the grid, built on first load, lets the user pick a profile, whose values are then pushed into
 * the registered filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Profile;
using Utilities.DataVirtualization;
using Utilities.Helpers;
using Utilities.Xaml;
using DataGridColumnHeadersPresenter = System.Windows.Controls.Primitives.DataGridColumnHeadersPresenter;

namespace ControlLibrary.DataGridExtensions.DataGridFilters
{
    public class FilteredDataGrid : SortableDataGrid
    {
        /// <summary>
        /// Delay in milliseconds (the unit of the timer's Interval) between the last filter value
        /// change and the filtering pass, 500 by default; the callback copies each new value into
        /// the timer.
        /// </summary>
        public static readonly DependencyProperty UpdateDelayProperty =
            DependencyProperty.Register(
                "UpdateDelay",
                typeof(double),
                typeof(FilteredDataGrid),
                new PropertyMetadata(500d, UpdateDelayChangedCallback));

        /// <summary>
        /// The registered name is CanUserDragNDropRows while the CLR wrapper is DragNDrop, so XAML
        /// bindings must use the registered name.
        /// </summary>
        public static readonly DependencyProperty CanUserDragNDropRowsProperty =
            DependencyProperty.Register(
                "CanUserDragNDropRows",
                typeof(bool),
                typeof(FilteredDataGrid),
                new PropertyMetadata(false, DragNDropChangedCallback));

        /// <summary>
        /// When true (the default), a source implementing INotifyCollectionChanged is subscribed,
        /// so rows added, removed or replaced trigger an immediate filtering pass.
        /// </summary>
        public static readonly DependencyProperty WatchForCollectionChangingProperty =
            DependencyProperty.Register(
                "WatchForCollectionChanging",
                typeof(bool),
                typeof(FilteredDataGrid),
                new PropertyMetadata(true, WatchForCollectionChangingChangedCallback));

        /// <summary>
        /// When true, each item of a non-virtualized source whose single generic item type
        /// implements INotifyPropertyChanged is subscribed, so any property change on any item
        /// reruns the filter.
        /// </summary>
        public static readonly DependencyProperty WatchForItemsPropertyChangingProperty =
            DependencyProperty.Register(
                "WatchForItemsPropertyChanging",
                typeof(bool),
                typeof(FilteredDataGrid),
                new PropertyMetadata(false, WatchForItemsPropertyChangingChangedCallback));

        /// <summary>
        /// Setting this hands the list to the popup's view model, then either reapplies the
        /// selected profile or clears the filters, depending on whether the selection is still in
        /// the list.
        /// </summary>
        public static readonly DependencyProperty AvailableProfilesProperty = DependencyProperty.Register(
            "AvailableProfiles",
            typeof(ObservableCollection<FilterProfile>),
            typeof(FilteredDataGrid),
            new PropertyMetadata(null, AvailableProfilesChangedCallback));

        /// <summary>
        /// Its callback applies the profile's values to the filters. ApplyProfile sets this
        /// property again, but WPF raises no second callback when the value is unchanged, so the
        /// two calls do not loop.
        /// </summary>
        public static readonly DependencyProperty SelectedProfileProperty =
            DependencyProperty.Register(
                "SelectedProfile",
                typeof(FilterProfile),
                typeof(FilteredDataGrid),
                new PropertyMetadata(null, SelectedProfileChangedCallback));

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so TimerElapsed hands the
        /// work to the Dispatcher before touching the grid. Because it is restarted on every value
        /// change, only the last change within UpdateDelay leads to a pass.
        /// </summary>
        private readonly Timer timer = new Timer();

        private Popup profilePopup;

        /// <summary>
        /// Created in the constructor and set as the popup's DataContext, it holds the profile list
        /// and selection shown there and raises RequestClose when a profile is chosen.
        /// </summary>
        private readonly ProfileViewModel profileViewModel;

        private DataGridColumnHeadersPresenter headersPresenter;

        /// <summary>
        /// Set once the header presenter is found and the popup is built; until then ApplyProfile
        /// only records the selection and leaves the filters alone.
        /// </summary>
        private bool isCreated;
        /// <summary>
        /// Set when the user closes the popup by choosing a profile, so HeaderMouseEnter does not
        /// reopen it until the pointer has left both the header and the popup.
        /// </summary>
        private bool wasSelectedProfile;
        /// <summary>
        /// True while ApplyFilter runs, so collection, item and provider events raised by the
        /// filtering itself return early instead of starting another pass.
        /// </summary>
        private bool isFilterAppling;

        public FilteredDataGrid()
        {
            // The header style is assigned in the constructor, so a ColumnHeaderStyle set later in
            // XAML or code replaces it.
            ColumnHeaderStyle = XamlUtilites.GetResource<Style>("ControlLibrary;component\\DataGridExtensions/DataGridFilters/Styles.xaml", "ColumnHeaderStyle");

            // Keyed by filter control; each value is that filter's current Value, or null when
            // nothing is entered.
            FiltersValues = new Dictionary<DataGridColumnFilter, BasicFilterValue>();

            // The timer takes the starting UpdateDelay here, because the property callback runs
            // only on later changes.
            timer.Interval = UpdateDelay;
            timer.Elapsed += TimerElapsed;
            profileViewModel = new ProfileViewModel(this);

            // The popup needs the header presenter from the applied template, which exists only
            // once the grid is loaded.
            Loaded += OnLoaded;
        }

        public double UpdateDelay
        {
            get { return (double)GetValue(UpdateDelayProperty); }
            set { SetValue(UpdateDelayProperty, value); }
        }

        private static void UpdateDelayChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as FilteredDataGrid;
            if (grid != null && grid.timer != null)
            {
                grid.timer.Interval = (double)e.NewValue;
            }
        }

        public bool DragNDrop
        {
            get { return (bool)GetValue(CanUserDragNDropRowsProperty); }
            set { SetValue(CanUserDragNDropRowsProperty, value); }
        }

        private static void DragNDropChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool WatchForCollectionChanging
        {
            get { return (bool)GetValue(WatchForCollectionChangingProperty); }
            set { SetValue(WatchForCollectionChangingProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the flag actually changes, so the current source is never
        /// subscribed twice through this path; OnItemsSourceChanged reads the flag again whenever
        /// the source is replaced.
        /// </summary>
        private static void WatchForCollectionChangingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (FilteredDataGrid)d;
            var newValue = (bool)e.NewValue;

            if (!newValue && grid.ItemsSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)grid.ItemsSource).CollectionChanged -= grid.SourceCollectionChanged;
            }
            else if (newValue && grid.ItemsSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)grid.ItemsSource).CollectionChanged += grid.SourceCollectionChanged;
            }
        }

        public bool WatchForItemsPropertyChanging
        {
            get { return (bool)GetValue(WatchForItemsPropertyChangingProperty); }
            set { SetValue(WatchForItemsPropertyChangingProperty, value); }
        }

        /// <summary>
        /// Items are hooked or unhooked only for a source whose item type implements
        /// INotifyPropertyChanged, the same check as when the source is set.
        /// </summary>
        private static void WatchForItemsPropertyChangingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (FilteredDataGrid)d;
            var newValue = (bool)e.NewValue;

            // The same test as in OnItemsSourceChanged. IsVirtualizedCollection throws
            // NotSupportedException for a virtualizing collection whose provider is not an
            // IFilteredItemsProvider.
            if (grid.ItemsSource != null && !newValue && !IsVirtualizedCollection(grid.ItemsSource) && IsNotifyPropertyChanged(grid.ItemsSource))
            {
                foreach (var item in grid.ItemsSource)
                {
                    var eachItem = (INotifyPropertyChanged)item;
                    eachItem.PropertyChanged -= grid.OnItemPropertyChanged;
                }
            }
            else if (grid.ItemsSource != null && newValue && !IsVirtualizedCollection(grid.ItemsSource) && IsNotifyPropertyChanged(grid.ItemsSource))
            {
                foreach (var item in grid.ItemsSource)
                {
                    var eachItem = (INotifyPropertyChanged)item;
                    eachItem.PropertyChanged += grid.OnItemPropertyChanged;
                }
            }
        }

        public ObservableCollection<FilterProfile> AvailableProfiles
        {
            get { return (ObservableCollection<FilterProfile>)GetValue(AvailableProfilesProperty); }
            set { SetValue(AvailableProfilesProperty, value); }
        }

        private static void AvailableProfilesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (FilteredDataGrid)d;
            // A null list is passed on as well, and then clears every filter.
            grid.AttachAvailableProfiles((ObservableCollection<FilterProfile>)e.NewValue);
        }

        public FilterProfile SelectedProfile
        {
            get { return (FilterProfile)GetValue(SelectedProfileProperty); }
            set { SetValue(SelectedProfileProperty, value); }
        }

        private static void SelectedProfileChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (FilteredDataGrid)d;
            // This runs both for outside bindings and for ApplyProfile's own assignment when the
            // value differs.
            dataGrid.ApplyProfile((FilterProfile)e.NewValue);
        }

        private IBasicCollectionFilter CollectionFilter { get; set; }

        /// <summary>
        /// The setter is private, but the dictionary itself can be changed by callers;
        /// RegisterFilter and UnRegisterFilter add and remove entries, and FilterValueChanged
        /// updates them.
        /// </summary>
        public Dictionary<DataGridColumnFilter, BasicFilterValue> FiltersValues { get; private set; }

        public IEnumerable<DataGridColumnFilter> Filters
        {
            get
            {
                return FiltersValues.Keys;
            }
        }

        public IEnumerable<BasicFilterValue> EnteredValues
        {
            // A deferred query that is evaluated again on each enumeration, so its contents follow
            // the dictionary's state at the moment it is enumerated.
            get { return FiltersValues.Values.Where(o => o != null); }
        }

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check.
        /// </summary>
        public event Action<DataGridColumnFilter> FilterRegistered = filter => { };

        public event Action<FilteredDataGrid, IEnumerable<BasicFilterValue>> FilterApplied = (grid, values) => { };

        public event MouseEventHandler MouseEnterFilterButton = (sender, e) => { };

        public event MouseEventHandler MouseLeaveFilterButton = (sender, e) => { };

        public event EventHandler FilterOpened = (sender, e) => { };

        public event EventHandler FilterClosed = (sender, e) => { };

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the grid returns to the visual tree. The flag stops the
            // popup from being built twice, and a failed attempt is retried on the next Loaded.
            if (!isCreated)
            {
                if (CreateProfilingUI())
                {
                    isCreated = true;
                }
            }
        }

        private bool CreateProfilingUI()
        {
            headersPresenter = VisualHelper.GetVisualChild<DataGridColumnHeadersPresenter>(this);
            // Without the presenter there is nothing to hover over, so the method returns false
            // and OnLoaded tries again on a later load.
            if (headersPresenter == null)
                return false;

            headersPresenter.MouseEnter += HeaderMouseEnter;
            headersPresenter.MouseLeave += HeaderMouseLeave;

            // StaysOpen keeps the popup open on clicks outside it; it is closed only by
            // HeaderMouseLeave or by RequestClose.
            profilePopup = new Popup
            {
                StaysOpen = true,
                Placement = PlacementMode.Top,
                PlacementTarget = this,
                VerticalOffset = 2.0d,
                PopupAnimation = PopupAnimation.Slide,
                AllowsTransparency = true
            };

            // Width follows the grid's ActualWidth, so the popup spans the grid as it resizes.
            profilePopup.SetBinding(
                WidthProperty, new Binding("ActualWidth")
                {
                    Source = this
                });

            // The popup's child comes from the Content property of its DataContext, which is the
            // profile view model set next.
            profilePopup.SetBinding(
                Popup.ChildProperty, new Binding("Content"));

            profilePopup.DataContext = profileViewModel;

            // Leaving the popup runs the same check as leaving the header, so moving between the
            // two keeps the popup open and leaving both closes it.
            profilePopup.MouseLeave += HeaderMouseLeave;

            // A newly chosen profile goes through SelectedProfile, whose callback applies it.
            // Choosing the current profile again raises no callback, so ApplyProfile is called
            // directly, which resets the filters to the saved values.
            profileViewModel.RequestClose += delegate
            {
                profilePopup.IsOpen = false;
                // This keeps the pointer, still over the header, from reopening the popup at once.
                wasSelectedProfile = true;

                if (SelectedProfile != profileViewModel.SelectedProfile)
                {
                    SelectedProfile = profileViewModel.SelectedProfile;
                }
                else
                {
                    ApplyProfile(profileViewModel.SelectedProfile);
                }
            };

            return true;
        }

        private void ApplyProfile(FilterProfile profile)
        {
            // Both selections are synced before the isCreated check, so a profile chosen before
            // loading is remembered and applied later by RegisterFilter. When SelectedProfile
            // differs, its callback runs ApplyProfile once more with the same profile.
            profileViewModel.SelectedProfile = profile;
            SelectedProfile = profile;

            if (!isCreated)
                return;

            // A null profile or one with no values clears every filter. Each Value set restarts
            // the timer, so a filtering pass follows after UpdateDelay.
            if (profile == null || profile.Values == null || profile.Values.Count == 0)
            {
                // The keys are copied to a list first, because setting Value runs
                // FilterValueChanged, which writes into FiltersValues, the dictionary these keys
                // come from.
                var filters = new List<DataGridColumnFilter>(Filters);

                foreach (var filter in filters)
                {
                    filter.Value = null;
                }
            }
            else
            {
                var filters = new List<DataGridColumnFilter>(Filters);

                foreach (var filter in filters)
                {
                    // Matched by PropertyName against FilterId. Filters missing from the profile
                    // are set to null. For example, a profile holding only a "Name" value fills
                    // the "Name" filter and clears a "Date" filter.
                    var value = profile.Values.FirstOrDefault(o => o.PropertyName == filter.FilterId);
                    filter.Value = value;
                }
            }
        }

        private void AttachAvailableProfiles(ObservableCollection<FilterProfile> newProfiles)
        {
            profileViewModel.AvailableProfiles = newProfiles;

            // For example, with a new list [A, B]: a selected C is dropped and the filters are
            // cleared, a selected A is reapplied, and no selection clears the filters.
            if (newProfiles == null || newProfiles.Count == 0)
            {
                ApplyProfile(null);
            }
            else
            {
                if (SelectedProfile == null || newProfiles.Contains(SelectedProfile))
                {
                    ApplyProfile(SelectedProfile);
                }
                else
                {
                    ApplyProfile(null);
                }
            }
        }

        private void HeaderMouseEnter(object sender, MouseEventArgs e)
        {
            // The popup opens only when profiles exist and it was not just closed by a choice.
            if (!wasSelectedProfile && AvailableProfiles != null)
            {
                profilePopup.IsOpen = true;
            }
        }

        private void HeaderMouseLeave(object sender, MouseEventArgs e)
        {
            // Moving from the header into the popup raises the header's MouseLeave while the
            // pointer is over the popup, so both are checked. Leaving both also re-arms the popup
            // for the next hover.
            if (!profilePopup.IsMouseOver && !headersPresenter.IsMouseOver)
            {
                wasSelectedProfile = false;
                profilePopup.IsOpen = false;
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Handlers hooked on the earlier source are removed whether the source is cleared or
            // replaced by another one.
            if (oldValue != null)
            {
                if (IsVirtualizedCollection(oldValue))
                {
                    var refreshableVirtCollection = (IRefreshableVirtualizingCollection)oldValue;
                    var itemsProvider = (IFilteredItemsProvider)refreshableVirtCollection.ItemsProvider;
                    itemsProvider.PropertyChanged -= ItemsProviderPropertyChanged;
                }

                if (WatchForCollectionChanging && oldValue is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)oldValue).CollectionChanged -= SourceCollectionChanged;
                }

                if (WatchForItemsPropertyChanging && !IsVirtualizedCollection(oldValue) && IsNotifyPropertyChanged(oldValue))
                {
                    foreach (var item in oldValue)
                    {
                        var eachItem = (INotifyPropertyChanged)item;
                        eachItem.PropertyChanged -= OnItemPropertyChanged;
                    }
                }
            }

            if (newValue != null)
            {
                // A virtualized source is filtered through its items provider. Watching the
                // provider's property changes lets filter values that come from the provider
                // appear in the column filters.
                if (IsVirtualizedCollection(newValue))
                {
                    var refreshableVirtCollection = (IRefreshableVirtualizingCollection)newValue;
                    var itemsProvider = (IFilteredItemsProvider)refreshableVirtCollection.ItemsProvider;
                    CollectionFilter = new VirtualizingCollectionFilter(refreshableVirtCollection, itemsProvider);
                    itemsProvider.PropertyChanged += ItemsProviderPropertyChanged;
                }
                else
                {
                    // GetDefaultView returns the view shared by every binding that uses the
                    // collection's default view, so other controls bound to the same collection
                    // see the same filtering.
                    CollectionFilter = new StandardCollectionFilter(CollectionViewSource.GetDefaultView(newValue));

                    // Only items present now are hooked; items added later are hooked in
                    // SourceCollectionChanged.
                    if (WatchForItemsPropertyChanging && IsNotifyPropertyChanged(newValue))
                    {
                        foreach (var item in newValue)
                        {
                            var eachItem = (INotifyPropertyChanged)item;
                            eachItem.PropertyChanged += OnItemPropertyChanged;
                        }
                    }
                }

                if (WatchForCollectionChanging && newValue is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)newValue).CollectionChanged += SourceCollectionChanged;
                }
            }
            else
            {
                // With no collection filter, FilterValueChanged does not start the timer and
                // ApplyFilter does nothing.
                CollectionFilter = null;
            }
        }

        /// <summary>
        /// Works in the opposite direction to ApplyFilter: outside a filtering pass, a change of
        /// the provider's FilterData is copied into the column filters.
        /// </summary>
        private void ItemsProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (isFilterAppling)
                return;

            if (e.PropertyName == "FilterData")
            {
                var itemsSource = (IRefreshableVirtualizingCollection)ItemsSource;
                var itemsProvider = (IFilteredItemsProvider)itemsSource.ItemsProvider;

                if (itemsProvider.FilterData != null)
                {
                    foreach (var value in itemsProvider.FilterData)
                    {
                        // FilterIds must be unique among registered filters, or SingleOrDefault
                        // throws. Values with no matching filter are skipped, and filters absent
                        // from FilterData keep their value, unlike ApplyProfile, which clears
                        // them.
                        var filter = Filters.SingleOrDefault(o => o.FilterId == value.PropertyName);
                        if (filter != null)
                        {
                            filter.Value = value;
                        }
                    }
                }
                else
                {
                    // Null FilterData clears every filter. The keys are copied first, because each
                    // Value set writes back into FiltersValues.
                    var filters = new List<DataGridColumnFilter>(Filters);

                    foreach (var filter in filters)
                    {
                        filter.Value = null;
                    }
                }
            }
        }

        private static bool IsNotifyPropertyChanged(IEnumerable itemsSource)
        {
            var type = itemsSource.GetType();

            // Only a generic source type with one type argument can pass. For example,
            // ObservableCollection<T> with T implementing INotifyPropertyChanged gives true, while
            // List<int>, a non-generic ArrayList and Dictionary<K, V> give false.
            return type.IsGenericType &&
                   type.GetGenericArguments().Length == 1 &&
                   typeof(INotifyPropertyChanged).IsAssignableFrom(type.GetGenericArguments()[0]);
        }

        private static bool IsVirtualizedCollection(IEnumerable itemsSource)
        {
            if (itemsSource is IRefreshableVirtualizingCollection)
            {
                if (((IRefreshableVirtualizingCollection)itemsSource).ItemsProvider is IFilteredItemsProvider)
                {
                    return true;
                }

                // The method throws instead of returning false, so a virtualizing collection with
                // an unsuitable provider is refused wherever this test runs, including when it is
                // set as ItemsSource.
                throw new NotSupportedException("ItemsProvider must implement IFilteredItemsProvider, for working with virtualizing collection.");
            }

            return false;
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemsSource == null || isFilterAppling)
                return;

            // Add and Replace hook the new items, while Remove and Replace unhook the old ones.
            // Move keeps the same items, so it needs no change.
            if (WatchForItemsPropertyChanging && !IsVirtualizedCollection(ItemsSource) && IsNotifyPropertyChanged(ItemsSource))
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            foreach (var item in e.NewItems)
                            {
                                var eachItem = (INotifyPropertyChanged)item;
                                eachItem.PropertyChanged += OnItemPropertyChanged;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            foreach (var item in e.OldItems)
                            {
                                var eachItem = (INotifyPropertyChanged)item;
                                eachItem.PropertyChanged -= OnItemPropertyChanged;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.OldItems != null)
                        {
                            foreach (var item in e.OldItems)
                            {
                                var eachItem = (INotifyPropertyChanged)item;
                                eachItem.PropertyChanged -= OnItemPropertyChanged;
                            }
                        }
                        if (e.NewItems != null)
                        {
                            foreach (var item in e.NewItems)
                            {
                                var eachItem = (INotifyPropertyChanged)item;
                                eachItem.PropertyChanged += OnItemPropertyChanged;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        if (e.OldItems != null)
                        {
                            foreach (var item in e.OldItems)
                            {
                                var eachItem = (INotifyPropertyChanged)item;
                                eachItem.PropertyChanged -= OnItemPropertyChanged;
                            }
                        }
                        break;
                }
            }

            // Every collection change reapplies the filter at once, without the timer's delay.
            ApplyFilter();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a watched item reapplies the filter at once, without the
            // timer's delay.
            ApplyFilter();
        }

        private void FilterValueChanged(object sender, EventArgs e)
        {
            var filter = (DataGridColumnFilter)sender;
            // The dictionary keeps the latest Value, so EnteredValues reflects it when the timer
            // fires.
            FiltersValues[filter] = filter.Value;

            if (CollectionFilter != null)
            {
                // Stopping and starting resets the countdown. With a 500 ms delay and changes at
                // 0, 300 and 600 ms, only one pass runs, at about 1100 ms.
                timer.Stop();
                timer.Start();
            }
        }

        private delegate void TimerDispatcherDelegate(object sender, ElapsedEventArgs e);

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped first, because System.Timers.Timer restarts itself by default
            // and would keep firing.
            timer.Stop();
            try
            {
                // Dispatcher.Invoke blocks the calling thread until the pass has finished on the
                // UI thread. When called from the UI thread, as ApplyCurrentFilterImmediately
                // does, it runs the pass directly.
                Dispatcher.Invoke(DispatcherPriority.Normal,
                                  new TimerDispatcherDelegate(TimerElapsedInCurrentThread),
                                  sender,
                                  e);
            }
            catch (InvalidOperationException)
            {
                // if element does not have access to Dispatcher (it was removed from visual tree)...
            }
        }

        private void TimerElapsedInCurrentThread(object sender, ElapsedEventArgs e)
        {
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            //Verificar si hay algun item en edicion
            if (IsEditing || (CurrentItem != null && CurrentItem.ToString().Equals("{NewItemPlaceholder}")))
                return;

            if (CollectionFilter != null && !isFilterAppling)
            {
                try
                {
                    // The flag is set before filtering, so events the filtering raises are
                    // ignored. The finally block clears it even if the collection filter throws.
                    isFilterAppling = true;

                    var values = EnteredValues;
                    CollectionFilter.ApplyFilter(values);

                    // Raised only after a successful pass. Handlers receive the same deferred
                    // query, so enumerating it later shows the values as they are at that time.
                    FilterApplied(this, values);
                }
                finally
                {
                    isFilterAppling = false;
                }
            }
        }

        public void RegisterFilter(DataGridColumnFilter filter)
        {
            // Dictionary.Add throws if the same filter is registered twice.
            FiltersValues.Add(filter, filter.Value);

            var propertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(
                    DataGridColumnFilter.ValueProperty,
                    typeof(DataGridColumnFilter));

            if (propertyDescriptor != null)
            {
                // A DependencyPropertyDescriptor lets the grid watch the Value property of each
                // filter instance without the filter raising its own event.
                propertyDescriptor.AddValueChanged(filter, FilterValueChanged);
            }

            // Inside the class these names refer to the events' delegate fields. Each filter
            // therefore gets the handlers attached at the time it registers, and handlers added
            // later do not reach filters already registered.
            filter.MouseEnter += MouseEnterFilterButton;
            filter.MouseLeave += MouseLeaveFilterButton;
            filter.DropDown.Opened += FilterOpened;
            filter.DropDown.Closed += FilterClosed;

            if (SelectedProfile != null)
            {
                // The whole profile is applied again, so the new filter gets its saved value and
                // the other filters are reset to the profile's values.
                ApplyProfile(SelectedProfile);
            }

            FilterRegistered(filter);
        }

        /// <summary>
        /// Returns the first filter with this id, or null when none matches.
        /// </summary>
        public DataGridColumnFilter IsFilterRegistered(string id)
        {
            foreach (var f in FiltersValues.Keys)
            {
                if (f.FilterId == id)
                    return f;
            }
            return null;
        }

        public void UnRegisterFilter(DataGridColumnFilter filter)
        {
            // Removing a filter that was never registered does nothing. The removed filter's value
            // drops out of EnteredValues, but no filtering pass is scheduled.
            FiltersValues.Remove(filter);

            var propertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(
                    DataGridColumnFilter.ValueProperty,
                    typeof(DataGridColumnFilter));

            if (propertyDescriptor != null)
            {
                propertyDescriptor.RemoveValueChanged(filter, FilterValueChanged);
            }

            filter.MouseEnter -= MouseEnterFilterButton;
            filter.MouseLeave -= MouseLeaveFilterButton;
            filter.DropDown.Opened -= FilterOpened;
            filter.DropDown.Closed -= FilterClosed;
        }

        public void CancelApplingFilter()
        {
            // Only a pending timer run is cancelled; a pass already handed to the Dispatcher still
            // runs.
            timer.Stop();
        }

        public void ApplyCurrentFilterImmediately()
        {
            // Runs the pass now instead of after the delay, and stops any pending timer run. The
            // null ElapsedEventArgs is never read further down this path.
            TimerElapsed(timer, null);
        }
    }
}
