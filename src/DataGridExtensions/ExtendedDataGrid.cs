namespace ControlLibrary.DataGridExtensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Controls;

    using ContextMenuEventArgs = System.Windows.Controls.ContextMenuEventArgs;
    using ItemsControl = System.Windows.Controls.ItemsControl;
    using ScrollViewer = System.Windows.Controls.ScrollViewer;
    using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
    using Selector = System.Windows.Controls.Primitives.Selector;

    using Utilities.DataVirtualization;
    using Utilities.Helpers;
    using Utilities.MVVM;
    using ControlLibrary.Resources;

    /// <summary>
    /// Class extending DataGrid and adding new properties and methods
    /// </summary>
    public class ExtendedDataGrid : DataGrid
    {
        #region --=== Dependency Properties ===--

        /// <summary>
        /// Selected items DependencyProperty. 
        /// Using SelectedItem cause the problem with getting Asynchoronous object, when need synchronous
        /// </summary>
        public static readonly DependencyProperty BindableSelectedItemsProperty = DependencyProperty.Register(
            "BindableSelectedItems", typeof(IList), typeof(ExtendedDataGrid), new PropertyMetadata(null, BindableSelectedItemsChangedCallback));

        /// <summary>
        /// Selected item DependencyProperty
        /// It's an override. But override in Behavior doesn't work for long task binding
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedItemChangedCallback, SelectedItemCoerceCallback));

        /// <summary>
        /// Current item DependencyProperty
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            "CurrentItem", typeof(object), typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CurrentItemChangedCallback, CurrentItemCoerceCallback));

        /// <summary>
        /// CellMouseDoubleClick DependencyProperty
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickCommandProperty = DependencyProperty.Register("CellMouseDoubleClickCommand", typeof(ICommand), typeof(ExtendedDataGrid));

        /// <summary>
        /// Parameter for command executed on double mouse click on DataGrid cell
        /// </summary>
        public static readonly DependencyProperty CellMouseDoubleClickCommandParameterProperty = DependencyProperty.Register(
            "CellMouseDoubleClickCommandParameter", typeof(object), typeof(ExtendedDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// PreviewkeyDown DependencyProperty
        /// </summary>
        public static readonly DependencyProperty PreviewKeyDownCommandProperty = DependencyProperty.Register("PreviewKeyDownCommand", typeof(RelayCommand<KeyEventArgs>), typeof(ExtendedDataGrid));

        /// <summary>
        /// KeyDown DependencyProperty
        /// </summary>
        public static readonly DependencyProperty KeyDownCommandProperty = DependencyProperty.Register("KeyDownCommand", typeof(RelayCommand<KeyEventArgs>), typeof(ExtendedDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// IsEditing DependencyProperty 
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(Boolean), typeof(ExtendedDataGrid), new PropertyMetadata(false));

        #endregion // Dependency Properties
        #region --=== Constructors ==--

        /// <summary>
        /// Initializes static members of the <see cref="ExtendedDataGrid"/> class.
        /// </summary>
        static ExtendedDataGrid()
        {
            // Making the data context available on instances of the datagridcolumn.
            DataContextProperty.AddOwner(typeof(DataGridColumn));
            // Working of inherited data context for DataGrid dependent instances of datagridcolumn.
            DataContextProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDataContextChanged));

            // Class-level binding for DataGrid.DeleteCommand, so every instance sends Delete
            // through OnCanExecuteDelete and OnExecutedDelete.
            CommandManager.RegisterClassCommandBinding(typeof(ExtendedDataGrid), new CommandBinding(DataGrid.DeleteCommand, OnExecutedDelete, OnCanExecuteDelete));
            // Replaces the Selector.SelectedItem metadata so that it and the new SelectedItem
            // property feed each other. The coerce callback turns a still-loading wrapper into
            // null, and the change callback passes the unwrapped data on to SelectedItem. WPF
            // raises no change callback when the coerced value is equal to the current one, so the
            // back-and-forth stops after one round.
            Selector.SelectedItemProperty.OverrideMetadata(typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(SelectorSelectedItemChangedCallback, SelectorSelectedItemCoerceCallback));
            // Pairs DataGrid.CurrentItem with the new CurrentItem property in the same way as
            // SelectedItem above. A loading wrapper is coerced to null, and any other wrapper is
            // unwrapped before it is handed on.
            DataGrid.CurrentItemProperty.OverrideMetadata(typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(DataGridCurrentItemChangedCallback, DataGridCurrentItemCoerceCallback));
            // Registers an ItemsSource coercion on this type that returns the value unchanged.
            ItemsControl.ItemsSourceProperty.OverrideMetadata(typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(null, DataGridItemsSourceCoerceCallback));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDataGrid" /> class.
        /// </summary>
        public ExtendedDataGrid()
        {
            this.disabledKeys = new List<Key>();
            this.FocusCellContentOnEdit = true;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            this.IsVisibleChanged += OnIsVisibleChanged;
        }

        #endregion
        #region --=== DependenceProperties Properties ===--

        /// <summary>
        /// Override for SelectedItems property
        /// </summary>
        public IList BindableSelectedItems
        {
            get { return (IList)GetValue(BindableSelectedItemsProperty); }
            set { this.SetValue(BindableSelectedItemsProperty, value); }
        }

        /// <summary>
        /// It takes care about binding SelectedItems with IList
        /// </summary>
        /// <param name="d">The DependencyObject which property was changed</param>
        /// <param name="e">Event args containing informatino about old and new value</param>
        private static void BindableSelectedItemsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExtendedDataGrid dataGrid = (ExtendedDataGrid)d;
            if (e.OldValue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= dataGrid.SourceSelectedItemsChanged;
            dataGrid.AttachSelectedItems((IList)e.NewValue);
        }

        /// <summary>
        /// Gets or sets SelectedItem property of Grid
        /// This property it's an override because the use of long task collections doesn't initialize instantly
        /// </summary>
        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Getting correct data from datawrapper
        /// </summary>
        /// <param name="d">The object instance holding the dependency property.</param>
        /// <param name="basevalue">A value coming from binding source property (BindableSelectedItems).</param>
        /// <returns>
        /// The new value.
        /// </returns>
        private static object SelectedItemCoerceCallback(DependencyObject d, object basevalue)
        {
            // Binding sources may hand in a wrapper. The public property always stores the
            // unwrapped data, which GetWrappedValue re-wraps for the base selector.
            if (basevalue is IDataWrapper)
            {
                return ((IDataWrapper)basevalue).UnifiedData;
            }

            return basevalue;
        }

        /// <summary>
        /// Taking care of updating binding object during selecting
        /// </summary>
        /// <param name="d">The DependencyObject which property was changed</param>
        /// <param name="e">Event args containing informatino about old and new value</param>
        private static void SelectedItemChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (ExtendedDataGrid)d;
            ((Selector)grid).SelectedItem = grid.GetWrappedValue(e.NewValue);
        }

        /// <summary>
        /// Check newValue if it should be wrapped
        /// </summary>
        /// <param name="newValue">Value to check</param>
        /// <returns>New value as wrapped IDataWrapper or newValue</returns>
        private object GetWrappedValue(object newValue)
        {
            // Wrapping only happens for an async virtualized source, whose items are IDataWrapper
            // instances. Null is passed through so that clearing the selection still works.
            if (DataVirtualizationHelper.IsAsyncVirtualizedCollection(this.ItemsSource) && newValue != null)
            {
                object unifiedData = newValue is IDataWrapper ? ((IDataWrapper)newValue).UnifiedData : newValue;
                // The wrapper type is built from the runtime type of the unwrapped data. For
                // example, a Customer in UnifiedData gives DataWrapper<Customer>. A value that
                // already has that exact type is returned as it is.
                var wrapperType = typeof(DataWrapper<>).MakeGenericType(unifiedData.GetType());
                if (newValue.GetType() != wrapperType)
                {
                    var wrapper = (IDataWrapper)Activator.CreateInstance(wrapperType);
                    // The new wrapper holds the incoming value itself, not its UnifiedData, so a
                    // value that is not yet a DataWrapper<T> is put inside one.
                    wrapper.UnifiedData = newValue;
                    return wrapper;
                }
            }

            return newValue;
        }

        /// <summary>
        /// Getting correct data from datawrapper
        /// </summary>
        /// <param name="d">The object instance holding the dependency property.</param>
        /// <param name="basevalue">A value coming from binding source property (SelectedItem from ExtendedDataGrid).</param>
        /// <returns>
        /// The new value.
        /// </returns>
        private static object SelectorSelectedItemCoerceCallback(DependencyObject d, object basevalue)
        {
            // A wrapper whose data is still loading is not a real item yet. Selecting it would
            // push a placeholder out to the binding, so the selection becomes null instead.
            if (basevalue is IDataWrapper && ((IDataWrapper)basevalue).IsLoading)
            {
                return null;
            }

            return basevalue;
        }

        /// <summary>
        /// Taking care of updating binding object during selecting
        /// </summary>
        /// <param name="d">The DependencyObject which property was changed</param>
        /// <param name="e">Event args containing informatino about old and new value</param>
        private static void SelectorSelectedItemChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (ExtendedDataGrid)d;
            // For an async virtualized source, the public SelectedItem gets the payload and never
            // the wrapper. Any other source passes the value straight through.
            if (DataVirtualizationHelper.IsAsyncVirtualizedCollection(grid.ItemsSource) && e.NewValue is IDataWrapper)
            {
                grid.SelectedItem = ((IDataWrapper)e.NewValue).UnifiedData;
            }
            else
            {
                grid.SelectedItem = e.NewValue;
            }
        }

        /// <summary>
        /// Gets or sets CurrentItem property of Grid
        /// This property it's an override because the use of long task collections doesn't initialize instantly
        /// </summary>
        public object CurrentItem
        {
            get { return this.GetValue(CurrentItemProperty); }
            set { this.SetValue(CurrentItemProperty, value); }
        }

        /// <summary>
        /// Getting correct data from datawrapper
        /// </summary>
        /// <param name="d">The object instance holding the dependency property.</param>
        /// <param name="basevalue">A value coming from binding source property (CurrentItem from ExtendedDataGrid).</param>
        /// <returns>
        /// The new value.
        /// </returns>
        private static object CurrentItemCoerceCallback(DependencyObject d, object basevalue)
        {
            // Same unwrapping as SelectedItemCoerceCallback, so CurrentItem never holds a wrapper.
            if (basevalue is IDataWrapper)
            {
                return ((IDataWrapper)basevalue).UnifiedData;
            }

            return basevalue;
        }

        /// <summary>
        /// Taking care of updating binding object during selecting
        /// </summary>
        /// <param name="d">The DependencyObject which property was changed</param>
        /// <param name="e">Event args containing informatino about old and new value</param>
        private static void CurrentItemChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (ExtendedDataGrid)d;
            ((DataGrid)grid).CurrentItem = grid.GetWrappedValue(e.NewValue);
        }

        /// <summary>
        /// Taking care of updating binding object during selecting
        /// </summary>
        /// <param name="d">The DependencyObject which property was changed</param>
        /// <param name="e">Event args containing informatino about old and new value</param>
        private static void DataGridCurrentItemChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (ExtendedDataGrid)d;
            // Mirrors SelectorSelectedItemChangedCallback for the current item.
            if (DataVirtualizationHelper.IsAsyncVirtualizedCollection(grid.ItemsSource) && e.NewValue is IDataWrapper)
            {
                grid.CurrentItem = ((IDataWrapper)e.NewValue).UnifiedData;
            }
            else
            {
                grid.CurrentItem = e.NewValue;
            }
        }

        /// <summary>
        /// Getting correct data from datawrapper
        /// </summary>
        /// <param name="d">The object instance holding the dependency property.</param>
        /// <param name="basevalue">A value coming from binding source property (CurrentItem from ExtendedDataGrid).</param>
        /// <returns>
        /// The new value.
        /// </returns>
        private static object DataGridCurrentItemCoerceCallback(DependencyObject d, object basevalue)
        {
            // A loading wrapper becomes null, so the current item never points at data that has
            // not arrived yet.
            if (basevalue is IDataWrapper && ((IDataWrapper)basevalue).IsLoading)
            {
                return null;
            }

            return basevalue;
        }

        /// <summary>
        /// Gets or sets the cell mouse double click command.
        /// Binded command executed on mouse double click on DataGrid cell
        /// </summary>
        /// <value>
        /// The mouse double click command.
        /// </value>
        public ICommand CellMouseDoubleClickCommand
        {
            get { return (ICommand)GetValue(MouseDoubleClickCommandProperty); }
            set { this.SetValue(MouseDoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cell mouse double click command parameter.
        /// Parameter for <see cref="CellMouseDoubleClickCommand"/>
        /// </summary>
        /// <value>
        /// The cell mouse double click command parameter.
        /// </value>
        public object CellMouseDoubleClickCommandParameter
        {
            get { return this.GetValue(CellMouseDoubleClickCommandParameterProperty); }
            set { this.SetValue(CellMouseDoubleClickCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the preview key down command.
        /// </summary>
        /// <value>
        /// The preview key down command.
        /// </value>
        public RelayCommand<KeyEventArgs> PreviewKeyDownCommand
        {
            get { return (RelayCommand<KeyEventArgs>)GetValue(PreviewKeyDownCommandProperty); }
            set { this.SetValue(PreviewKeyDownCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the KeyDownCommand
        /// </summary>
        /// <value>
        /// Command executed on KeyDown event(not on PreviewKeyDown)
        /// </value>
        public RelayCommand<KeyEventArgs> KeyDownCommand
        {
            get { return (RelayCommand<KeyEventArgs>)GetValue(KeyDownCommandProperty); }
            set { this.SetValue(KeyDownCommandProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in edit mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in edit mode; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsEditing
        {
            get { return (Boolean)GetValue(IsEditingProperty); }
            private set { this.SetValue(IsEditingProperty, value); }
        }

        #endregion // DependenceProperties Properties
        #region --=== Public properties ===--

        private readonly List<Key> disabledKeys;

        /// <summary>
        /// List with keys which will be disabled for Key procession
        /// </summary>
        public List<Key> DisabledKeys
        {
            get { return this.disabledKeys; }
        }

        #endregion
        #region --=== Public event handlers ===--

        /// <summary>
        /// Occurs in case of "Enter" pressing in edit mode when the grid contains no next editable cell
        /// and new rows can't be added
        /// </summary>
        public event Action NoNextFocusCell;

        #endregion
        #region --=== Public API ===--

        /// <summary>
        /// Gets a value indicating whether [focus cell content on edit].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [focus cell content on edit]; otherwise, <c>false</c>.
        /// </value>
        public bool FocusCellContentOnEdit { get; set; }

        /// <summary>
        /// Gets or sets the last selected cell for nasty hack to keep current cell selection on going out from editing
        /// </summary>
        /// <value>
        /// The last selected <see cref="DataGridCellInfo"/>
        /// </value>
        protected DataGridCellInfo? LastSelectedCell { get; set; }

        /// <summary>
        /// Gets or sets the scroll viewer of the grid.
        /// </summary>
        protected ScrollViewer ScrollViewer { get; set; }

        #endregion
        #region --=== Private methods ======--

        /// <summary>
        /// Fills SelectedItems with values from newItems (SelectedItems or SelectedItem according to Grid's SelectionMode)
        /// and setting notification about collection change
        /// </summary>
        /// <param name="newItems">New items to add to selection</param>
        private void AttachSelectedItems(IList newItems)
        {
            // The selection is cleared before the new list is applied, so the new list replaces
            // the old selection instead of being merged into it. In Extended mode only
            // SelectedItems is used; in the other modes only SelectedItem is used.
            if (this.SelectionMode == DataGridSelectionMode.Extended)
            {
                this.SelectedItems.Clear();
            }
            else
            {
                this.SelectedItem = null;
            }

            if (newItems != null)
            {
                if (this.SelectionMode == DataGridSelectionMode.Extended)
                {
                    foreach (var item in newItems)
                    {
                        this.SelectedItems.Add(item);
                    }
                }
                else if (newItems.Count > 0)
                {
                    this.SelectedItem = newItems[0];
                }
            }

            // Removing the handler first keeps exactly one subscription when the same list is
            // assigned again. Without this, each change would be applied several times.
            if (newItems is INotifyCollectionChanged)
            {
                // Have to unsubscribe first since in PropertyChangedCallback of SelectedItem we intentionally create a new
                // collection and assign it to SelectedItem (which is going to replace contents of SelectedItems which is in turn
                // going to cause a binding loop
                ((INotifyCollectionChanged)newItems).CollectionChanged -= this.SourceSelectedItemsChanged;
                ((INotifyCollectionChanged)newItems).CollectionChanged += this.SourceSelectedItemsChanged;
            }
        }

        /// <summary>
        /// Collection which is bound to SelectedItems was changed and some modification should be applied to SelectedItems
        /// accordingly to <see cref="NotifyCollectionChangedEventArgs.Action"/>
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void SourceSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A list in Extended mode may already hold an added item because
                    // OnSelectionChanged writes back into it. The Contains check keeps such an
                    // item from being added twice.
                    if (e.NewItems != null && e.NewItems.Count > 0)
                    {
                        if (this.SelectionMode == DataGridSelectionMode.Extended)
                        {
                            foreach (var item in e.NewItems)
                            {
                                if (!this.SelectedItems.Contains(item))
                                {
                                    this.SelectedItems.Add(item);
                                }
                            }
                        }
                        else
                        {
                            this.SelectedItem = e.NewItems[0];
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        if (this.SelectionMode == DataGridSelectionMode.Extended)
                        {
                            foreach (var item in e.OldItems)
                            {
                                this.SelectedItems.Remove(item);
                            }
                        }
                        else if (object.Equals(this.SelectedItem, e.OldItems[0]))
                        {
                            this.SelectedItem = null;
                        }
                    }

                    break;
                // Replace and Move change nothing in the grid's selection.
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                // Reset carries no OldItems, so the whole selection is cleared.
                case NotifyCollectionChangedAction.Reset:
                    if (this.SelectionMode == DataGridSelectionMode.Extended)
                    {
                        if (this.SelectedItems.Count > 0)
                        {
                            this.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        this.SelectedItem = null;
                    }

                    break;
            }
        }

        /// <summary>
        /// Delete action came on DataGrid. If verify that sender disable Keys contain Delete key and change canDeleteAction to true
        /// </summary>
        /// <param name="sender">Who cause the DeleteCommand</param>
        /// <param name="e">Events args of binding command</param>
        private static void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is set to true only when Delete is in DisabledKeys. Otherwise this
            // handler leaves the value as it found it.
            if (((ExtendedDataGrid)sender).DisabledKeys.Contains(Key.Delete))
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Delete action came on DataGrid. Make parental object rise KeyDown event with 'Delete' key
        /// </summary>
        /// <param name="sender">Who cause the DeleteCommand</param>
        /// <param name="e">Events args of binding command</param>
        private static void OnExecutedDelete(object sender, ExecutedRoutedEventArgs e)
        {
            // The grid does not delete the row itself. A KeyDown for Delete is raised on the
            // visual parent so that the screen's own handlers decide what happens. Nothing happens
            // when there is no parent.
            UIElement parent = VisualHelper.GetVisualParent<UIElement>((DataGrid)sender);

            if (parent != null)
            {
                parent.RaiseEvent(
                    new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Delete) { RoutedEvent = Keyboard.KeyDownEvent });
            }
        }

        /// <summary>
        /// Setting the default data-context for the nested DataGridColumns in the DataGrid
        /// to it's parental grid
        /// </summary>
        /// <param name="d">A reference to a dependance object.</param>
        /// <param name="e">An event arguments.</param>
        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ExtendedDataGrid instances are handled here, although the override is
            // registered on DataGrid. Columns are not in the visual tree, so they do not inherit
            // DataContext and get it copied here.
            var dataGrid = d as ExtendedDataGrid;
            if (dataGrid != null)
            {
                foreach (DataGridColumn col in dataGrid.Columns)
                {
                    col.SetValue(DataContextProperty, e.NewValue);
                }
            }
        }

        /// <summary>
        /// Check that passed in focusedElement is required a unique handling of the 'enter' key.
        /// </summary>
        /// <param name="focusedElement">The focused control element.</param>
        /// <returns>True, if focusedElement is required a unique handling of the 'enter' key. Otherwise false.</returns>
        private static bool IsFocusedElementNeedEnterKey(FrameworkElement focusedElement)
        {
            // Parents are checked first, then children, then the templated parent. The first
            // IEnterKeySpecialBehavior found decides whether Enter stays with the control.
            var iEnterKeySpecBehavior = VisualHelper.GetVisualParent<IEnterKeySpecialBehavior>(focusedElement)
                                         ?? VisualHelper.GetVisualChild<IEnterKeySpecialBehavior>(focusedElement)
                                         ?? focusedElement.TemplatedParent as IEnterKeySpecialBehavior;

            return iEnterKeySpecBehavior != null && iEnterKeySpecBehavior.IsNeedEnterKey;
        }

        /// <summary>
        /// The move focus to next cell.
        /// </summary>
        /// <param name="focusedElement">
        /// The focused UI element.
        /// </param>
        private void MoveFocusToNextCell(UIElement focusedElement)
        {
            // When the grid is not editing, or is read-only, Enter acts as a plain focus move. The
            // current item and the selection are then set to the cell that received focus.
            if (!this.IsEditing || this.IsReadOnly)
            {
                // That side produce infinite loop if MoveFocus uses in OnPreviewKeyDown
                focusedElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                if (this.CurrentCell.IsValid)
                {
                    // The base property is set directly so that the value skips the override's
                    // wrap and unwrap step.
                    base.CurrentItem = this.CurrentCell.Item;
                    if (this.SelectionUnit == DataGridSelectionUnit.FullRow)
                    {
                        base.SelectedItem = this.CurrentCell.Item;
                    }
                    else
                    {
                        this.SelectedCells.Clear();
                        this.SelectedCells.Add(this.CurrentCell);
                    }
                }
            }
            else
            {
                // check edit-enabled columns only
                List<DataGridColumn> availableColumns =
                    this.Columns.Where(o => !o.IsReadOnly && o.Visibility == Visibility.Visible).OrderBy(
                        o => o.DisplayIndex).ToList();

                // first try to look for a cell with 'SkipOnEnterKeyDown' == false
                IEnumerable<DataGridColumn> columnQuery = availableColumns.Where(
                    o => !DataGridHelper.GetSkipOnEnterKeyDown(o));

                // When every editable column is marked SkipOnEnterKeyDown, the skip flags are
                // ignored and any editable visible column can take focus.
                List<DataGridColumn> query = columnQuery.Count() == 0 ? availableColumns.ToList() : columnQuery.ToList();

                // The search starts in the current row at the column after the current one. Later
                // rows start again from display index 0. For example, with 4 columns and the
                // current cell at display index 2, the search checks index 3 in this row, then
                // indexes 0 to 3 in each row after it.
                int index = this.Items.IndexOf(this.CurrentCell.Item);
                int dispInd = this.CurrentCell.Column.DisplayIndex + 1;

                for (int i = index; i < this.Items.Count; i++)
                {
                    for (int j = dispInd; j < this.Columns.Count; j++)
                    {
                        int displayIndex = j;
                        // Columns are looked up by display order, not by their position in
                        // Columns, so reordered columns are walked in the order the user sees.
                        DataGridColumn col = this.Columns.First(o => o.DisplayIndex == displayIndex);

                        if (query.Contains(col))
                        {
                            // pre-select a cell
                            this.LastSelectedCell = new DataGridCellInfo(this.Items[i], col);
                            // LastSelectedCell is stored before CurrentCell is set, so focus
                            // handlers that run meanwhile restore this new cell and not the old
                            // one.
                            this.CurrentCell = this.LastSelectedCell.Value;
                            if (this.SelectionUnit == DataGridSelectionUnit.FullRow)
                            {
                                base.SelectedItem = this.CurrentCell.Item;
                            }
                            else
                            {
                                this.SelectedCells.Clear();
                                this.SelectedCells.Add(this.CurrentCell);
                            }

                            // go in edit mode for new cell
                            this.BeginEdit();
                            return;
                        }
                    }

                    dispInd = 0;
                }

                // NoNextFocusCell is raised only when no editable cell is left and no new row can
                // be added. When rows can be added, nothing further happens here.
                if (!this.CanUserAddRows)
                {
                    // The edit is committed before the event is raised, so subscribers see the
                    // saved value.
                    this.CommitEdit();

                    // grid contains no more cells for edit
                    if (this.NoNextFocusCell != null)
                    {
                        this.NoNextFocusCell();
                    }
                }
            }
        }

        #endregion
        #region --=== Event handling code ===--

        /// <summary>
        /// Raises the <see cref="DataGrid.ItemsSource"/> property.
        /// </summary>
        /// <param name="oldValue">The previous items source.</param>
        /// <param name="newValue">The new items source.</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The handler is moved from the old collection to the new one, so removals are only
            // ever tracked for the current source.
            base.OnItemsSourceChanged(oldValue, newValue);
            if (oldValue != null && oldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldValue).CollectionChanged -= this.OnItemsSourceCollectionChanged;
            }

            if (newValue != null)
            {
                if (newValue is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)newValue).CollectionChanged += this.OnItemsSourceCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Возвращает значение без изменений
        /// </summary>
        /// <param name="d">Компонент</param>
        /// <param name="basevalue">Значение</param>
        /// <returns>Исходное значение</returns>
        private static object DataGridItemsSourceCoerceCallback(DependencyObject d, object basevalue)
        {
            // Returns the value unchanged; the callback exists only to register ItemsSource
            // metadata on this type.
            return basevalue;
        }

        /// <summary>
        /// Selects the next <see cref="Item"/> on <see cref="ItemsSource"/> change when deleted <see cref="Item"/> was selected
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are handled. Other collection changes leave the current cell where the
            // base grid puts it.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:

                    // try to focus upper cell
                    int index = e.OldStartingIndex;
                    if (index >= this.Items.Count)
                    {
                        index = this.Items.Count - 1;
                    }

                    if (index != -1)
                    {
                        object item = this.Items[index];
                        this.CurrentCell = new DataGridCellInfo(
                            item, this.CurrentCell.IsValid ? this.CurrentCell.Column : this.Columns.First());
                        this.LastSelectedCell = this.CurrentCell;

                        // The row is selected only in FullRow mode. In cell selection only the
                        // current cell moves.
                        if (this.SelectionUnit == DataGridSelectionUnit.FullRow)
                        {
                            base.SelectedItem = item;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Occurs when visibility of the control changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Is raised when selection is changed in any way
        /// </summary>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // When nothing is selected, the remembered cell is dropped, so regaining focus does
            // not jump back to a cell that is no longer selected.
            if (this.SelectedItems.Count == 0)
            {
                this.LastSelectedCell = null;
            }

            // Syncing runs only while a list is bound to BindableSelectedItems.
            if (this.BindableSelectedItems == null)
            {
                return;
            }

            bool isAsyncVirtualizedCollection = DataVirtualizationHelper.IsAsyncVirtualizedCollection(this.ItemsSource);
            if (e.AddedItems != null)
            {
                foreach (object item in e.AddedItems)
                {
                    // NewItemPlaceholderPosition="AtBeginning" entry is not an item. So it shouldnt be added and removed from
                    // SelectedItem
                    if (item != CollectionView.NewItemPlaceholder)
                    {
                        // The bound list always holds the unwrapped data, matching what
                        // SourceSelectedItemsChanged and SelectedItem expect.
                        object containedItem = isAsyncVirtualizedCollection ? ((IDataWrapper)item).UnifiedData : item;
                        // The Contains check stops an item from being added twice when the change
                        // came from the bound list itself.
                        if (!this.BindableSelectedItems.Contains(containedItem))
                        {
                            this.BindableSelectedItems.Add(containedItem);
                        }
                    }
                }
            }

            if (e.RemovedItems != null)
            {
                foreach (object item in e.RemovedItems)
                {
                    if (item != CollectionView.NewItemPlaceholder)
                    {
                        object containedItem = isAsyncVirtualizedCollection ? ((IDataWrapper)item).UnifiedData : item;
                        this.BindableSelectedItems.Remove(containedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewKeyDown"/> attached event before <see cref="E:System.Windows.UIElement.KeyDown"/>
        /// occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        /// <remarks>Call <see cref="M:System.Windows.Input.KeyEventArgs.Handled"/> on the object passed as the <paramref name="e"/> parameter if you do
        /// not want this event to get passed to other handlers. This event is sometimes raised by the system before or after the actual input event.
        /// For example, a <see cref="E:System.Windows.UIElement.KeyDown"/> event might be raised, which is then followed by a <see cref="E:System.Windows.UIElement.TextInput"/>
        /// event. However, for some input where this is the case, the OS might swallow additional events before passing them along to WPF, and therefore the actual
        /// event data can lack corresponding preview events.</remarks>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The bound command runs first. If it sets Handled, all of the grid's own key
            // handling, including the base class, is skipped.
            if (this.PreviewKeyDownCommand != null && this.PreviewKeyDownCommand.CanExecute(e))
            {
                this.PreviewKeyDownCommand.Execute(e);
            }

            if (!e.Handled)
            {
                // A key in DisabledKeys never reaches the base class, so the grid's built-in
                // action for that key does not happen.
                if (!this.DisabledKeys.Contains(e.Key))
                {
                    if (e.Key == Key.Return)
                    {
                        // Enter combined with any modifier is left to the base grid.
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            if (Keyboard.FocusedElement != null && Keyboard.FocusedElement is FrameworkElement)
                            {
                                var focusedElement = Keyboard.FocusedElement as FrameworkElement;

                                // Enter moves to the next cell when the cell itself has focus, or
                                // when a control inside a cell has focus and does not claim Enter
                                // for itself.
                                if (focusedElement is DataGridCell ||
                                    (VisualHelper.GetVisualParent<DataGridCell>(focusedElement) != null && !IsFocusedElementNeedEnterKey(focusedElement)))
                                {
                                    this.MoveFocusToNextCell(focusedElement);
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                    }
                    else if (e.Key == Key.Tab)
                    {
                        // Tab and Shift+Tab are handled only outside edit mode. The grid takes
                        // focus itself so that the move starts from the grid as a whole.
                        if (!this.IsEditing && (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.None))
                        {
                            this.Focus();

                            // setting to None because to it's possibility moving outside the grid and getting back to the first cell
                            // if scroll up is used.
                            KeyboardNavigationMode prevMode = KeyboardNavigation.GetTabNavigation(this);
                            // Tab navigation is set to None for the move, so focus leaves the grid
                            // rather than stepping cell by cell. The previous mode is put back
                            // straight after.
                            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);

                            // No modifier means forward and Shift means backward. Any other
                            // combination is filtered out above.
                            this.MoveFocus(new TraversalRequest((Keyboard.Modifiers == ModifierKeys.None) ? FocusNavigationDirection.Next : FocusNavigationDirection.Previous));

                            KeyboardNavigation.SetTabNavigation(this, prevMode);
                            e.Handled = true;
                        }
                    }
                    else if (e.Key == Key.A)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            // Validation for recivng items from server
                            if (DataVirtualizationHelper.IsVirtualizedCollection(this.ItemsSource))
                            {
                                // The user is asked only when the virtualized source holds more
                                // items than one page. For example, with a PageSize of 100, 250
                                // items triggers the question. Both answers end handling here, so
                                // base Ctrl+A never runs on such a list.
                                if (this.Items.Count > ((IBasicVirtualizingCollection)this.ItemsSource).PageSize)
                                {
                                    if (System.Windows.MessageBox.Show(ResStrings.CONFIRM_SELECTALL_MESSAGE, ResStrings.WARNING_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                                    {
                                        e.Handled = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.SelectAll();
                                        e.Handled = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // This is reached only for keys that were not handled above.
                    base.OnPreviewKeyDown(e);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.KeyDown" /> attached event when physical keyboard keys are pressed.
        /// </summary>
        /// <param name="e">The event data for the <see cref="E:System.Windows.UIElement.KeyDown"/> event.</param>
        /// <remarks>Call <see cref="M:System.Windows.Input.KeyEventArgs.Handled"/>
        /// on the object passed as the <paramref name="e"/> parameter if you do not want this event to be raised under the same circumstances the next
        /// time (while keeping the current key down). This event is sometimes raised by the system before or after the actual input event. For example,
        /// a <see cref="E:System.Windows.UIElement.KeyDown"/> event might be raised, which is then followed by a <see cref="E:System.Windows.UIElement.TextInput"/>
        /// event. However, for some input where this is the case, the OS might swallow additional events before passing them along to WPF, and therefore
        /// the actual event data can lack corresponding preview events.</remarks>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The command runs before the base handler, and it can stop the base handler by
            // setting Handled.
            if (this.KeyDownCommand != null && this.KeyDownCommand.CanExecute(e))
            {
                this.KeyDownCommand.Execute(e);
            }

            // Disabled keys are also kept from the base KeyDown handling.
            if (!e.Handled && !this.DisabledKeys.Contains(e.Key))
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DataGrid.MouseDoubleClick"/> routed event when an unhandled <see cref="Mouse.MouseDwnEvent"/> attached routed event reaches an element in its route that is derived from this class.
        /// Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> that contains the event data. This event data reports details about the mouse button that was pressed and the handled state.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Only double clicks on a cell run the command and reach the base class.
            var cell = VisualHelper.GetVisualParent<DataGridCell>((FrameworkElement)e.OriginalSource);
            if (cell != null)
            {
                if (this.CellMouseDoubleClickCommand != null && this.CellMouseDoubleClickCommand.CanExecute(this.CellMouseDoubleClickCommandParameter))
                {
                    this.CellMouseDoubleClickCommand.Execute(this.CellMouseDoubleClickCommandParameter);
                }

                // The command can set Handled to stop the base double-click handling.
                if (!e.Handled)
                {
                    base.OnMouseDoubleClick(e);
                }
            }
            else
            {
                // Remove this event from list, the user can't cause
                e.Handled = true;
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemsControl.MouseDownEvent"/> routed event. This event occurs when a mouse button is clicked while the mouse pointer is over this control.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        /// <remarks>
        /// To receive notification that this event has occurred, attach an event handler to this method when you subclass some new implementation of the <see cref="ItemsControl"/>. Include a call to the <see cref="ItemsControl.OnMouseDown"/> base class method, which ensures that the <see cref="ItemsControl.MouseDown"/> event is raised for the object. The base class implementation supports clearing selection. If you do not want the selection logic to handle mouse clicks in a subclass, you can inherit directly from <see cref="System.Windows.Controls.ItemsControl"/> rather than from <see cref="DataGrid"/>. If you are using the default styles, shapes might hit test even if the interior is transparent.
        /// </remarks>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // The base grid changes the selection only for clicks on a cell. A click on empty
            // space or a header clears the selection here.
            DataGridCell cell = VisualHelper.GetVisualParent<DataGridCell>((FrameworkElement)e.OriginalSource);
            if (cell == null)
            {
                // DataGrid selection works only for DataGridCell OriginalSource, but does't work for others.
                // This workaround for this case
                if (this.SelectionMode == DataGridSelectionMode.Extended)
                {
                    this.SelectedItems.Clear();
                }
                else
                {
                    // The base property is set, so null also flows back through
                    // SelectorSelectedItemChangedCallback.
                    base.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.DataGrid.PreparingCellForEdit" />
        /// event when a  <see cref="System.Windows.Controls.DataGridCell"/> or
        /// <see cref="System.Windows.Controls.DataGridRow"/> goes into edit mode
        /// and the <see cref="System.Windows.Controls.DataGridCell"/> content
        /// is loaded.
        /// </summary>
        /// <param name="e">An argument, which containing an event data.</param>
        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            // Only template columns get the extra focus step, because their editing content is not
            // focused by the base grid.
            if (this.FocusCellContentOnEdit && e.Column is DataGridTemplateColumn && e.EditingElement != null)
            {
                e.EditingElement.Loaded += OnEditingElementLoaded;
            }
        }

        private static void OnEditingElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // The handler removes itself, so it runs once for each editing element.
            element.Loaded -= OnEditingElementLoaded;
            // Focus goes to the first focusable element inside the editing template.
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Occurs before a <see cref="E:UIElement.MouseDown" /> event bubbles in the event route.
        /// Gets the last selected cell on preview mouse down. 
        /// It needed to return the current cell when navigates back from a grid's inner cell control, because there is no mechanism
        /// in silverlight DataGrid to restore current cell and jumps to first cell.
        /// Here we store the last notempty cell
        /// This implementation fixes this issue.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> that contains the event data.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // The click may land on the cell or on an element inside it. Both are resolved to the
            // cell and remembered before the base class changes the current cell.
            DataGridCell cell = e.OriginalSource as DataGridCell ?? VisualHelper.GetVisualParent<DataGridCell>((FrameworkElement)e.OriginalSource);
            
            if (cell != null)
            {
                this.LastSelectedCell = new DataGridCellInfo(cell);
            }

            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Called before an <see cref="System.Windows.UIElement.GotKeyboardFocus" /> event reaches an element in its route that is derived from this class.
        /// Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">Arguments for event</param>
        /// <remarks>
        /// This is an overriden method to fix the bug with reverting back to the last selected cell
        /// when currentCell is not inside LastSelectedCell, this if fix that
        /// </remarks>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Only focus coming from outside this grid restores the remembered cell. Moves inside
            // the grid keep whatever cell they chose.
            if (e.OldFocus != null && VisualHelper.GetVisualParent<DataGrid>((FrameworkElement)e.OldFocus) != this)
            {
                if (LastSelectedCell.HasValue && LastSelectedCell.Value.IsValid && LastSelectedCell.Value != CurrentCell)
                {
                    this.CurrentCell = LastSelectedCell.Value;
                }
            }

            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        /// Called before an <see cref="LostKeyboardFocus"/> event reaches an element in its route that is derived from this class.
        /// Save a copy of a <see cref="DataGrid.CurrentCell"/>
        /// to the <see cref="LastSelectedCell"/> to any event in the chain of event subscription
        /// handlers will still have the correct cell saved if they get it through the LastSelectedCell
        /// which is now not null.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Only a valid cell is stored, so leaving focus with no current cell keeps the earlier
            // remembered cell.
            if (this.CurrentCell.IsValid)
            {
                this.LastSelectedCell = this.CurrentCell;
            }

            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// Raises the <see cref="DataGrid.BeginningEdit"/> event.
        /// Set the grid to be in edit mode.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            // IsEditing is set before the base call so that BeginningEdit handlers already see
            // true. It is reset if a handler cancels the edit.
            this.IsEditing = true;
            base.OnBeginningEdit(e);
            if (e.Cancel)
            {
                this.IsEditing = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="DataGrid.CellEditEnding"/> event.
        /// Resets a grid into read-only mode and updates the stored last selected cell.
        /// </summary>
        /// <param name="e">Event arguments.</param>       
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            // The current cell is remembered before the base call, which can change it.
            this.IsEditing = false;

            // The nasty hack once again support - Remember the CurrentCell cause it can be modified inside parental implementation.
            this.LastSelectedCell = this.CurrentCell;

            base.OnCellEditEnding(e);
        }

        /// <summary>
        /// Called before the <see cref="DataGrid.BeginCommand"/> command occurs when unhandled.
        /// Catch a Delete command from an unknown reason is thrown on grid (cell value editing cancellimg)
        /// Works around of cancelling delete command in the lines of https://connect.microsoft.com/VisualStudio/feedback/details/693994
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnExecutedCancelEdit(ExecutedRoutedEventArgs e)
        {
            // When editing has ended but a new row is still being added, cancel runs a second time
            // so that the pending new row is dropped as well.
            base.OnExecutedCancelEdit(e);

            if (!this.IsEditing)
            {
                // Items is the grid's ItemCollection, which implements IEditableCollectionView.
                IEditableCollectionView editableItems = this.Items;
                if (editableItems.IsAddingNew)
                {
                    base.OnExecutedCancelEdit(e);
                }
            }
        }

        /// <summary>
        /// Called when [current cell changed].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            // With nothing selected, moving the current cell also moves the current item. When an
            // item is selected, CurrentItem is left as it is.
            if (this.CurrentCell.IsValid && this.SelectedItem == null)
            {
                base.CurrentItem = this.CurrentCell.Item;
            }
        }

        /// <summary>
        /// Unsubscribe from ScrollViewer events when needed
        /// </summary>
        /// <param name="sender">Who called the event (grid)</param>
        /// <param name="e">Empty routed event args</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The handler is removed on unload and the viewer reference is cleared, so the next
            // Loaded finds the template's viewer again.
            if (this.ScrollViewer != null)
            {
                this.ScrollViewer.PreviewMouseWheel -= OnScrollViewerPreviewMouseWheel;
            }

            this.ScrollViewer = null;
        }

        /// <summary>
        /// Foundes scrollviwer and subscribe to OnPreviewMouseWheel event
        /// </summary>
        /// <param name="sender">Who called the event (grid normally)</param>
        /// <param name="e">Empty routed event args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The null check keeps one subscription when Loaded fires again without an Unloaded in
            // between.
            if (this.ScrollViewer == null)
            {
                this.ScrollViewer = VisualHelper.GetVisualChild<ScrollViewer>(this);
                if (this.ScrollViewer != null)
                {
                    this.ScrollViewer.PreviewMouseWheel += OnScrollViewerPreviewMouseWheel;
                }
            }
        }

        /// <summary>
        /// Overrides ScrollViewer's OnMOusewheel event and handle it in the way that doesn't rent the system
        /// </summary>
        /// <param name="sender">Who calls event</param>
        /// <param name="e">Event arguments</param>
        private static void OnScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Mouse-wheel handling for the grid's scroll viewer goes to ScrollViewerHelper.
            ScrollViewerHelper.OnScrollViewerPreviewMouseWheel(sender, e);
        }

        /// <summary>
        /// Suppresses the context menu when the grid is disabled.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // A disabled grid marks the request handled, so no context menu opens.
            if (!this.IsEnabled)
            {
                e.Handled = true;
            }
            else
            {
                base.OnContextMenuOpening(e);
            }
        }

        /// <summary>
        /// When overridden in a derived class, returns class-specific 
        /// <see cref="AutomationPeer"/>
        /// subclass to be used for the automation
        /// infrastructure.
        /// </summary>
        /// <returns>
        /// A derived from a <see cref="AutomationPeer"/> subclass.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null gives the grid no automation peer.
            return null;
        }
        #endregion

        /// <summary>
        /// Setup focus on the cells based on the item and cell's column.
        /// </summary>
        /// <param name="cellInfo">
        /// The cell info object.
        /// </param>
        public void SetFocusToDataGridCell(DataGridCellInfo cellInfo)
        {
            if (this.Items.Count > 0 && cellInfo.IsValid)
            {
                // The layout is updated first, so row and cell containers exist before the cell is
                // looked up.
                this.UpdateLayout();

                // The column position comes from Columns, not from DisplayIndex.
                DataGridCell cell = DataGridHelper.GetCell(this, this.Items.IndexOf(cellInfo.Item), this.Columns.IndexOf(cellInfo.Column));
                if (cell != null)
                {
                    // LastSelectedCell is updated before focus is set, so OnGotKeyboardFocus keeps
                    // this cell.
                    this.LastSelectedCell = new DataGridCellInfo(cell);
                    this.CurrentCell = LastSelectedCell.Value;
                    cell.Focus();
                }
            }
        }

        /// <summary>
        /// Setup focus on the cells based on the datagrid cell
        /// </summary>
        /// <param name="cell">
        /// The cell.
        /// </param>
        public void SetFocusToDataGridCell(DataGridCell cell)
        {
            // Nothing happens on an empty grid or a null cell.
            if (this.Items.Count > 0)
            {
                this.UpdateLayout();

                if (cell != null)
                {
                    this.LastSelectedCell = new DataGridCellInfo(cell);
                    this.CurrentCell = LastSelectedCell.Value;
                    cell.Focus();
                }
            }
        }
    }
}
