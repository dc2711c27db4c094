/*
 * Draws an outline around the selected cells of a hosted WPF DataGrid and lets the user drag the
 * selected items away through a small toggle button in the outline's corner. The decorator's real
 * visual child is a canvas that holds the grid, with an overlay canvas on top carrying the outline
 * and the button. The Child property swaps grids and hooks selection, drop and scroll events on
 * each one. Every selection change rebuilds the lists of selected items, realized rows and one
 * cell per column, and hooks size changes on those rows and cells. Those size events, scrolling
 * and each arrange pass then recompute the outline from row heights and column widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Themes;

using Utilities.Helpers;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;

using CommonLib;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using DataGridCell = System.Windows.Controls.DataGridCell;

namespace ControlLibrary.DataGridExtensions
{
    public class DragDropDataGridSelector : System.Windows.Controls.Decorator
    {
        /// <summary>
        /// Outline colour; the default is Transparent, so no outline is visible until a brush is
        /// set.
        /// </summary>
        public static readonly DependencyProperty SelectorBrushProperty =
          DependencyProperty.Register("SelectorBrush", typeof(Brush), typeof(DragDropDataGridSelector),
          new PropertyMetadata(Brushes.Transparent, new PropertyChangedCallback(OnSelectorBrushChanged)));
        /// <summary>
        /// Static change callback that forwards to the instance, so the rectangle's stroke follows
        /// the property.
        /// </summary>
        private static void OnSelectorBrushChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as DragDropDataGridSelector).OnSelectorBrushChanged(e);
        }
        private void OnSelectorBrushChanged(DependencyPropertyChangedEventArgs e)
        {
            selectionRectangle.Stroke = (Brush)e.NewValue;
        }
        public Brush SelectorBrush
        {
            get { return (Brush)GetValue(SelectorBrushProperty); }
            set { SetValue(SelectorBrushProperty, value); }
        }

        /// <summary>
        /// Outline thickness. The default of 1.0 equals the Rectangle's own default stroke
        /// thickness, so the constructor does not copy it.
        /// </summary>
        public static readonly DependencyProperty SelectorThicknessProperty =
          DependencyProperty.Register("SelectorThickness", typeof(double), typeof(DragDropDataGridSelector),
          new PropertyMetadata(1.0, new PropertyChangedCallback(OnSelectorThicknessChanged)));
        private static void OnSelectorThicknessChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as DragDropDataGridSelector).OnSelectorThicknessChanged(e);
        }
        private void OnSelectorThicknessChanged(DependencyPropertyChangedEventArgs e)
        {
            selectionRectangle.StrokeThickness = (double)e.NewValue;
        }
        public double SelectorThickness
        {
            get { return (double)GetValue(SelectorThicknessProperty); }
            set { SetValue(SelectorThicknessProperty, value); }
        }
        
        
        /// <summary>
        /// The hosted grid; it is null while no child is set.
        /// </summary>
        protected DataGrid dataGrid;
        /// <summary>
        /// Found inside the grid's template. Both stay null until the template exists, and the
        /// outline is not placed until both are found.
        /// </summary>
        protected ScrollViewer dgScrollViewer;
        protected DataGridHeaderBorder dgHeaderBorder;
        
        /// <summary>
        /// Set by the grid's Drop handler during a drag and read after DoDragDrop returns, to tell
        /// a drop on this grid from a drop elsewhere.
        /// </summary>
        private bool IsLocalDropped { get; set; }

        /// <summary>
        /// The decorator's actual visual child; it holds the grid and, drawn above it,
        /// selectionCanvas with the outline and the drag button.
        /// </summary>
        protected Canvas mainCanvas = new Canvas();
        protected Canvas selectionCanvas = new Canvas();
        protected Rectangle selectionRectangle = new Rectangle();
        protected System.Windows.Controls.Primitives.ToggleButton btnDrag = new System.Windows.Controls.Primitives.ToggleButton();

        /// <summary>
        /// Distinct selected items, in the order they are first met in SelectedCells; a copy goes
        /// into each drag payload.
        /// </summary>
        protected List<object> dataObjects = new List<object>();
        /// <summary>
        /// Realized rows of the selection, each hooked for ActualHeight changes until
        /// DisconnectFromOldRows unhooks it.
        /// </summary>
        protected List<DataGridRow> dataRows = new List<DataGridRow>();
        /// <summary>
        /// One cell per column index, each hooked for ActualWidth changes.
        /// </summary>
        protected Dictionary<int, DataGridCell> dataCells = new Dictionary<int, DataGridCell>();
        

        /// <summary>
        /// Markup for the drag button's icon, parsed in each constructor.
        /// </summary>
        private static string moveImageXaml = 
            "<Viewbox xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
            "<Canvas Width=\"23.395\" Height=\"23.454\">" +
            "<Canvas><!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 0.354,17.475 L 5.979,23.100\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 6.041,23.413 L 6.041,19.100\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 0.604,17.850 L 6.229,6.308\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 6.291,6.496 L 6.291,14.830\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 6.291,14.308 L 14.437,14.308\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 5.791,19.663 L 11.791,19.663\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 17.791,0.413 L 9.583,6.038\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 9.437,6.100 L 14.437,6.100\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 17.416,0.663 L 23.041,6.288\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 23.354,6.350 L 19.041,6.350\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 19.541,6.350 L 19.541,12.413\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 13.937,5.684 L 13.937,14.663\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 13.937,19.163 L 13.937,23.413\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 19.542,18.913 L 19.542,23.413\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 18.937,19.163 L 23.354,19.163\"/>" +
            "<!-- Слой 1/<Контур> --><Path StrokeThickness=\"1.0\" Stroke=\"#ff221e1f\" StrokeMiterLimit=\"1.0\" " +
            "Data=\"F1 M 19.188,14.330 L 23.354,14.330\"/>" +
            "</Canvas></Canvas></Viewbox>";
        /// <summary>
        /// Smallest and largest item index among the realized selected rows, both inclusive; set by
        /// UpdateSelection and read when the outline is placed.
        /// </summary>
        protected int startIndex = 0;
        protected int endIndex = 0;

        






        #region Init

        //CONSTRUCTOR
        public DragDropDataGridSelector()
        {
            // base.Child is used because the Child override below returns the DataGrid; the visual
            // child really set here is mainCanvas.
            base.Child = mainCanvas;

            // Clipping keeps the parts of the outline that are pushed above the rows from drawing
            // outside the control.
            mainCanvas.ClipToBounds = true;
            mainCanvas.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            mainCanvas.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            

            selectionCanvas.ClipToBounds = true;
            selectionCanvas.Children.Add(selectionRectangle);
            selectionCanvas.Children.Add(btnDrag);
            // Stays hidden until a selection with at least one realized row exists.
            selectionCanvas.Visibility = System.Windows.Visibility.Hidden;
            selectionCanvas.Background = null;
            selectionCanvas.Focusable = false;


            selectionRectangle.Fill = null;
            // The change callback runs only when the value changes, so the default brush is copied
            // here once.
            selectionRectangle.Stroke = SelectorBrush;
            selectionRectangle.Focusable = false;

            btnDrag.MaxWidth = 18;
            btnDrag.MaxHeight = 18;
            btnDrag.MinWidth = 18;
            btnDrag.MinHeight = 18;
            btnDrag.Focusable = false;

            // If the parse does not yield a Viewbox, the button keeps no content.
            Viewbox btnDragContent = XamlReader.Parse(moveImageXaml) as Viewbox;
            if (btnDragContent != null) btnDrag.Content = btnDragContent;

            btnDrag.PreviewMouseDown+=new MouseButtonEventHandler(btnDrag_PreviewMouseDown);
        }

        /// <summary>
        /// Keeps the button checked while the drag runs and marks the press handled, so it does not
        /// go on to the button as an ordinary toggle.
        /// </summary>
        private void btnDrag_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            btnDrag.IsChecked = true;
            IsLocalDropped = false;

            // DoDragDrop blocks until the drop ends. The payload gets a new list, so later changes
            // to dataObjects do not alter the dragged items.
            DragDropEffects res =  DragDrop.DoDragDrop(dataGrid, new DragDropDataGridSelectorData(this.Name,this.dataGrid, new List<object>(this.dataObjects)), DragDropEffects.Move);
            
            btnDrag.IsChecked = false;
            e.Handled = true;

            // The selection is rebuilt only after a completed drop that landed on this same grid,
            // since its rows may have moved.
            if (res != DragDropEffects.None && IsLocalDropped)
            {
                this.UpdateSelection();
            }
        }


        // Assign the DataGrid to the Child that is to be rendered inside this Adorner
        // element since this element is a Decorator
        public override UIElement Child
        {
            get
            {
                return this.dataGrid;
            }
            set
            {
                // Clearing the child unhooks the old grid and leaves an empty canvas.
                if (value == null)
                {
                    this.DisconnectFromDataGrid();
                    this.dataGrid = null;
                    return;
                }

                DataGrid _dg = value as DataGrid;

                if (_dg == null)
                {
                    throw new Exception("DragDropDataGridSelector child must be assignable to type DataGrid");
                }

                // The old grid is unhooked first, so its events no longer reach this selector.
                this.DisconnectFromDataGrid();
                this.ConnectToDataGrid(_dg);

                try
                {
                    // The overlay is added after the grid so that it draws on top of it.
                    this.mainCanvas.Children.Add(dataGrid);
                    this.mainCanvas.Children.Add(this.selectionCanvas);
                    

                    this.dataGrid.SetValue(Canvas.TopProperty, 0.0);
                    this.dataGrid.SetValue(Canvas.LeftProperty, 0.0);
                    // Canvas does not stretch its children, so the grid is sized here and again on
                    // every arrange.
                    this.dataGrid.Width = this.ActualWidth;
                    this.dataGrid.Height = this.ActualHeight;
                }
                catch (Exception ex)
                {
                    new UnknownException(ex);
                }
            }
        }





        /// <summary>
        /// mainCanvas is measured for its own layout, but base.MeasureOverride measures this.Child,
        /// which is the DataGrid, so the size reported is the grid's desired size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            this.mainCanvas.Measure(constraint);
            return base.MeasureOverride(constraint);
        }


        protected override Size ArrangeOverride(Size arrangeSize)
        {
            mainCanvas.Arrange(new Rect(0, 0, arrangeSize.Width, arrangeSize.Height));
            if (dataGrid != null)
            {
                dataGrid.Width = arrangeSize.Width;
                dataGrid.Height = arrangeSize.Height;    
            }


            // The template parts may not exist when the grid is connected, so the lookup is
            // retried on each arrange until the scroll viewer is found.
            if(dgScrollViewer == null) ConnectToVisualDataGrid();

            if (dgScrollViewer != null && dgHeaderBorder!=null)
            {
                // The overlay starts one unit below the column header. Example: an arrange height
                // of 300 and a header of 25 give top 26 and height 275; a header taller than the
                // area gives height 0.
                selectionCanvas.SetValue(Canvas.TopProperty, dgHeaderBorder.ActualHeight+1);
                selectionCanvas.SetValue(Canvas.LeftProperty, 0d);

                selectionCanvas.Width = dgScrollViewer.ViewportWidth + 1;
                selectionCanvas.Height = arrangeSize.Height - dgHeaderBorder.ActualHeight > 0 ? arrangeSize.Height - dgHeaderBorder.ActualHeight : 0d;
                this.UpdateSelectionBorderPosition();
            }
            return arrangeSize;
        }


        #endregion



        // get the height of vector of rows
        protected double countRowsHeight(int startIndex,int endIndex)
        {
            // Sums ActualHeight from startIndex inclusive to endIndex exclusive, and rows with no
            // realized container add 0. Example: (2, 4) with 20-high rows gives 40; endIndex at or
            // below startIndex gives 0.
            DataGridRow row;
            double summHeight = 0;
            for (int i = startIndex; i < endIndex; i++)
            {
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row != null) summHeight += row.ActualHeight;
            }
            return summHeight;
        }





        #region selected cells management



        private void SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            this.UpdateSelection();
        }

        /// <summary>
        /// Stops UpdateSelection from running inside itself while UpdateLayout and ScrollIntoView
        /// run; the finally block clears it even if a step throws.
        /// </summary>
        private bool isSelectionChanging = false;
        protected void UpdateSelection()
        {
            if (isSelectionChanging) return;

            try
            {
                isSelectionChanging = true;
                dataObjects.Clear();

                // Hooks on the previous rows and cells are removed before the new ones are
                // collected.
                DisconnectFromOldRows();
                DisconnectFromOldCells();


                if (dataGrid.SelectedCells.Count == 0)
                {
                    selectionCanvas.Visibility = Visibility.Hidden;
                }
                else
                {
                    selectionCanvas.Visibility = Visibility.Visible;
                    startIndex = 0;
                    endIndex = 0;

                    // Brings row containers up to date before they are looked up.
                    dataGrid.UpdateLayout();
                    // Starting at int.MaxValue and 0 lets the first realized row set both ends
                    // through the min and max checks below.
                    startIndex = int.MaxValue;
                    endIndex = 0;
                    int rowCount = 0;
                    DependencyPropertyDescriptor dpdActualHeight = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty,  typeof(DataGridRow));
                    DependencyPropertyDescriptor dpdCellActualWidth = DependencyPropertyDescriptor.FromProperty(DataGridCell.ActualWidthProperty,typeof(DataGridCell));

                    int rowInd;
                    DataGridRow gridRow;
                    DataGridCell gridCell;

                    foreach (DataGridCellInfo cellInfo in dataGrid.SelectedCells)
                    {
                        rowInd = dataGrid.Items.IndexOf(cellInfo.Item);
                        if (!dataObjects.Contains(cellInfo.Item))
                        {
                            dataObjects.Add(cellInfo.Item);
                        }

                        gridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
                        // A null container means the row is not realized. Once the generator is
                        // done, scrolling the item into view makes the grid create it; an
                        // InvalidOperationException from that is ignored.
                        if (gridRow == null && dataGrid.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                        {
                            // The container is not created to the object, create it.
                            try
                            {
                                dataGrid.ScrollIntoView(cellInfo.Item);
                            }
                            catch (InvalidOperationException) { }     
                            // Now try to get the container again and it should be there.
                            gridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
                        }
                        // Each row is hooked and counted once, and only realized rows widen the
                        // range. Example: realized rows at indexes 7, 4 and 9 give startIndex 4
                        // and endIndex 9.
                        if (gridRow != null && !dataRows.Contains(gridRow))
                        {
                            if (dpdActualHeight != null)
                            {
                                dpdActualHeight.AddValueChanged(gridRow, this.SelectedRowsHeightChanged);
                            }
                            dataRows.Add(gridRow);
                            rowCount++;
                            if (rowInd < startIndex) startIndex = rowInd;
                            if (rowInd > endIndex) endIndex = rowInd;
                        }

                        // Only the first cell found for a column is kept, so each column has one
                        // width hook.
                        if (!dataCells.ContainsKey(DataGridHelper.GetColumnIndex(dataGrid, cellInfo.Column)))
                        {
                            gridCell = DataGridHelper.GetCell(dataGrid, gridRow, cellInfo.Column);
                            if (gridCell != null)
                            {
                                if (dpdCellActualWidth != null)
                                {
                                    dpdCellActualWidth.AddValueChanged(gridCell, this.SelectedCellWidthChanged);
                                }
                                dataCells.Add(DataGridHelper.GetColumnIndex(dataGrid, cellInfo.Column), gridCell);
                            }
                        }
                    }

                    // If no selected row could be realized, there is nothing to outline.
                    if (rowCount > 0)
                    {
                        UpdateSelectionBorderPosition();
                    }
                    else
                    {
                        selectionCanvas.Visibility = Visibility.Hidden;
                    }
                }
            }
            finally
            { isSelectionChanging = false; }
        }

        /// <summary>
        /// AddValueChanged keeps the handler attached until it is removed, so every hooked row is
        /// unhooked before the list is emptied; DisconnectFromOldCells does the same for cells.
        /// </summary>
        private void DisconnectFromOldRows()
        {
            DependencyPropertyDescriptor dpdActualHeight = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(DataGridRow));
            if (dpdActualHeight != null)
            {
                foreach (DataGridRow gRow in dataRows)
                {
                    dpdActualHeight.RemoveValueChanged(gRow, this.SelectedRowsHeightChanged);
                }
            }
            dataRows.Clear();
        }

        private void DisconnectFromOldCells()
        {
            DependencyPropertyDescriptor dpdActualWidth = DependencyPropertyDescriptor.FromProperty(DataGridCell.ActualWidthProperty, typeof(DataGridCell));
            if (dpdActualWidth != null)
            {
                foreach (DataGridCell gCell in dataCells.Values)
                {
                    dpdActualWidth.RemoveValueChanged(gCell, this.SelectedCellWidthChanged);
                }
            }
            dataCells.Clear();
        }

        /// <summary>
        /// Row height and cell width changes both move the outline.
        /// </summary>
        private void SelectedRowsHeightChanged(object sender, EventArgs e)
        {
            this.UpdateSelectionBorderPosition();
        }

        private void SelectedCellWidthChanged(object sender, EventArgs e)
        {
            this.UpdateSelectionBorderPosition();
        }

        /// <summary>
        /// Places the outline and the button. It returns early until both template parts are found.
        /// </summary>
        protected void UpdateSelectionBorderPosition()
        {
            if (dgScrollViewer == null || dgHeaderBorder == null || selectionCanvas.Visibility == Visibility.Collapsed) return;
            
            this.InvalidateVisual();

            double correctPosForOneRow = 0;
            // VerticalOffset is used as a row index, as with item-based scrolling. Example: offset
            // 3, startIndex 5 and 20-high rows give 40 - 1 = 39, so the rectangle's top is 40.
            double rectangleTopPosition = countRowsHeight((int)dgScrollViewer.VerticalOffset,startIndex)-1;

            // When the first selected row is above the view, the sum is empty. The outline then
            // moves 10 up and grows 10 taller, so its bottom stays put while its top lies in the
            // clipped area.
            if (startIndex < dgScrollViewer.VerticalOffset)
            {
                correctPosForOneRow = 10d; //magic number
            }

            double rectangleLeftPosition = 0;

            if (dataGrid.HeadersVisibility == DataGridHeadersVisibility.All || dataGrid.HeadersVisibility == DataGridHeadersVisibility.Row)
            {
                rectangleLeftPosition = this.dataGrid.RowHeaderActualWidth;
            }

            // Full-row selection spans the whole overlay width, starting after the row header.
            double rectangleWidth = selectionCanvas.Width;

            this.selectionRectangle.SetValue(Canvas.TopProperty, rectangleTopPosition + 1 - correctPosForOneRow);

            // For cell selection, the left edge and width come from the selected columns, shifted
            // by the horizontal scroll.
            if (this.dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                rectangleLeftPosition = CalculateLeftRectanglePosition() - dgScrollViewer.HorizontalOffset;
                rectangleWidth = CalculateRectangleWidth();
            }

            this.selectionRectangle.SetValue(Canvas.LeftProperty, rectangleLeftPosition);
            this.selectionRectangle.Width = rectangleWidth;
            // Counts from the later of startIndex and the first visible row through endIndex.
            // Example: startIndex 5, endIndex 6 and 20-high rows give 40 + 1 = 41, plus the
            // correction.
            this.selectionRectangle.Height = countRowsHeight(startIndex>dgScrollViewer.VerticalOffset?startIndex:(int)dgScrollViewer.VerticalOffset, endIndex + 1) + 1 + correctPosForOneRow;
            
            // Puts the button in the outline's bottom-right corner; its size is fixed at 18 by its
            // limits, but ActualWidth and ActualHeight read 0 before its first layout.
            this.btnDrag.SetValue(Canvas.TopProperty, rectangleTopPosition + selectionRectangle.Height - 1 - btnDrag.ActualHeight - correctPosForOneRow);
            this.btnDrag.SetValue(Canvas.LeftProperty, rectangleLeftPosition + rectangleWidth - btnDrag.ActualWidth - 1);
        }

        /// <summary>
        /// Row header width plus the widths of the columns whose DisplayIndex is below the leftmost
        /// selected one. Example: header 20, widths 50, 60, 70 and leftmost selected index 1 give
        /// 70.
        /// </summary>
        private double CalculateLeftRectanglePosition()
        {
            double rectangleLeftPosition = 0;
            if (dataGrid.HeadersVisibility == DataGridHeadersVisibility.All || dataGrid.HeadersVisibility == DataGridHeadersVisibility.Row)
            {
                rectangleLeftPosition = this.dataGrid.RowHeaderActualWidth;
            }

            if (this.dataGrid.SelectedCells.Count > 0)
            {
                int startColumnIndex = this.dataGrid.SelectedCells.Min(o => o.Column.DisplayIndex);
                rectangleLeftPosition += this.dataGrid.Columns.OrderBy(o => o.DisplayIndex).Where(o => o.DisplayIndex < startColumnIndex).Sum(o => o.ActualWidth);
            }
            return rectangleLeftPosition;
        }

        private double CalculateRectangleWidth()
        {
            // Each selected column is counted once. Example: with columns of widths 60 and 70
            // selected, the width is 130.
            return this.dataGrid.SelectedCells.Select(o => o.Column).Distinct().Sum(o => o.ActualWidth);
        }



        #region Connected to DataGrid Events


        // HOOKUP DATA GRID EVENTS AND SAVE REFERENCE TO DATA GRID
        protected void ConnectToDataGrid(DataGrid dg)
        {
            this.dataGrid = dg;

            this.dataGrid.SelectedCellsChanged+=new System.Windows.Controls.SelectedCellsChangedEventHandler(SelectedCellsChanged);
            this.dataGrid.Drop += new DragEventHandler(dataGrid_Drop);
            ConnectToVisualDataGrid();
        }

        /// <summary>
        /// Marks that a drop reached this grid; btnDrag_PreviewMouseDown reads the flag after
        /// DoDragDrop returns.
        /// </summary>
        void dataGrid_Drop(object sender, DragEventArgs e)
        {
            IsLocalDropped = true;
        }

        protected void ConnectToVisualDataGrid()
        {
            // Either part can be null before the template is applied. The scroll hook is added
            // only when the viewer is found, and ArrangeOverride calls this only while it is null.
            dgScrollViewer = VisualHelper.GetVisualChild<ScrollViewer>(dataGrid);
            dgHeaderBorder = VisualHelper.GetVisualChild<DataGridHeaderBorder>(dataGrid);
            if (dgScrollViewer != null)
                this.dgScrollViewer.ScrollChanged += new ScrollChangedEventHandler(dgScrollViewer_ScrollChanged);
        }

        /// <summary>
        /// Scrolling moves the rows under the overlay, so the outline is placed again.
        /// </summary>
        void dgScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateSelectionBorderPosition();
        }



        // REMOVE OUR CUSTOM RENDERING AND UNHOOK DATA GRID EVENTS
        protected void DisconnectFromDataGrid()
        {
            // With no grid there is nothing to undo.
            if (this.dataGrid != null)
            {
                mainCanvas.Children.Remove(this.dataGrid);
                mainCanvas.Children.Remove(selectionCanvas);
                // Removes the same handlers ConnectToDataGrid added; delegates with the same
                // target and method compare equal, so the new instances match.
                this.dataGrid.SelectedCellsChanged-=new System.Windows.Controls.SelectedCellsChangedEventHandler(SelectedCellsChanged);
                this.dataGrid.Drop -= new DragEventHandler(dataGrid_Drop);
                if (this.dgScrollViewer != null)
                {
                    this.dgScrollViewer.ScrollChanged -= new ScrollChangedEventHandler(dgScrollViewer_ScrollChanged);
                }
                // The parts found in the old grid go with it, so they are looked up again in the
                // next grid.
                this.dgScrollViewer = null;
                this.dgHeaderBorder = null;
                DisconnectFromOldRows();
                DisconnectFromOldCells();
            }
        }

        #endregion


        #endregion



    }
}
