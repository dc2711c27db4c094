/*
 * An editable combo box that filters its items as the user types. Keystrokes restart a timer, and
 * when it fires, ApplyFilter turns the text into filter values and hands them to the collection
 * filter chosen in OnItemsSourceChanged. While a filter runs, IsFilterApplied makes the coerce
 * callbacks keep SelectedItem and Text as they are. Pressing Return selects the only match or,
 * depending on SearchMode, builds or edits an item from the text through reflection and offers it
 * to NewObjectCreated. Text split by the dividers is matched part by part, in order, against
 * SearchMemberPathes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Timers;
using ControlLibrary.TextBoxExtensions;
using System.ComponentModel;
using Utilities.DataVirtualization;
using ControlLibrary.DataGridExtensions.DataGridFilters.CollectionFilters;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters;
using Utilities.Utils;
using ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter;

namespace ControlLibrary.SelectionControls
{
	public class SingleSelectionControl : ComboBox
	{
		#region Static properties

		public static readonly DependencyProperty UpdateDelayProperty;

		public static readonly DependencyProperty FilterModeProperty;

		public static readonly DependencyProperty SearchMemberPathProperty;

		private static readonly string[] propertiesdelimiter;

		public static readonly DependencyProperty CreateMemberPathProperty;

		public static readonly DependencyProperty SearchMemberPathesProperty;

		public static readonly DependencyProperty FindedItemProperty;

		public static readonly DependencyProperty PropertiesDividerProperty;

		public static readonly DependencyProperty PropertiesDividersProperty;

		#endregion

		#region Non-static properties

		private bool appendKeyToCreate;

		private string createNewEntityText;

		private bool appendKeyToEdit;

		private string editEntityText;

		#endregion

		#region Properties

		public double UpdateDelay
		{
			get { return (double)GetValue(UpdateDelayProperty); }
			set { SetValue(UpdateDelayProperty, value); }
		}

		/// <summary>
		/// Keeps the timer's interval in step with UpdateDelay. The null check skips an instance
		/// whose timer has not been created yet.
		/// </summary>
		private static void UpdateDelayChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SingleSelectionControl selectionControl = d as SingleSelectionControl;
			if (selectionControl != null && selectionControl.Timer != null)
			{
				selectionControl.Timer.Interval = (double)e.NewValue;
			}
		}

		public TextFilterMode FilterMode
		{
			get { return (TextFilterMode)GetValue(FilterModeProperty); }
			set { SetValue(FilterModeProperty, value); }
		}

		public string SearchMemberPath
		{
			get { return (string)GetValue(SearchMemberPathProperty); }
			set { SetValue(SearchMemberPathProperty, value); }
		}

		/// <summary>
		/// Splits on " ,", ", " and "," and drops empty entries, so "Code, Name" becomes ["Code",
		/// "Name"]. The existing list is refilled rather than replaced, so it relies on the list
		/// created in the constructor.
		/// </summary>
		private static void SearchMemberPathChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SingleSelectionControl ctrl = (SingleSelectionControl)d;
			ctrl.SearchMemberPathes.Clear();
			ctrl.SearchMemberPathes.AddRange(
				((string)e.NewValue).Split(propertiesdelimiter, StringSplitOptions.RemoveEmptyEntries));
		}

		public string CreateMemberPath
		{
			get { return (string)GetValue(CreateMemberPathProperty); }
			set { SetValue(CreateMemberPathProperty, value); }
		}

		/// <summary>
		/// Fills the paths that CreateNewOrEditSelected uses for text parts left over once
		/// SearchMemberPathes runs out; the split works the same way as for the search paths.
		/// </summary>
		private static void CreateMemberPathChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SingleSelectionControl ctrl = (SingleSelectionControl)d;
			ctrl.CreateMemberPaths.Clear();
			ctrl.CreateMemberPaths.AddRange(
				((string)e.NewValue).Split(propertiesdelimiter, StringSplitOptions.RemoveEmptyEntries));
		}

		public List<string> CreateMemberPaths { get; set; }

		public List<string> SearchMemberPathes
		{
			get { return (List<string>)GetValue(SearchMemberPathesProperty); }
			set { SetValue(SearchMemberPathesProperty, value); }
		}

		public object FindedItem
		{
			get { return GetValue(FindedItemProperty); }
			set { SetValue(FindedItemProperty, value); }
		}

		public string PropertiesDivider
		{
			get { return (string)GetValue(PropertiesDividerProperty); }
			set { SetValue(PropertiesDividerProperty, value); }
		}

		/// <summary>
		/// Keeps the single divider as element 0 of PropertiesDividers, so replacing it leaves any
		/// further dividers in the list untouched.
		/// </summary>
		private static void PropertiesDividerChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SingleSelectionControl ctrl = (SingleSelectionControl)d;
			if (ctrl.PropertiesDividers.Count == 0)
			{
				ctrl.PropertiesDividers.Add((string)e.NewValue);
			}
			else
			{
				ctrl.PropertiesDividers[0] = (string)e.NewValue;
			}
		}

		public List<string> PropertiesDividers
		{
			get { return (List<string>)GetValue(PropertiesDividersProperty); }
			set { SetValue(PropertiesDividersProperty, value); }
		}

		public SearchMode SearchMode { get; set; }

		public ItemSelectionBehavior ItemSelectionMode { get; set; }

		public string CreateNewEntityText
		{
			get { return createNewEntityText; }
			set
			{
				// Remembers whether the text has a {0} placeholder, so UpdateUserHelpers knows to
				// format a key name into it; a null value keeps the previous flag.
				createNewEntityText = value;
				if (value != null)
					appendKeyToCreate = value.Contains("{0}");
			}
		}

		public string EditEntityText
		{
			get { return editEntityText; }
			set
			{
				editEntityText = value;
				if (value != null)
					appendKeyToEdit = value.Contains("{0}");
			}
		}

		/// <summary>
		/// Receives the created or edited object. Returning true keeps it as the selection; false
		/// rolls back the edits and yields null. With no subscriber the answer is false.
		/// </summary>
		public event Func<object, bool> NewObjectCreated;

		#endregion

		#region Non-static properties

		/// <summary>
		/// Set for each ItemsSource and null when there is none, in which case ApplyFilter and the
		/// open-time reset do nothing.
		/// </summary>
		private IBasicCollectionFilter CollectionFilter { get; set; }

		private TextBox EditableTextBox { get; set; }

		private Panel ItemsHost { get; set; }

		private Timer Timer { get; set; }

		/// <summary>
		/// True only while ApplyFilter runs. The coerce callbacks read it so that refreshing the
		/// filtered view cannot clear the user's text or selection.
		/// </summary>
		private bool IsFilterApplied { get; set; }

		/// <summary>
		/// Set on each preview key down and cleared on key up, Return, selection change and the
		/// first text selection change. Only text changes made while it is set restart the timer,
		/// so setting Text in code starts no filtering.
		/// </summary>
		private bool IsKeyboardKeyPressed { get; set; }

		/// <summary>
		/// Caret position and selection length captured after a keystroke; RestoreUserSelection
		/// puts them back.
		/// </summary>
		private int SelectionStart { get; set; }

		private int SelectionLength { get; set; }

		#endregion

		#region .ctors

		static SingleSelectionControl()
		{
			UpdateDelayProperty = DependencyProperty.Register("UpdateDelay", typeof(double),
				typeof(SingleSelectionControl), new PropertyMetadata(500.00, UpdateDelayChangedCallback));

			FilterModeProperty = DependencyProperty.Register("FilterMode", typeof(TextFilterMode),
				typeof(SingleSelectionControl), new PropertyMetadata(TextFilterMode.StartsWith));

			SearchMemberPathProperty = DependencyProperty.Register("SearchMemberPath",
				typeof(string), typeof(SingleSelectionControl),
				new PropertyMetadata(string.Empty, SearchMemberPathChangedCallback));

			// Must be assigned before the paths are set, because the change callbacks split with
			// it. Registering SearchMemberPath above with an empty default does not run its
			// callback, so the earlier line is fine.
			propertiesdelimiter = new string[] { " ,", ", ", "," };
			CreateMemberPathProperty = DependencyProperty.Register("CreateMemberPath",
				typeof(string), typeof(SingleSelectionControl),
				new PropertyMetadata(string.Empty, CreateMemberPathChangedCallback));

			SearchMemberPathesProperty = DependencyProperty.Register("SearchMemberPathes",
				typeof(List<string>), typeof(SingleSelectionControl));

			FindedItemProperty = DependencyProperty.Register("FindedItem",
				typeof(object), typeof(SingleSelectionControl));

			PropertiesDividerProperty = DependencyProperty.Register("PropertiesDivider",
				typeof(string), typeof(SingleSelectionControl),
				new PropertyMetadata(string.Empty, PropertiesDividerChangedCallback));

			PropertiesDividersProperty = DependencyProperty.Register("PropertiesDividers",
				typeof(List<string>), typeof(SingleSelectionControl));

			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleSelectionControl),
				new FrameworkPropertyMetadata(typeof(SingleSelectionControl)));

			// Coerced so the control stays editable, keeps the built-in text search off and keeps
			// Text and SelectedItem unchanged while a filter is being applied.
			Selector.SelectedItemProperty.OverrideMetadata(typeof(SingleSelectionControl),
				new FrameworkPropertyMetadata(null, null, SelectedItemCoerceCallback));

			TextProperty.OverrideMetadata(typeof(SingleSelectionControl),
				new FrameworkPropertyMetadata(string.Empty, null, TextCoerceCallback));

			IsEditableProperty.OverrideMetadata(typeof(SingleSelectionControl),
				new FrameworkPropertyMetadata(true, null, IsEditableCoerceCallback));

			IsTextSearchEnabledProperty.OverrideMetadata(typeof(SingleSelectionControl),
				new FrameworkPropertyMetadata(false, null, IsTextSearchEnabledCoerceCallback));
		}

		private static object IsTextSearchEnabledCoerceCallback(DependencyObject d, object basevalue)
		{
			return false;
		}

		private static object IsEditableCoerceCallback(DependencyObject d, object basevalue)
		{
			return true;
		}

		/// <summary>
		/// During ApplyFilter this returns the current item, so any selection change caused by
		/// refreshing the view is discarded.
		/// </summary>
		private static object SelectedItemCoerceCallback(DependencyObject d, object newValue)
		{
			SingleSelectionControl ctrl = (SingleSelectionControl)d;
			return ctrl.IsFilterApplied ? ctrl.SelectedItem : newValue;
		}

		private static object TextCoerceCallback(DependencyObject d, object newValue)
		{
			SingleSelectionControl ctrl = (SingleSelectionControl)d;
			return ctrl.IsFilterApplied ? ctrl.Text : newValue;
		}

		/// <summary>
		/// The lists are created before any property set from markup can reach the change callbacks
		/// that fill them. The timer takes the default of 500 ms, since nothing has set UpdateDelay
		/// yet; later changes reach it through UpdateDelayChangedCallback.
		/// </summary>
		public SingleSelectionControl()
		{
			CreateNewEntityText = ControlLibrary.Resources.ResStrings.CreateNewEntityText;
			EditEntityText = ControlLibrary.Resources.ResStrings.EditEntityText;

			SearchMemberPathes = new List<string>();
			PropertiesDividers = new List<string>();
			CreateMemberPaths = new List<string>();
			IsEditable = true;
			IsTextSearchEnabled = false;

			Timer = new Timer(UpdateDelay);
			Timer.Elapsed += TimerElapsed;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The template must supply a TextBox named PART_EditableTextBox and a Panel named
		/// PART_ItemsPanel, or a XamlParseException is thrown. The search image used as the text
		/// box watermark is bound to the control's height so it never grows taller than the box.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			EditableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
			if (EditableTextBox == null)
			{
				throw new System.Windows.Markup.XamlParseException("Error in SingleSelectionControl template! \"PART_EditableTextBox\" element is not found!");
			}

			ItemsHost = GetTemplateChild("PART_ItemsPanel") as Panel;
			if (ItemsHost == null)
			{
				throw new System.Windows.Markup.XamlParseException("Error in SingleSelectionControl template! \"PART_ItemsPanel\" element is not found!");
			}

			EditableTextBox.TextChanged += OnTextChanged;
			EditableTextBox.SelectionChanged += OnTextSelectionChanged;

			Image img = new Image()
			{
				Source = ModuleUtilites.ConvertToBitmapImage(ControlLibrary.Resources.ResStrings.find),
				HorizontalAlignment = HorizontalAlignment.Left,
				Opacity = 0.8
			};

			img.SetBinding(MaxHeightProperty, new Binding("ActualHeight") { Source = this });
			WatermarkBehavior.SetWatermark(EditableTextBox, img);
		}

		/// <summary>
		/// A virtualizing collection gets a filter that works through its items provider. Any other
		/// source is filtered through its default collection view. A null source leaves no filter.
		/// </summary>
		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			base.OnItemsSourceChanged(oldValue, newValue);

			if (newValue != null)
			{
				if (IsVirtualizedCollection(newValue))
				{
					var collection = (IRefreshableVirtualizingCollection)newValue;
					var provider = (IFilteredItemsProvider)collection.ItemsProvider;
					CollectionFilter = new VirtualizingCollectionFilter(collection, provider);
				}
				else
				{
					CollectionFilter = new StandardCollectionFilter(CollectionViewSource.GetDefaultView(newValue));
				}
			}
			else
			{
				CollectionFilter = null;
			}
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			// FindedItem publishes only committed choices, here on focus loss and in the Return
			// branch, not every selection made while browsing the list.
			FindedItem = SelectedItem;

			base.OnLostFocus(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			IsKeyboardKeyPressed = true;
			bool ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

			// With the list closed, an arrow key filters, and ApplyFilter opens the list. With the
			// list open and items shown, the first arrow selects the first item. If the selected
			// item's container is not highlighted, the selection is re-raised instead of moved. In
			// these branches the base handling is skipped.
			if (e.Key == Key.Down || e.Key == Key.Up)
			{
				if (!IsDropDownOpen)
				{
					ApplyFilter();
				}
				else if (Items.Count > 0)
				{
					if (SelectedItem == null)
					{
						SelectedItem = Items[0];
					}
					else
					{
						ComboBoxItem container = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ComboBoxItem;
						if (container != null && !container.IsHighlighted)
						{
							// Setting null and then the same item makes two selection changes, so
							// the selection is raised again for an item whose container is not
							// highlighted.
							var tmp = SelectedItem;
							SelectedItem = null;
							SelectedItem = tmp;
						}
						else
						{
							base.OnPreviewKeyDown(e);
						}
					}
				}
				else
				{
					base.OnPreviewKeyDown(e);
				}
			}

			else if (e.Key == Key.Return)
			{
				// A running timer means the latest text has not been filtered yet. Filtering first
				// makes Items match what was typed before it is used below.
				if (Timer.Enabled)
				{
					ApplyFilter();
				}
				if (Items.Count > 0)
				{
					// A single match that is not yet selected is selected and the list closes.
					// With several matches, Ctrl+Return in SearchOrCreateSlashModify edits the
					// selection. With no matches, any mode other than Search creates an item, or
					// edits one as CreateNewOrEditSelected decides. A null result from a rejected
					// object clears the selection.
					if (Items.Count == 1 && SelectedItem != Items[0])
					{
						SelectedItem = Items[0];
						IsDropDownOpen = false;
					}
					else if (ctrlPressed && SearchMode == ControlLibrary.SelectionControls.SearchMode.SearchOrCreateSlashModify)
					{
						SelectedItem = CreateNewOrEditSelected(true);
					}
				}
				else if (SearchMode != ControlLibrary.SelectionControls.SearchMode.Search)
				{
					SelectedItem = CreateNewOrEditSelected(ctrlPressed);
				}
				IsKeyboardKeyPressed = false;
				FindedItem = SelectedItem;
			}
			else
			{
				base.OnPreviewKeyDown(e);
			}
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Stop then Start debounces the timer: it fires UpdateDelay ms after the last typed
			// change. With 500 ms and keys 100 ms apart, typing "abc" filters once, 500 ms after
			// the "c".
			if (IsKeyboardKeyPressed)
			{
				Timer.Stop();
				Timer.Start();
			}
		}

		private void OnTextSelectionChanged(object sender, RoutedEventArgs e)
		{
			// Only the first selection change after a key press is recorded. Clearing the flag
			// keeps later selection changes from overwriting the user's caret.
			if (IsKeyboardKeyPressed)
			{
				IsKeyboardKeyPressed = false;
				SelectionStart = EditableTextBox.SelectionStart;
				SelectionLength = EditableTextBox.SelectionLength;
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			IsKeyboardKeyPressed = false;
		}

		/// <summary>
		/// Base selection handling rewrites the text. Restoring the recorded caret afterwards keeps
		/// the user's place in the typed text.
		/// </summary>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			IsKeyboardKeyPressed = false;

			base.OnSelectionChanged(e);

			RestoreUserSelection();
		}

		protected override void OnDropDownOpened(EventArgs e)
		{
			base.OnDropDownOpened(e);

			RestoreUserSelection();

			// A list opened by the user shows all items, because the empty filter list removes
			// filtering. The IsFilterApplied check keeps this reset from undoing a filter that
			// ApplyFilter is applying when it opens the list.
			if (!IsFilterApplied && CollectionFilter != null)
			{
				CollectionFilter.ApplyFilter(new List<BasicFilterValue>());
			}
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);

			// Empty text means no choice. Otherwise any half-typed text is replaced with the
			// selected item's display text.
			if (String.IsNullOrEmpty(Text))
			{
				SelectedItem = null;
			}
			else
			{
				Text = GetSelectedItemText();
				RestoreUserSelection();
			}
		}

		#endregion

		#region Non-static methods

		/// <summary>
		/// A virtualizing collection whose provider cannot filter throws NotSupportedException
		/// instead of falling back to the view filter.
		/// </summary>
		private static bool IsVirtualizedCollection(IEnumerable itemsSource)
		{
			if (itemsSource is IRefreshableVirtualizingCollection)
			{
				if (((IRefreshableVirtualizingCollection)itemsSource).ItemsProvider is IFilteredItemsProvider)
				{
					return true;
				}
				else throw new NotSupportedException(
					"ItemsProvider must implement IFilteredItemsProvider, for working with virtualizing collection.");
			}
			else return false;
		}

		/// <summary>
		/// DisplayMemberPath is looked up as one public property name, not a dotted path. If no
		/// such property exists, ToString is used. A null property value gives an empty string.
		/// </summary>
		private string GetSelectedItemText()
		{
			if (SelectedItem == null) { return string.Empty; }
			else
			{
				if (!string.IsNullOrEmpty(DisplayMemberPath))
				{
					PropertyInfo info = SelectedItem.GetType().GetProperty(DisplayMemberPath);
					if (info != null)
					{
						object obj = info.GetValue(SelectedItem, null);
						if (obj != null) { return obj.ToString(); }
						else return string.Empty;
					}
				}
				return SelectedItem.ToString();
			}
		}

		private delegate void TimerDispatcherDelegate(object sender, ElapsedEventArgs e);

		/// <summary>
		/// In SelectTextAfter mode the whole text is selected. Otherwise the caret and selection
		/// recorded after the last keystroke are applied again.
		/// </summary>
		protected void RestoreUserSelection()
		{
			if (EditableTextBox != null && !string.IsNullOrEmpty(Text))
			{
				if (ItemSelectionMode == ItemSelectionBehavior.SelectTextAfter)
				{
					EditableTextBox.SelectAll();
				}
				else
				{
					EditableTextBox.SelectionLength = SelectionLength;
					EditableTextBox.SelectionStart = SelectionStart;
				}
			}
		}

		/// <summary>
		/// The timer raises Elapsed on a thread-pool thread, so the filter is marshalled onto the
		/// dispatcher thread, and Invoke waits until it finishes.
		/// </summary>
		private void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
				new TimerDispatcherDelegate(TimerElapsedInCurrentThread), sender, e);
		}

		void TimerElapsedInCurrentThread(object sender, ElapsedEventArgs e)
		{
			ApplyFilter();
		}

		/// <summary>
		/// Stopping the timer first keeps a pending tick from filtering a second time.
		/// IsFilterApplied blocks re-entry, and the finally resets it even if the filter throws, so
		/// the coerce callbacks do not stay frozen.
		/// </summary>
		protected void ApplyFilter()
		{
			Timer.Stop();
			if (CollectionFilter != null && !IsFilterApplied)
			{
				try
				{
					IsFilterApplied = true;
					IEnumerable<BasicFilterValue> filterValue = GetFilterValues();
					CollectionFilter.ApplyFilter(filterValue);
					UpdateUserHelpers();
					IsDropDownOpen = true;
				}
				finally
				{
					IsFilterApplied = false;
				}
			}
		}

		/// <summary>
		/// Any match clears the list watermark. With no match, and in every mode except Search, the
		/// list shows the nothing-found text followed by a hint for the action Return will take.
		/// </summary>
		private void UpdateUserHelpers()
		{
			if (Items.Count > 0)
			{
				WatermarkBehavior.SetWatermark(ItemsHost, null);
			}
			else
			{
				StringBuilder sb = new StringBuilder(ControlLibrary.Resources.ResStrings.NothingIsFoundText);
				if (SearchMode != ControlLibrary.SelectionControls.SearchMode.Search)
				{
					switch (SearchMode)
					{
						case ControlLibrary.SelectionControls.SearchMode.SearchOrCreate:
							// If the text were "Press {0} to create", the hint would read "Press
							// Enter to create"; without {0} the text is appended as is.
							sb = appendKeyToCreate ? sb.AppendFormat(CreateNewEntityText, "Enter") : sb.Append(CreateNewEntityText);
							break;

						case ControlLibrary.SelectionControls.SearchMode.SearchOrCreateOrModify:
							sb = sb.Append(" ");
							if (SelectedItem == null)
							{
								sb = appendKeyToCreate ? sb.AppendFormat(CreateNewEntityText, "Enter") : sb.Append(CreateNewEntityText);
							}
							else
							{
								sb = appendKeyToEdit ? sb.AppendFormat(EditEntityText, "Enter") : sb.Append(EditEntityText);
							}
							break;

						// With a selection, both hints are shown, separated by ";", naming Enter
						// for create and Ctrl + Enter for edit, which matches the Return handling
						// in OnPreviewKeyDown.
						case ControlLibrary.SelectionControls.SearchMode.SearchOrCreateSlashModify:
							if (SelectedItem != null)
							{
								sb = sb.Append(" ");
								sb = appendKeyToCreate ? sb.AppendFormat(CreateNewEntityText, "Enter") : sb.Append(CreateNewEntityText);
								sb = sb.Append(";");
								sb = appendKeyToEdit ? sb.AppendFormat(EditEntityText, "Ctrl + Enter") : sb.Append(EditEntityText);
							}
							else sb = appendKeyToCreate ? sb.AppendFormat(CreateNewEntityText, "Enter") : sb.Append(CreateNewEntityText);
							break;

						default:
							sb = appendKeyToCreate ? sb.AppendFormat(CreateNewEntityText, "Enter") : sb.Append(CreateNewEntityText);
							break;
					}

					WatermarkBehavior.SetWatermark(ItemsHost,
						new TextBlock()
						{
							Text = sb.ToString(),
							Opacity = 0.5,
							FontStyle = FontStyles.Italic,
							FontWeight = FontWeights.Bold
						});
				}
			}
		}

		/// <summary>
		/// Empty text or no search paths gives an empty list, which removes the filter. Part i of
		/// the split text is matched against SearchMemberPathes[i], and extra parts are ignored.
		/// With divider "/" and paths ["Code", "Name|ShortName"], the text "12/box" gives Code~"12"
		/// plus an OR of Name~"box" and ShortName~"box".
		/// </summary>
		private IEnumerable<BasicFilterValue> GetFilterValues()
		{
			List<BasicFilterValue> values = new List<BasicFilterValue>();
			if (string.IsNullOrEmpty(Text) || SearchMemberPathes.Count == 0)
			{
				return values;
			}
			else
			{
				string[] properties = PropertiesDividers.Count == 0
					? new string[] { Text.Trim() }
					: Text.Split(PropertiesDividers.ToArray(), StringSplitOptions.RemoveEmptyEntries);

				int ind = 0;
				foreach (string prop in properties)
				{
					if (ind >= SearchMemberPathes.Count) break;
					string path = SearchMemberPathes[ind];
					// Without dividers, whitespace-only text trims to empty and is sent as "%".
					string str = (string.IsNullOrEmpty(prop) ? "%" : prop.Trim());
					if (path.Contains("|"))
					{
						List<TextFilterValue> orFilters = new List<TextFilterValue>();
						foreach (string p in path.Split('|'))
						{
							orFilters.Add(new TextFilterValue(str, FilterMode, p));
						}

						values.Add(
							new OrFiltersValue()
							{
								Filters = orFilters.ToArray()
							});
					}
					else
					{
						values.Add(
						new TextFilterValue(str, FilterMode, path));
					}
					ind++;
				}
				return values;
			}
		}

		/// <summary>
		/// With several subscribers, the multicast Func returns the last handler's result.
		/// </summary>
		private bool RaiseOnCreatedNew(object o)
		{
			if (NewObjectCreated != null)
			{
				return NewObjectCreated(o);
			}
			else return false;
		}

		/// <summary>
		/// Edits the selected item in OrModify mode, or in SlashModify mode when force is set.
		/// Otherwise it creates an instance of the item type, taken from an array or the first
		/// generic argument of the source, which needs a parameterless constructor. Returns null
		/// when no type is found, when a part cannot be converted to its property's type or when
		/// the host rejects the object; an edited item then gets its old values back.
		/// </summary>
		private object CreateNewOrEditSelected(bool force)
		{
			Type type = null;
			object value = null;
			if (SelectedItem != null)
			{
				type = SelectedItem.GetType();
				if (SearchMode == ControlLibrary.SelectionControls.SearchMode.SearchOrCreateOrModify ||
					(SearchMode == ControlLibrary.SelectionControls.SearchMode.SearchOrCreateSlashModify && force))
				{
					value = SelectedItem;
				}
			}
			else
			{
				// With nothing selected, the item type comes from the source: an array's element
				// type, or the first generic argument, so List<T> gives T.
				var collection = Items.SourceCollection.GetType();
				if (collection.HasElementType)
				{
					type = collection.GetElementType();
				}
				else if (collection.IsGenericType)
				{
					type = collection.GetGenericArguments()[0];
				}
			}
			if (type == null) return null;

			if (value == null) { value = Activator.CreateInstance(type); }

			string[] properties = PropertiesDividers.Count == 0
					? new string[] { Text.Trim() }
					: Text.Split(PropertiesDividers.ToArray(), StringSplitOptions.RemoveEmptyEntries);

			// Parts fill SearchMemberPathes in order. When those run out, ind restarts at 0 and
			// the remaining parts fill CreateMemberPaths, starting with the part that ran over.
			// With search ["Code", "Name"], create ["Note"] and the text "12,box,x", the result is
			// Code=12, Name=box, Note=x. A fourth part ends the loop.
			int ind = 0;
			bool changed = false;
			bool converted = true;
			var oldValues = new Dictionary<PropertyInfo, object>();
			foreach (string prop in properties)
			{
				string path = null;
				if (!changed)
				{
					if (ind >= SearchMemberPathes.Count)
					{
						ind = 0;
						changed = true;
					}
					else path = SearchMemberPathes[ind];
				}

				if (changed)
				{
					if (ind >= CreateMemberPaths.Count) break;
					path = CreateMemberPaths[ind];
				}

				var str = string.IsNullOrEmpty(prop) ? "%" : prop.Trim();
				// A path the type lacks skips that part, but ind still advances, so later parts
				// keep their positions.
				var p = value.GetType().GetProperty(path);
				if (p != null)
				{
					object val;
					try
					{
						// String properties take the trimmed text directly. Other types go through
						// their TypeDescriptor converter, so "12" becomes 12 for an int. A
						// conversion error stops the loop and marks the result as failed.
						val = p.PropertyType != typeof(string)
							? TypeDescriptor.GetConverter(p.PropertyType).ConvertFromString(str)
							: str;
					}
					catch (Exception)
					{
						converted = false;
						break;
					}

					// Only the first old value of each property is kept, so a rollback restores
					// the original even if a property was written twice.
					if (!oldValues.ContainsKey(p)) oldValues.Add(p, p.GetValue(value, null));
					p.SetValue(value, val, null);
				}
				ind++;
			}
			if (converted && RaiseOnCreatedNew(value)) return value;
			// Runs on rejection or failed conversion, restoring every property written above
			// before null is returned.
			foreach (var oldValue in oldValues) oldValue.Key.SetValue(value, oldValue.Value, null);
			return null;
		}

		#endregion
	}
}
