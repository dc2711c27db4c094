/*
 * Implements a two-pane WPF selection control in which a left grid lists the items still available
 * and a right grid lists the chosen ones. The ItemsSource setter feeds the left grid from one of
 * three places: a private copy of the source, the source list itself when AllowToModifyItemsSource
 * is true, or, for a virtualizing collection, the collection directly, where chosen items are
 * hidden by putting their long Ids into the provider's MinusItems. Buttons, double-clicks and
 * drag-and-drop only add to or remove from SelectedItems. SelectedItemsChanged then takes items
 * out of the left list or puts them back, and ItemsSourceChanged keeps both lists in step with the
 * caller's source. The flags isSelectedItemsChanged and isItemsSourceChanged stop each of these
 * two handlers from reacting to the edits the other one makes. The dependency properties pass
 * headers, columns, styles and resources on to the named XAML parts, and Orientation and the
 * expander rebuild and collapse the layout grid.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using ControlLibrary.DataGridExtensions;
using ControlLibrary.DataGridExtensions.DataGridFilters;
using ControlLibrary.Popups.MessageBox;
using Utilities;
using Utilities.MVVM;
using Utilities.DataVirtualization;
using Utilities.Helpers;
using DataGridColumn = System.Windows.Controls.DataGridColumn;

namespace ControlLibrary.SelectionControls
{
  /// <summary>
  /// Interaction logic for MultiSelectionFullView.xaml
  /// </summary>
  public partial class MultiSelectionFullView : UserControl, IMultiSelectionView
  {
    #region Dependency properties declarations

    #region LeftHeader dependency property

    public object LeftHeader
    {
      get { return GetValue(LeftHeaderProperty); }
      set { SetValue(LeftHeaderProperty, value); }
    }

    /// <summary>
    /// The default "LeftHeader" is not sent through the changed callback, so gbUnselected keeps the
    /// header the XAML gives it until a value is actually set.
    /// </summary>
    public static readonly DependencyProperty LeftHeaderProperty =
      DependencyProperty.Register("LeftHeader", typeof(object),
      typeof(MultiSelectionFullView),
      new PropertyMetadata("LeftHeader", LeftHeaderChangedCallback));

    private static void LeftHeaderChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbUnselected.Header = e.NewValue;
    }

    #endregion

    #region LeftHeaderTemplate dependency property
    
    public DataTemplate LeftHeaderTemplate
    {
      get { return (DataTemplate)GetValue(LeftHeaderTemplateProperty); }
      set { SetValue(LeftHeaderTemplateProperty, value); }
    }

    public static readonly DependencyProperty LeftHeaderTemplateProperty =
      DependencyProperty.Register("LeftHeaderTemplate", typeof(DataTemplate),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, LeftHeaderTemplateChangedCallback));

    private static void LeftHeaderTemplateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbUnselected.HeaderTemplate = (DataTemplate)e.NewValue;
    }
    #endregion

    #region LeftColumns dependency property

    public ObservableCollection<DataGridColumn> LeftColumns
    {
      get { return (ObservableCollection<DataGridColumn>)GetValue(LeftColumnsProperty); }
      set { SetValue(LeftColumnsProperty, value); }
    }

    public static readonly DependencyProperty LeftColumnsProperty =
      DependencyProperty.Register("LeftColumns", typeof(ObservableCollection<DataGridColumn>),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, LeftColumnsChangedCallback));

    /// <summary>
    /// Replaces the left grid's columns with the members of the new collection, in order, and
    /// subscribes to it so that later adds and removes reach the grid through
    /// LeftColumnsCollectionChanged. A null value leaves the grid with no columns.
    /// </summary>
    private static void LeftColumnsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.dgUnselectedItems.Columns.Clear();
      // The earlier collection no longer forwards its changes to this grid.
      if (e.OldValue != null)
        ((ObservableCollection<DataGridColumn>)e.OldValue).CollectionChanged -= view.LeftColumnsCollectionChanged;
      if (e.NewValue != null)
      {
        ObservableCollection<DataGridColumn> columns = (ObservableCollection<DataGridColumn>)e.NewValue;
        columns.CollectionChanged += view.LeftColumnsCollectionChanged;
        foreach (DataGridColumn column in columns)
        {
          view.dgUnselectedItems.Columns.Add(column);
        }
      }
    }
    #endregion

    #region LeftGroupBoxStyle dependency property

    public Style LeftGroupBoxStyle
    {
      get { return (Style)GetValue(LeftGroupBoxStyleProperty); }
      set { SetValue(LeftGroupBoxStyleProperty, value); }
    }

    public static readonly DependencyProperty LeftGroupBoxStyleProperty =
      DependencyProperty.Register("LeftGroupBoxStyle", typeof(Style),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, LeftGroupBoxStyleChangedCallback));

    private static void LeftGroupBoxStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbUnselected.Style = (Style)e.NewValue;
    }
    #endregion

    #region LeftDataGridResources dependency property

    public ResourceDictionary LeftDataGridResources
    {
      get { return (ResourceDictionary)GetValue(LeftDataGridResourcesProperty); }
      set { SetValue(LeftDataGridResourcesProperty, value); }
    }

    public static readonly DependencyProperty LeftDataGridResourcesProperty =
      DependencyProperty.Register("LeftDataGridResources", typeof(ResourceDictionary),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, LeftDataGridResourcesChangedCallback));

    private static void LeftDataGridResourcesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.dgUnselectedItems.Resources = (ResourceDictionary)e.NewValue;
    }
    #endregion

    #region IsLeftExpanded dependency property

    public bool IsLeftExpanded
    {
      get { return (bool)GetValue(IsLeftExpandedProperty); }
      set { SetValue(IsLeftExpandedProperty, value); }
    }

    /// <summary>
    /// The default of true matches an expanded left area. Only a change fires the callback, which
    /// then drives the expander and the grid layout.
    /// </summary>
    public static readonly DependencyProperty IsLeftExpandedProperty =
      DependencyProperty.Register("IsLeftExpanded", typeof(bool),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(true, IsLeftExpandedChangedCallback));

    /// <summary>
    /// The expander is set before UpdateExpanderView runs because that method reads
    /// expShowUnselected.IsExpanded, not this property. expShowUnselected_Expanded then sees equal
    /// values and does not set the property again.
    /// </summary>
    private static void IsLeftExpandedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.expShowUnselected.IsExpanded = (bool)e.NewValue;
      view.UpdateExpanderView();
    }
    #endregion

    #region RightHeader dependency property

    public object RightHeader
    {
      get { return GetValue(RightHeaderProperty); }
      set { SetValue(RightHeaderProperty, value); }
    }

    public static readonly DependencyProperty RightHeaderProperty =
      DependencyProperty.Register("RightHeader", typeof(object),
      typeof(MultiSelectionFullView),
      new PropertyMetadata("RightHeader", RightHeaderChangedCallback));

    private static void RightHeaderChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbSelected.Header = e.NewValue;
    }

    #endregion

    #region RightHeaderTemplate dependency property

    public DataTemplate RightHeaderTemplate
    {
      get { return (DataTemplate)GetValue(RightHeaderTemplateProperty); }
      set { SetValue(RightHeaderTemplateProperty, value); }
    }

    public static readonly DependencyProperty RightHeaderTemplateProperty =
      DependencyProperty.Register("RightHeaderTemplate", typeof(DataTemplate),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, RightHeaderTemplateChangedCallback));

    private static void RightHeaderTemplateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbSelected.HeaderTemplate = (DataTemplate)e.NewValue;
    }
    #endregion

    #region RightColumns dependency property

    public ObservableCollection<DataGridColumn> RightColumns
    {
      get { return (ObservableCollection<DataGridColumn>)GetValue(RightColumnsProperty); }
      set { SetValue(RightColumnsProperty, value); }
    }

    public static readonly DependencyProperty RightColumnsProperty =
      DependencyProperty.Register("RightColumns", typeof(ObservableCollection<DataGridColumn>),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, RightColumnsChangedCallback));

    /// <summary>
    /// Mirrors LeftColumnsChangedCallback for dgSelectedItems: it clears the grid, moves the
    /// subscription from the old collection to the new one, and copies the new collection's columns
    /// across in order.
    /// </summary>
    private static void RightColumnsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.dgSelectedItems.Columns.Clear();
      // The earlier collection no longer forwards its changes to the right grid.
      if (e.OldValue != null)
        ((ObservableCollection<DataGridColumn>)e.OldValue).CollectionChanged -= view.RightColumnsCollectionChanged;
      if (e.NewValue != null)
      {
        ObservableCollection<DataGridColumn> columns = (ObservableCollection<DataGridColumn>)e.NewValue;
        columns.CollectionChanged += view.RightColumnsCollectionChanged;
        foreach (DataGridColumn column in columns)
        {
          view.dgSelectedItems.Columns.Add(column);
        }
      }
    }
    #endregion

    #region RightGroupBoxStyle dependency property

    public Style RightGroupBoxStyle
    {
      get { return (Style)GetValue(RightGroupBoxStyleProperty); }
      set { SetValue(RightGroupBoxStyleProperty, value); }
    }

    public static readonly DependencyProperty RightGroupBoxStyleProperty =
      DependencyProperty.Register("RightGroupBoxStyle", typeof(Style),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, RightGroupBoxStyleChangedCallback));

    private static void RightGroupBoxStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.gbSelected.Style = (Style)e.NewValue;
    }
    #endregion

    #region RightDataGridResources dependency property

    public ResourceDictionary RightDataGridResources
    {
      get { return (ResourceDictionary)GetValue(RightDataGridResourcesProperty); }
      set { SetValue(RightDataGridResourcesProperty, value); }
    }

    public static readonly DependencyProperty RightDataGridResourcesProperty =
      DependencyProperty.Register("RightDataGridResources", typeof(ResourceDictionary),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, RightDataGridResourcesChangedCallback));

    private static void RightDataGridResourcesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.dgSelectedItems.Resources = (ResourceDictionary)e.NewValue;
    }
    #endregion

    #region Orientation dependency property

    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    public static readonly DependencyProperty OrientationProperty =
      DependencyProperty.Register("Orientation", typeof(Orientation),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(Orientation.Horizontal, OrientationChangedCallback));

    /// <summary>
    /// Only a change reaches ChangeOrientation. While Orientation stays at its default of
    /// Horizontal, defaultGrid keeps the rows and columns the XAML gives it.
    /// </summary>
    private static void OrientationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.ChangeOrientation((Orientation)e.NewValue);
    }
    #endregion

    #region ExpanderHeaderText dependency property

    public String ExpanderHeaderText
    {
      get { return (String)GetValue(ExpanderHeaderTextProperty); }
      set { SetValue(ExpanderHeaderTextProperty, value); }
    }

    public static readonly DependencyProperty ExpanderHeaderTextProperty =
      DependencyProperty.Register("ExpanderHeaderText", typeof(String),
      typeof(MultiSelectionFullView),
      new PropertyMetadata("text", ExpanderHeaderTextChangedCallback));

    private static void ExpanderHeaderTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.expShowUnselected.Header = e.NewValue;
    }
    #endregion

    #region ExpanderVisibility dependency property

    public Visibility ExpanderVisibility
    {
      get { return (Visibility)GetValue(ExpanderVisibilityProperty); }
      set { SetValue(ExpanderVisibilityProperty, value); }
    }

    public static readonly DependencyProperty ExpanderVisibilityProperty =
      DependencyProperty.Register("ExpanderVisibility", typeof(Visibility),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(Visibility.Visible, ExpanderVisibilityChangedCallback));

    private static void ExpanderVisibilityChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.expShowUnselected.Visibility = (Visibility)e.NewValue;
    }

    #endregion

    #region AllowToModifyItemsSource dependency property

    public bool AllowToModifyItemsSource
    {
      get { return (bool)GetValue(AllowToModifyItemsSourceProperty); }
      set { SetValue(AllowToModifyItemsSourceProperty, value); }
    }

    /// <summary>
    /// The coerce callback runs before the changed callback. The changed callback therefore only
    /// ever sees true when the current source is an observable IList, or when there is no source
    /// yet.
    /// </summary>
    public static readonly DependencyProperty AllowToModifyItemsSourceProperty =
      DependencyProperty.Register("AllowToModifyItemsSource", typeof(bool),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(false, AllowToModifyItemsSourceChangedCallback, ForceAllowToModifyItemsSourceChangedCallback));

    /// <summary>
    /// With in-place editing switched on, the left grid and innerItemsSource both become the
    /// caller's own list, so selecting an item removes it from that list. A change to false is not
    /// acted on here, and a private copy is only built the next time ItemsSource is set.
    /// </summary>
    private static void AllowToModifyItemsSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      //Need to apply this change only if ItemsSource has been already binded. If ItemsSource is binded later, then this change will be applyed too.
      if ((bool)e.NewValue && (view.ItemsSource is INotifyCollectionChanged) && (view.ItemsSource is IList))
      {
        view.dgUnselectedItems.ItemsSource = view.ItemsSource;
        view.innerItemsSource = (IList)view.ItemsSource;
      }
    }

    /// <summary>
    /// Example: with ItemsSource set to a plain List&lt;T&gt;, which has no change notification, a
    /// requested true is stored as false. With ItemsSource still null, true is kept, and the
    /// ItemsSource setter applies it later.
    /// </summary>
    private static Object ForceAllowToModifyItemsSourceChangedCallback(DependencyObject d, Object value)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      // If the current ItemsSource cannot be edited in place because it is not an observable IList,
      // a value of true is forced to false.
      if ((bool)value)
      {
        if (view.ItemsSource != null)
        {
          if (!(view.ItemsSource is INotifyCollectionChanged) || !(view.ItemsSource is IList))
          {
            return false;
          }
        }
      }

      return value;
    }
    #endregion

    #region UnselectButtonStyle dependency property

    public Style UnselectButtonStyle
    {
      get { return (Style)GetValue(UnselectButtonStyleProperty); }
      set { SetValue(UnselectButtonStyleProperty, value); }
    }

    public static readonly DependencyProperty UnselectButtonStyleProperty =
      DependencyProperty.Register("UnselectButtonStyle", typeof(Style),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, UnselectButtonStyleChangedCallback));

    private static void UnselectButtonStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.btnRemove.Style = (Style)e.NewValue;
    }
    #endregion

    #region UnselectAllButtonStyle dependency property

    public Style UnselectAllButtonStyle
    {
      get { return (Style)GetValue(UnselectAllButtonStyleProperty); }
      set { SetValue(UnselectAllButtonStyleProperty, value); }
    }

    public static readonly DependencyProperty UnselectAllButtonStyleProperty =
      DependencyProperty.Register("UnselectAllButtonStyle", typeof(Style),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, UnselectAllButtonStyleChangedCallback));

    private static void UnselectAllButtonStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.btnClear.Style = (Style)e.NewValue;
    }
    #endregion

    #region SelectButtonStyle dependency property

    public Style SelectButtonStyle
    {
      get { return (Style)GetValue(SelectButtonStyleProperty); }
      set { SetValue(SelectButtonStyleProperty, value); }
    }

    public static readonly DependencyProperty SelectButtonStyleProperty =
      DependencyProperty.Register("SelectButtonStyle", typeof(Style),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null, SelectButtonStyleChangedCallback));

    private static void SelectButtonStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MultiSelectionFullView view = (MultiSelectionFullView)d;
      view.btnAdd.Style = (Style)e.NewValue;
    }
    #endregion

    #region BeforeSelectionCommand dependency property

    /// <summary>
    /// Run by SelectItems with a SelectionData that wraps the items about to be selected. If the
    /// command sets Handled, nothing is selected.
    /// </summary>
    public RelayCommand<SelectionData> BeforeSelectionCommand
    {
      get { return (RelayCommand<SelectionData>)GetValue(BeforeSelectionCommandProperty); }
      set { SetValue(BeforeSelectionCommandProperty, value); }
    }

    public static readonly DependencyProperty BeforeSelectionCommandProperty =
      DependencyProperty.Register("BeforeSelectionCommand", typeof(RelayCommand<SelectionData>),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null));
    #endregion

    #region BeforeDeselectionCommand dependency property

    /// <summary>
    /// Run by DeSelectItems in the same way. A Handled result cancels the whole deselection,
    /// including any questions about new items.
    /// </summary>
    public RelayCommand<SelectionData> BeforeDeselectionCommand
    {
      get { return (RelayCommand<SelectionData>)GetValue(BeforeDeselectionCommandProperty); }
      set { SetValue(BeforeDeselectionCommandProperty, value); }
    }

    public static readonly DependencyProperty BeforeDeselectionCommandProperty =
      DependencyProperty.Register("BeforeDeselectionCommand", typeof(RelayCommand<SelectionData>),
      typeof(MultiSelectionFullView),
      new PropertyMetadata(null));

    #endregion

    #endregion

    #region Private variables

    /// <summary>
    /// The element type used for the private copy and for a default SelectedItems. For example, a
    /// List&lt;Customer&gt; source gives ObservableCollection&lt;Customer&gt;, and a non-generic
    /// source gives ObservableCollection&lt;object&gt;.
    /// </summary>
    private Type sourceCollectionType;

    //this collection is initialized when ItemsSource property is set
    //if ItemsSource is not virtualized, inner collection is used as source in FilteredDataGrid
    //if ItemsSource is virtualised, ItemsSource used as source in FilteredDataGrid
    private IList innerItemsSource;

    /// <summary>
    /// The caller's collection exactly as it was passed in, kept so that its CollectionChanged
    /// subscription can be removed when it is replaced.
    /// </summary>
    private IEnumerable itemsSource;

    /// <summary>
    /// The right-hand list. AttachSelectedItems casts it to INotifyCollectionChanged without a
    /// check, so any list assigned here must raise change notifications.
    /// </summary>
    private IList selectedItems;

    /// <summary>
    /// Name of the property used as SelectedValuePath on both grids. In the virtualized branches it
    /// is also read by reflection, and its value must unbox to long.
    /// </summary>
    private String idFieldName;

    //This flag is set to true when program is changing SelectedItems property (on Select /Deselect button)
    private bool isSelectedItemsChanged = false;

    //This flag is set to true when program is changing ItemsSource property itself (on adding new item)
    private bool isItemsSourceChanged = false;

    //saving current state of unselectedItems when this area is collapsed by expander
    private GridLength savedUnselectedLength;

    #endregion

    #region Properties

    public IEnumerable ItemsSource
    {
      get { return itemsSource; }
      // The order matters here: unsubscribe from the old source, store the new one, build or
      // choose the left list, and only then remove the already-selected items from it.
      set
      {
        // The earlier source no longer feeds the inner list.
        if (itemsSource is INotifyCollectionChanged)
          ((INotifyCollectionChanged)itemsSource).CollectionChanged -= ItemsSourceChanged;
        itemsSource = value;

        // A null source only removes the old subscription and is stored. The left grid keeps
        // whatever ItemsSource it had before.
        if (itemsSource != null)
        {
          //create an instance of the type of the source collection
          sourceCollectionType = (itemsSource.GetType().IsGenericType) ?
            typeof(ObservableCollection<>).MakeGenericType(itemsSource.GetType().GetGenericArguments()[0]) :
            typeof(ObservableCollection<>).MakeGenericType(typeof(Object));

          // A default SelectedItems is created only when none exists. Assigning it runs
          // AttachSelectedItems, which at this point finds it empty.
          if (SelectedItems == null)
          {
            SelectedItems = (IList)Activator.CreateInstance(sourceCollectionType);
          }

          //When IMinusItemsProvider is used as ItemsProvider for source ItemsSource collection, datagridview is bound
          //to source collection, and not to innerItemsSource.
          //Otherwise custom collection is bound to DataGeidView and displays in unselected area.
          if (!IsItemsSourceVirtualized())
          {
            // The copy is a snapshot of the source at this moment. Selecting later removes items
            // from the copy, and the caller's collection is left unchanged.
            if (!AllowToModifyItemsSource)
            {
              innerItemsSource = (IList)Activator.CreateInstance(sourceCollectionType);
              //Fill left grid with values from source collection
              IEnumerator e = itemsSource.GetEnumerator();
              while (e.MoveNext())
              {
                innerItemsSource.Add(e.Current);
              }
            }
            else
            {
              // In-place mode: innerItemsSource is the caller's list itself, so every later Remove
              // and Add in the handlers edits the caller's data.
              innerItemsSource = (IList)itemsSource;
            }
            dgUnselectedItems.ItemsSource = innerItemsSource;


            // This subscription exists in both non-virtualized modes. In in-place mode the
            // handlers' own edits to innerItemsSource come back through this event, which is why
            // the flags are needed.
            if (itemsSource is INotifyCollectionChanged)
            {
              //If collection supports notifying changed events, attach to CollectionChenged event for synchronization with source ItemsSource collection
              ((INotifyCollectionChanged)itemsSource).CollectionChanged += ItemsSourceChanged;
            }
          }
          else
          {
            //Binding datagridview to source collection
            dgUnselectedItems.ItemsSource = value;
          }

          // Items selected before the source came are taken out of the left list now.
          if (SelectedItems.Count > 0)
            AttachSelectedItems();

          dgUnselectedItems.ApplyCurrentFilterImmediately();
        }
      }
    }

    //Styles of both data grids are binded to Style of unselected grid for enabling custom gridstyle settings
    public Style DataGridStyle
    {
      get { return dgUnselectedItems.Style; }
      // The setter gives both grids the same style. The getter reads only the left grid, so a
      // style set directly on dgSelectedItems is not reported here.
      set
      {
        dgUnselectedItems.Style = value;
        dgSelectedItems.Style = value;
      }
    }

    public IList SelectedItems
    {
      get { return selectedItems; }
      set
      {
        // Re-assigning the same list does nothing. A new list is unsubscribed from the old one's
        // events, bound to the right grid, and its items are taken out of the left list by
        // AttachSelectedItems.
        if (selectedItems != value)
        {
          if (selectedItems is INotifyCollectionChanged)
            ((INotifyCollectionChanged)selectedItems).CollectionChanged -= SelectedItemsChanged;
          selectedItems = value;
          AttachSelectedItems();
        }
      }
    }

    public string IdFieldName
    {
      get { return idFieldName; }
      set
      {
        // Both grids receive the same path, so their SelectedValue refers to the same Id property.
        idFieldName = value;
        //Need for property ItemsSource to work
        dgSelectedItems.SelectedValuePath = IdFieldName;
        dgUnselectedItems.SelectedValuePath = IdFieldName;
      }
    }

    /// <summary>
    /// Replaces the whole content of the right group box. The getter's cast throws if that content
    /// is not a Control.
    /// </summary>
    public Control VisibleRightControl
    {
      get { return (Control)gbSelected.Content; }
      set { gbSelected.Content = value; }
    }

    public FilteredDataGrid RightDataGrid
    {
      get
      {
        return dgSelectedItems;
      }
    }

    public FilteredDataGrid LeftDataGrid
    {
      get
      {
        return dgUnselectedItems;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// InitializeComponent must run first because every later line uses the named XAML parts.
    /// Assigning new collections and dictionaries fires their changed callbacks, so the two grids
    /// lose any columns and resources the XAML gave them and start empty. Double-clicking a cell
    /// runs the same selection path as the buttons. IdFieldName defaults to "Id".
    /// </summary>
    public MultiSelectionFullView()
    {
      InitializeComponent();

      dgUnselectedItems.FilterRegistered += new Action<DataGridColumnFilter>(dgUnselectedItems_FilterRegistered);
      RightDataGridResources = new ResourceDictionary();
      LeftDataGridResources = new ResourceDictionary();
      dgUnselectedItems.CellMouseDoubleClickCommand = new ObjectRelayCommand(o => dgUnselectedItemsMouseDoubleClick());
      dgSelectedItems.CellMouseDoubleClickCommand = new ObjectRelayCommand(o => dgSelectedItemsMouseDoubleClick());
      LeftColumns = new ObservableCollection<DataGridColumn>();
      RightColumns = new ObservableCollection<DataGridColumn>();
      IdFieldName = "Id"; //Default Id Field name
    }
    #endregion

    #region Methods

    #region MultiSelect logic

    /// <summary>
    /// Binds the right grid to SelectedItems and subscribes to it, removing any earlier handler
    /// first so the subscription is never doubled. It then rebuilds the set of hidden items. In the
    /// virtualized case it clears MinusItems and fills it with the Ids of the selected items;
    /// otherwise it removes the selected items from innerItemsSource.
    /// </summary>
    private void AttachSelectedItems()
    {
      //binding observable collection to source of searched items
      dgSelectedItems.ItemsSource = SelectedItems;

      //register with collection changed events to maintain in sync
      //this is typically done in responce to a selectionset/clear on a form
      //or changes in the selected items through Select/DeSelect
      ((INotifyCollectionChanged)SelectedItems).CollectionChanged -= SelectedItemsChanged;
      ((INotifyCollectionChanged)SelectedItems).CollectionChanged += SelectedItemsChanged;

      //we need to know this for virtualization
      if (IsItemsSourceVirtualized())
      {
        // MinusItems is emptied on every call, so Ids left over from an earlier SelectedItems list
        // do not keep hiding rows.
        IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)this.ItemsSource;
        IMinusItemsProvider provider = (IMinusItemsProvider)collection.ItemsProvider;

        //set the items removed from the list:
        provider.MinusItems.Clear();
      }

      //move the items out of the searchable list now:
      if (ItemsSource != null && SelectedItems != null && SelectedItems.Count > 0)
      {
        // Selection is tracked by Id only when the first selected item has a property named
        // IdFieldName. Items without it, such as dynamic row objects, fall through to the
        // innerItemsSource branch.
        //adding lines to MinusItems list if items are of T type and not of dynamic type (BindableObject) for ItemsSource to listen for changes
        if (IsItemsSourceVirtualized() && (SelectedItems[0].GetType().GetProperty(IdFieldName) != null))
        {
          // Each item's Id must be a boxed long, because an int value fails the (long) unboxing
          // cast. Contains prevents the same Id being added twice, for example when two selected
          // objects share an Id.
          IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)this.ItemsSource;
          IMinusItemsProvider provider = (IMinusItemsProvider)collection.ItemsProvider;
          foreach (object dataItem in SelectedItems)
          {
            if (!provider.MinusItems.Contains((long)dataItem.GetType().GetProperty(IdFieldName).GetValue(dataItem, null)))
            {
              provider.MinusItems.Add((long)dataItem.GetType().GetProperty(IdFieldName).GetValue(dataItem, null));
            }
          }
          // The collection is refreshed once, after all the Ids have been added, rather than once
          // per item.
          collection.Refresh();
        }
        else
        {
          // The flag makes ItemsSourceChanged ignore the Remove events that occur when
          // innerItemsSource is the caller's own list. Without it, those events would also remove
          // the item from SelectedItems.
          try
          {
            isSelectedItemsChanged = true;
            //clean the itemsSource out of everything we need
            foreach (object dataItem in SelectedItems)
            {
              innerItemsSource.Remove(dataItem);
            }
          }
          finally
          {
            isSelectedItemsChanged = false;
          }
        }
      }
      //we refresh the virtual collection if there is nothing set as selected
      else if (ItemsSource != null && IsItemsSourceVirtualized())
      {
        //we will need to refresh the ItemsSource which leaves the left list empty
        IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)this.ItemsSource;
        // MinusItems was cleared above, so the refresh brings every row back into the virtualized
        // left grid.
        collection.Refresh();
      }

      dgSelectedItems.ApplyCurrentFilterImmediately();
    }

    /// <summary>
    /// Reacts to any change in SelectedItems, whether it comes from this control or from outside,
    /// by moving the affected items between the two sides.
    /// </summary>
    private void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // ItemsSourceChanged removes or clears selected items itself. Example: the caller removes X
      // while X is selected; ItemsSourceChanged removes X from SelectedItems, and without this
      // return X would be added back to the left list.
      if (isItemsSourceChanged)
      {
        return;
      }

      try
      {
        // While this is set, edits to innerItemsSource that raise the caller's own
        // CollectionChanged are ignored by ItemsSourceChanged.
        isSelectedItemsChanged = true;
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            //add now-selected items out of the item source within which we search
            if (IsItemsSourceVirtualized() && (e.NewItems[0].GetType().GetProperty(IdFieldName) != null))
            {
              // Only the Ids are recorded here and no refresh takes place. SelectItems refreshes
              // the collection once after the whole batch has been added.
              IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
              IMinusItemsProvider provider = (IMinusItemsProvider)collection.ItemsProvider;
              foreach (object dataItem in e.NewItems)
              {
                if (!provider.MinusItems.Contains((long)dataItem.GetType().GetProperty(IdFieldName).GetValue(dataItem, null)))
                {
                  provider.MinusItems.Add((long)dataItem.GetType().GetProperty(IdFieldName).GetValue(dataItem, null));
                }
              }
            }
            else
            {
              // Taking the item out of the left list is what makes it disappear from the
              // unselected grid.
              foreach (object dataItem in e.NewItems)
              {
                innerItemsSource.Remove(dataItem);
              }
            }
            break;
          case NotifyCollectionChangedAction.Remove:
            //remmove now-deselected items out of the item source within which we search
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
              if (IsItemsSourceVirtualized() && (e.OldItems[0].GetType().GetProperty(IdFieldName) != null))
              {
                IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
                IMinusItemsProvider provider = (IMinusItemsProvider)collection.ItemsProvider;
                foreach (object dataItem in e.OldItems)
                {
                  // The Id leaves MinusItems, so the row appears again the next time the
                  // collection is refreshed. DeSelectItems does that refresh.
                  provider.MinusItems.Remove((long)dataItem.GetType().GetProperty(IdFieldName).GetValue(dataItem, null));
                }
              }
              else
              {
                foreach (object dataItem in e.OldItems)
                {
                  // A new item with IsNew true is not placed in the left list, so deselecting it
                  // removes it from both sides.
                  var newItem = dataItem as INewItem;
                  if (newItem != null && newItem.IsNew)
                    continue;
                  // The item is appended at the end of the left list, not at its old position. For
                  // example, with A, B, C and B deselected, the left list becomes A, C, B.
                  innerItemsSource.Add(dataItem);
                }
              }
            }
            break;
          // A Replace or Move inside SelectedItems leaves the left list as it is.
          case NotifyCollectionChangedAction.Replace:
            break;
          case NotifyCollectionChangedAction.Move:
            break;
          case NotifyCollectionChangedAction.Reset:
            // ObservableCollection.Clear raises Reset with OldItems null: then every source item
            // that is not selected any more returns to the left list, or, virtualized, every Id
            // leaves MinusItems.
            if (e.OldItems == null && IsItemsSourceVirtualized())
            {
              ((IMinusItemsProvider)((IRefreshableVirtualizingCollection)ItemsSource).ItemsProvider).MinusItems.Clear();
            }
            else if (e.OldItems == null && ItemsSource != null && !AllowToModifyItemsSource)
            {
              // Example: source A, B, C with B selected, so the left list holds A and C. After
              // Clear, B is neither selected nor on the left, so it is appended, and A and C are
              // skipped because they are already there. With AllowToModifyItemsSource true, none
              // of the branches for a null OldItems applies, so a Clear puts nothing back.
              foreach (object item in ItemsSource)
              {
                if (!SelectedItems.Contains(item) && !innerItemsSource.Contains(item))
                  innerItemsSource.Add(item);
              }
            }
            else if (e.OldItems != null)
            {
              // Every Id is removed, not only the Ids of the listed items.
              if (IsItemsSourceVirtualized() && (e.OldItems[0].GetType().GetProperty(IdFieldName) != null))
              {
                IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
                IMinusItemsProvider provider = (IMinusItemsProvider)collection.ItemsProvider;
                provider.MinusItems.Clear();
              }
              else
              {
                // Applies the same rule as Remove: each listed item goes back to the end of the
                // left list unless it is a new item.
                foreach (object dataItem in e.OldItems)
                {
                  var newItem = dataItem as INewItem;
                  if (newItem != null && newItem.IsNew)
                    continue;
                  innerItemsSource.Add(dataItem);
                }
              }
            }
            break;
        }
      }
      finally
      {
        //Reset it for next function call
        isSelectedItemsChanged = false;
      }
    }

    /// <summary>
    /// Keeps innerItemsSource and SelectedItems in line with edits to the caller's source when the
    /// source is not virtualized. Events are ignored for a virtualized source and while
    /// SelectedItemsChanged is editing innerItemsSource.
    /// </summary>
    private void ItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      //We need to ignore these events if ItemsSource is Virtualized, refresh call handles everything
      if (IsItemsSourceVirtualized() || isSelectedItemsChanged)
      {
        return;
      }

      //Else if we are not Virtualized we have to remove changed event from source collection
      //And to synchronize source collection with selected items collection, because we have our own collection for binding
      try
      {
        //Set this flag to prevent recurse calls to this function
        isItemsSourceChanged = true;
        // While this flag is set, the SelectedItems.Remove and Clear calls below do not make
        // SelectedItemsChanged put items back into the left list.
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            // In in-place mode the new item is already in innerItemsSource, because that is the
            // same list. With a copy, the item is appended to the left grid.
            if ((e.NewItems != null) && !AllowToModifyItemsSource)
            {
              foreach (object dataItem in e.NewItems)
              {
                innerItemsSource.Add(dataItem);
              }
            }
            break;
          case NotifyCollectionChangedAction.Remove:
            // An item removed from the source leaves both sides. Removing it from SelectedItems
            // raises an event that SelectedItemsChanged ignores.
            if (e.OldItems != null)
            {
              foreach (object dataItem in e.OldItems)
              {
                if (SelectedItems.Contains(dataItem))
                {
                  //If removing item is in selected collection, then remove it from it too
                  SelectedItems.Remove(dataItem);
                }
                //Inner collection stores all the items even if they are binded to another collection
                if (!AllowToModifyItemsSource)
                {
                  innerItemsSource.Remove(dataItem);
                }
              }
            }
            break;
          case NotifyCollectionChangedAction.Replace:
            break;
          case NotifyCollectionChangedAction.Move:
            break;
          // Both lists are only emptied here. innerItemsSource is not refilled from whatever the
          // source still holds after a Reset.
          case NotifyCollectionChangedAction.Reset:
            if (SelectedItems.Count > 0)
            {
              SelectedItems.Clear();
            }
            //We dont need to clear innerItemsSource if that is the same collection as ItemsSource
            if (!AllowToModifyItemsSource)
            {
              if (innerItemsSource.Count > 0)
              {
                innerItemsSource.Clear();
              }
            }
            break;
        }
      }
      finally
      {
        isItemsSourceChanged = false;
      }
    }

    //Check if ItemsSource is virtualized and is of needed type.
    private bool IsItemsSourceVirtualized()
    {
      // Returns false for a null or non-virtualizing source. A virtualizing collection whose
      // provider is not an IMinusItemsProvider throws NotSupportedException, so such a source
      // fails when ItemsSource is first set.
      if (this.ItemsSource is IRefreshableVirtualizingCollection)
      {
        if ((((IRefreshableVirtualizingCollection)this.ItemsSource).ItemsProvider is IMinusItemsProvider))
        {
          return true;
        }

        throw new NotSupportedException(String.Format("ItemsProvider must implement {0}, for working with virtualizing collection.", "IMinusItemsProvider"));
      }
      return false;
    }

    /// <summary>
    /// Every way of selecting ends here: double-click, the add button and a drop on the right grid.
    /// Null or empty input does nothing, and BeforeSelectionCommand can cancel the whole batch.
    /// </summary>
    private void SelectItems(ICollection itemsForSelection)
    {
      if (itemsForSelection == null || itemsForSelection.Count == 0)
        return;

      if (BeforeSelectionCommand != null)
      {
        SelectionData sldt = new SelectionData(itemsForSelection);
        BeforeSelectionCommand.Execute(sldt);
        if (sldt.Handled)
          return;
      }

      // The items are copied first because the argument is usually
      // dgUnselectedItems.SelectedItems. Each Add below removes the item from the left list and
      // therefore from that grid's selection, and enumerating a collection while it changes
      // throws.
      ArrayList items = new ArrayList(itemsForSelection);
      foreach (object item in items)
      {
        // Each Add raises SelectedItemsChanged, which hides the item on the left side.
        SelectedItems.Add(item);
      }
      // The left grid's selection is cleared before the refresh, and the collection is refreshed
      // once so the new MinusItems take effect.
      if (IsItemsSourceVirtualized())
      {
        dgUnselectedItems.SelectedItems.Clear();
        IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
        collection.Refresh();
      }
    }

    /// <summary>
    /// Every way of deselecting ends here: double-click, the remove and clear buttons and a drop on
    /// the left grid. New items need confirmation, and BeforeDeselectionCommand can cancel the
    /// whole batch.
    /// </summary>
    private void DeSelectItems(ICollection itemsForSelection)
    {
      if (itemsForSelection == null || itemsForSelection.Count == 0)
        return;

      if (BeforeDeselectionCommand != null)
      {
        SelectionData sldt = new SelectionData(itemsForSelection);
        BeforeDeselectionCommand.Execute(sldt);
        if (sldt.Handled)
          return;
      }

      // The items are copied for the same reason as in SelectItems: removing from SelectedItems
      // changes the right grid's SelectedItems and Items while they are being enumerated.
      ArrayList items = new ArrayList(itemsForSelection);
      // Once the multi-item question returns forAll as true, the check is skipped for every later
      // item and each one is removed. Example: with three new items and forAll set on the first
      // question, the next two are removed without asking.
      bool forAll = false;
      foreach (object item in items)
      {
        if (!forAll)
        {
          INewItem newItem = item as INewItem;
          if (newItem != null && newItem.IsNew)
          {
            // A batch of several items uses the question overload that offers forAll; a single
            // item gets a plain yes or no. A false answer keeps that item selected.
            if (items.Count>1)
            {
              if (!MessageDialog.AskQuestion(newItem.ConfirmRemoveQuestion, out forAll))
                  continue;
            }
            else
            {
              if (!MessageDialog.AskQuestion(newItem.ConfirmRemoveQuestion))
                continue;              
            }
          }
        }
        // Each Remove raises SelectedItemsChanged, which puts the item back on the left side
        // unless it is new.
        SelectedItems.Remove(item);
      }
      // One refresh after the batch lets the updated MinusItems take effect in the virtualized
      // left grid.
      if (IsItemsSourceVirtualized())
      {
        IRefreshableVirtualizingCollection collection = (IRefreshableVirtualizingCollection)ItemsSource;
        collection.Refresh();
      }
    }
    #endregion

    #region UI logic
    /// <summary>
    /// Rebuilds defaultGrid as four tracks: Auto, Star, Auto, Star, laid out as columns for
    /// Horizontal and rows for Vertical. Index 1 is the track that UpdateExpanderView saves and
    /// collapses to zero. In Vertical mode the buttons are stacked side by side and the add and
    /// remove buttons are rotated by 90 degrees.
    /// </summary>
    private void ChangeOrientation(Orientation newOrientation)
    {
      defaultGrid.ColumnDefinitions.Clear();
      defaultGrid.RowDefinitions.Clear();

      if (newOrientation == Orientation.Horizontal)
      {
        ColumnDefinition column1 = new ColumnDefinition()
        {
          Width = new GridLength(1, GridUnitType.Auto)
        };
        ColumnDefinition column2 = new ColumnDefinition()
        {
          Width = new GridLength(1, GridUnitType.Star)
        };
        ColumnDefinition column3 = new ColumnDefinition()
        {
          Width = new GridLength(1, GridUnitType.Auto)
        };
        ColumnDefinition column4 = new ColumnDefinition()
        {
          Width = new GridLength(1, GridUnitType.Star)
        };
        defaultGrid.ColumnDefinitions.Add(column1);
        defaultGrid.ColumnDefinitions.Add(column2);
        defaultGrid.ColumnDefinitions.Add(column3);
        defaultGrid.ColumnDefinitions.Add(column4);

        spButtons.Orientation = Orientation.Vertical;
        spButtons.VerticalAlignment = VerticalAlignment.Center;
        spButtons.HorizontalAlignment = HorizontalAlignment.Stretch;

        btnAdd.LayoutTransform = null;
        btnRemove.LayoutTransform = null;

        expShowUnselected.ExpandDirection = ExpandDirection.Right;
        // Only the horizontal layout uses the expanderHeaderTemplate resource; the vertical layout
        // clears the template.
        expShowUnselected.HeaderTemplate = (DataTemplate)this.Resources["expanderHeaderTemplate"];

        //saving current length before changing orientation
        this.savedUnselectedLength = this.defaultGrid.ColumnDefinitions[1].Width;
      }
      else //..if (newOrientation == Orientation.Vertical)
      {
        RowDefinition row1 = new RowDefinition()
        {
          Height = new GridLength(1, GridUnitType.Auto)
        };
        RowDefinition row2 = new RowDefinition()
        {
          Height = new GridLength(1, GridUnitType.Star)
        };
        RowDefinition row3 = new RowDefinition()
        {
          Height = new GridLength(1, GridUnitType.Auto)
        };
        RowDefinition row4 = new RowDefinition()
        {
          Height = new GridLength(1, GridUnitType.Star)
        };
        defaultGrid.RowDefinitions.Add(row1);
        defaultGrid.RowDefinitions.Add(row2);
        defaultGrid.RowDefinitions.Add(row3);
        defaultGrid.RowDefinitions.Add(row4);

        spButtons.Orientation = Orientation.Horizontal;
        spButtons.VerticalAlignment = VerticalAlignment.Stretch;
        spButtons.HorizontalAlignment = HorizontalAlignment.Center;

        btnAdd.LayoutTransform = new RotateTransform() { Angle = 90 };
        btnRemove.LayoutTransform = new RotateTransform() { Angle = 90 };

        expShowUnselected.ExpandDirection = ExpandDirection.Down;
        expShowUnselected.HeaderTemplate = null;

        //saving current length before changing orientation
        this.savedUnselectedLength = this.defaultGrid.RowDefinitions[1].Height;
      }

      //update expander
      UpdateExpanderView();
    }

    /// <summary>
    /// Sends each later change in RightColumns to DataGridHelper, together with the right grid's
    /// live Columns, after RightColumnsChangedCallback has made the initial copy.
    /// </summary>
    private void RightColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      DataGridHelper.ColumnsCollectionChanged(dgSelectedItems.Columns, e);
    }

    /// <summary>
    /// The same for LeftColumns and the left grid.
    /// </summary>
    private void LeftColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      DataGridHelper.ColumnsCollectionChanged(dgUnselectedItems.Columns, e);
    }
    #endregion

    #endregion

    /// <summary>
    /// Selects every row currently selected in the left grid, not just the row that was
    /// double-clicked.
    /// </summary>
    private void dgUnselectedItemsMouseDoubleClick()
    {
      //  In multi-selection mode we have multiple objects. 
      SelectItems(dgUnselectedItems.SelectedItems);
    }

    /// <summary>
    /// Deselects every row currently selected in the right grid.
    /// </summary>
    private void dgSelectedItemsMouseDoubleClick()
    {
      DeSelectItems(dgSelectedItems.SelectedItems);
    }

    private void btnAdd_Click(object sender, RoutedEventArgs e)
    {
      SelectItems(dgUnselectedItems.SelectedItems);
    }

    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
      DeSelectItems(dgSelectedItems.SelectedItems);
    }

    /// <summary>
    /// Passes all rows listed by the right grid, so clearing goes through the same
    /// BeforeDeselectionCommand and new-item questions as a partial deselection.
    /// </summary>
    private void btnClear_Click(object sender, RoutedEventArgs e)
    {
      DeSelectItems(dgSelectedItems.Items);
    }

    /// <summary>
    /// Raised with each filter that the left grid registers, so outside code can configure that
    /// filter.
    /// </summary>
    public event Action<DataGridColumnFilter> UnselectedItems_FilterRegistered;

    void dgUnselectedItems_FilterRegistered(DataGridColumnFilter filter)
    {
      if (UnselectedItems_FilterRegistered != null)
      {
        UnselectedItems_FilterRegistered(filter);
      }
    }

    #region ExpanderView logic

    //Called when User expands or collapses LeftExpander (unselected area), changes IsLeftExpanded property
    private void expShowUnselected_Expanded(object sender, RoutedEventArgs e)
    {
      // This equality check ends the round trip: setting IsLeftExpanded sets the expander, the
      // expander raises this event again, and now both values are equal.
      if (expShowUnselected.IsExpanded == this.IsLeftExpanded)
        return;
      else this.IsLeftExpanded = expShowUnselected.IsExpanded;
    }

    //Updates the state of unselectedItemsArea depending of the selected orientation
    private void UpdateExpanderView()
    {
      // When the area is collapsed, the current size of track 1 is saved before it is set to zero;
      // expanding restores the saved size. Example: a column at 2* is saved as 2*, drops to 0, and
      // is later set back to 2*. ChangeOrientation sets the saved size to 1* before calling this
      // method, so a collapsed area keeps its 1* size across a change of orientation.
      if (expShowUnselected.IsExpanded)
      {
        gbUnselected.Visibility = Visibility.Visible;
        if (Orientation == Orientation.Horizontal)
        {
          defaultGrid.ColumnDefinitions[1].Width = this.savedUnselectedLength;
        }
        else
        {
          defaultGrid.RowDefinitions[1].Height = this.savedUnselectedLength;
        }
      }
      else
      {
        gbUnselected.Visibility = Visibility.Collapsed;
        if (Orientation == Orientation.Horizontal)
        {
          //Save width of the 2nd column
          savedUnselectedLength = defaultGrid.ColumnDefinitions[1].Width;
          //Collapsing 2nd column
          defaultGrid.ColumnDefinitions[1].Width = new GridLength(0);
        }
        else
        {
          //Save width of the 2nd row
          savedUnselectedLength = defaultGrid.RowDefinitions[1].Height;
          //Collapsing 2nd row
          defaultGrid.RowDefinitions[1].Height = new GridLength(0);
        }
      }
    }
    #endregion

    /// <summary>
    /// A drop on the left side deselects the dragged objects. DeSelectItems ignores a null or empty
    /// list.
    /// </summary>
    private void UnselectedItemsDrop(object sender, DragEventArgs e)
    {
              var dropInfo = e.Data.GetData(typeof(DragDropDataGridSelectorData)) as DragDropDataGridSelectorData;

        if (dropInfo != null)
        {
          DeSelectItems(dropInfo.DataObjects);
        }
    }

    /// <summary>
    /// Only data dragged from the selector named ddSelectedItems may be dropped here; anything else
    /// gets no drop effect. The event is marked handled in both cases.
    /// </summary>
    private void UnselectedItemsCheckDropTarget(object sender, DragEventArgs e)
    {
      var dropInfo = e.Data.GetData(typeof(DragDropDataGridSelectorData)) as DragDropDataGridSelectorData;
      if (dropInfo == null || dropInfo.SelectorName != ddSelectedItems.Name)
      {
        e.Effects = DragDropEffects.None;
      }
        e.Handled = true;
    }
    
    /// <summary>
    /// A drop on the right side selects the dragged objects through the same path as the add
    /// button.
    /// </summary>
    private void SelectedItemsDrop(object sender, DragEventArgs e)
    {
      var dropInfo = e.Data.GetData(typeof(DragDropDataGridSelectorData)) as DragDropDataGridSelectorData;

      if (dropInfo != null)
      {
        SelectItems(dropInfo.DataObjects);
      }         
    }
    
    /// <summary>
    /// Accepts only data dragged from the selector named ddUnselectedItems, the reverse of
    /// UnselectedItemsCheckDropTarget.
    /// </summary>
    private void SelectedItemsCheckDropTarget(object sender, DragEventArgs e)
    {
      var dropInfo = e.Data.GetData(typeof(DragDropDataGridSelectorData)) as DragDropDataGridSelectorData;
      if (dropInfo == null || dropInfo.SelectorName != ddUnselectedItems.Name)
      {
        e.Effects = DragDropEffects.None;
      }
      e.Handled = true;
    }    
  }
}
