using System.Windows.Controls;
using System.Windows;
using System;
using System.Windows.Input;
using ControlLibrary.Resources;
using System.ComponentModel;
using System.Windows.Threading;
using Utilities.Helpers;
using System.Windows.Data;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGridRowEventArgs = System.Windows.Controls.DataGridRowEventArgs;
using DataGridRowEditEndingEventArgs = System.Windows.Controls.DataGridRowEditEndingEventArgs;
/*
для DataGrid от Microsoft

 * добавляет в DataGrid справа справа строку для добавления новых элементов, отличие в том, что
если источник списка DataGrid - CollectionViewSource, то при нажатия по специальной строке сформированной
шаблоном CollectionViewSource.NewItemPlaceholder вызывается событие добавления элемента без непосредственного
вызова метода AddNewItem, и в итоге элемент не добавляется, так как IsPlacholderAt возвращает false (работает
при использовании любого IList, например CollectionViewSource). решить проблему при создании нового представления
и установке e.View.CanAddNew = false не удалось.

 */
namespace ControlLibrary.DataGridExtensions
{
    /// <summary>
    /// Swaps the template of the NewItemPlaceholder row for a plain caption row; clicking it
    /// restores the default template, makes the placeholder current and starts an edit so the grid
    /// itself adds the new item.
    /// </summary>
    public class NewItemDataGrid : SortableDataGrid
    {
        /// <summary>
        /// Built once per grid and shared by every placeholder row; compared by reference to tell
        /// whether a row still shows the caption.
        /// </summary>
        readonly ControlTemplate newRowControlTemplate = null;
        ControlTemplate defaultRowControlTemplate;

        public NewItemDataGrid()
        {            
            var rowBorder = new FrameworkElementFactory(typeof(Border));
            rowBorder.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            rowBorder.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            rowBorder.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            rowBorder.SetValue(Border.SnapsToDevicePixelsProperty, true);

            var grid = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.SelectiveScrollingGrid));

            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetValue(TextBlock.TextProperty, ResStrings.NewItemDataGridText);
            label.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            label.SetValue(TextBlock.FontStyleProperty, FontStyles.Italic);
            label.SetValue(TextBlock.MarginProperty, new Thickness(3, 0, 0, 0));
            grid.AppendChild(label);

            rowBorder.AppendChild(grid);

            this.newRowControlTemplate = new ControlTemplate(typeof(DataGridRow)) { VisualTree = rowBorder };

           
        }
        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            // The first row's template, read before a placeholder's is swapped, is kept as the
            // default, because the placeholder row needs it back before editing can start.
            if (defaultRowControlTemplate == null)
            {
                defaultRowControlTemplate = e.Row.Template;
            }
            if (e.Row.Item == CollectionView.NewItemPlaceholder)
            {
                // UpdateLayout applies the new template at once, so the row is measured with the
                // caption layout.
                e.Row.Template = newRowControlTemplate;
                e.Row.UpdateLayout();
            }
        }
        protected override void OnUnloadingRow(DataGridRowEventArgs e)
        {
            base.OnUnloadingRow(e);
            // Rows are recycled, so a container that showed the placeholder must get the default
            // template back before it is reused for a real item.
            if ((e.Row.Item == CollectionView.NewItemPlaceholder) && (e.Row.Template != defaultRowControlTemplate))
            {
                e.Row.Template = defaultRowControlTemplate;
            }
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            DataGridRow row;
            // A click on the row itself has no row ancestor, so the source is checked first;
            // otherwise the row is found by walking up the visual tree.
            if (e.OriginalSource is DataGridRow)
                row = e.OriginalSource as DataGridRow;
            else
                row = ((FrameworkElement)e.OriginalSource).GetVisualParent<DataGridRow>();
                        
            if (row != null)
            {
                // Only a placeholder still showing the caption is switched; once it has the
                // default template, clicks on it are still marked handled.
                if ((row.Item == CollectionView.NewItemPlaceholder) && (row.Template == this.newRowControlTemplate))
                {
                    row.Template = defaultRowControlTemplate;
                    row.UpdateLayout();
                    // The placeholder has to be current, and its first cell focused, for BeginEdit
                    // to start an add instead of editing another row.
                    this.CurrentItem = row.Item;

                    var cell = DataGridHelper.GetCell(this, this.Items.IndexOf(row.Item), 0);
                    
                    if (cell != null)
                    {
                        cell.Focus();
                        this.BeginEdit();
                    }
                }
                // Every click inside a row is marked handled, so base selection handling only runs
                // for clicks outside rows.
                e.Handled = true;
            }
            else
            {
                base.OnMouseDown(e);
            }
                      
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            var view = CollectionViewSource.GetDefaultView(this.ItemsSource) as IEditableCollectionView;

            // When a new item is being committed, the placeholder caption is put back after the
            // grid settles; base handling is skipped in this case.
            if ((view != null) && view.IsAddingNew)
            {
                // Invoke at ApplicationIdle waits until pending layout work has run, so the last
                // row is the regenerated placeholder.
                this.Dispatcher.Invoke(new DispatcherOperationCallback(ResetNewItemTemplate), DispatcherPriority.ApplicationIdle, this);
            }
            else
            {
                base.OnRowEditEnding(e);    
            }
            
        }

        private object ResetNewItemTemplate(object arg)
        {
            // The placeholder is taken to be the last item; GetRow can return null if that row is
            // not realized, and OnLoadingRow gives it the caption when it is.
            DataGridRow row = DataGridHelper.GetRow(this.Items.Count - 1, this);

            if (row != null && row.Template !=  this.newRowControlTemplate)
            {
                row.Template = this.newRowControlTemplate;
                row.UpdateLayout();
            }
            return null;
        }


       
    }
}
