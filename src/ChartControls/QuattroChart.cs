/*
 * Draws a two-axis chart control. It works out logical bounds and tick intervals, paints both axes
 * with tick labels, grid lines and arrowheads, and then asks each visible ChartPrimitive in
 * Elements to draw itself inside the resulting plotting rectangle. Changes to scale properties, to
 * the element collection, to DataContext, or raised by the elements lead to UpdateScale, either
 * directly or after a short timer; UpdateScale then invalidates the visual so that OnRender calls
 * ReDraw. The bound and interval fields written by UpdateScale and the chartArea rectangle written
 * while drawing are the state these steps share. A freeze flag suspends both scaling and drawing
 * while initialization or element bookkeeping runs, and scale-property changes made before the
 * first render are deferred to that render.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Controls.Primitives; 
using System.Windows.Documents; 
using System.Windows.Ink; 
using System.Windows.Input; 
using System.Windows.Media; 
using System.Windows.Media.Animation; 
using System.Timers;

using ControlLibrary.ChartControls.Primitives;
using System.Collections.Specialized;
using System.Globalization;

namespace ControlLibrary.ChartControls
{
    /// <summary>
    /// A FrameworkElement with no template or visual children: all drawing happens in OnRender, and
    /// the ChartPrimitive elements are logical children that draw into the same DrawingContext.
    /// </summary>
    public class QuattroChart : FrameworkElement
    {
        /// <summary>
        /// Changing AutoScale, the multiples, the bounds, the tick counts or the intervals goes
        /// through OnNeedUpdateScale, which recomputes the bounds (debounced after the first
        /// render). The properties further down only change appearance and go through OnNeedRedraw.
        /// </summary>
        public static readonly DependencyProperty AutoScaleProperty = DependencyProperty.Register("AutoScale", typeof(bool), typeof(QuattroChart)
            , new PropertyMetadata(true, OnNeedUpdateScale));
        public static readonly DependencyProperty AutoScaleMultipleXProperty = DependencyProperty.Register("AutoScaleMultipleX", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale));
        public static readonly DependencyProperty AutoScaleMultipleYProperty = DependencyProperty.Register("AutoScaleMultipleY", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale));
        /// <summary>
        /// Bounds are nullable: null lets UpdateScale take that bound from the elements when
        /// AutoScale is on. CoerceDoubleValue turns NaN or infinity into 0.0.
        /// </summary>
        public static readonly DependencyProperty MinXProperty = DependencyProperty.Register("MinX", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        public static readonly DependencyProperty MaxXProperty = DependencyProperty.Register("MaxX", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        public static readonly DependencyProperty MinYProperty = DependencyProperty.Register("MinY", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        public static readonly DependencyProperty MaxYProperty = DependencyProperty.Register("MaxY", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        /// <summary>
        /// XTickCount and YTickCount are read only in the AutoScaleMultipleX/Y branches of
        /// UpdateScale; otherwise the tick counts come from the intervals or from earlier runs.
        /// </summary>
        public static readonly DependencyProperty XTickCountProperty = DependencyProperty.Register("XTickCount", typeof(int), typeof(QuattroChart)
            , new PropertyMetadata(5, OnNeedUpdateScale));
        public static readonly DependencyProperty YTickCountProperty = DependencyProperty.Register("YTickCount", typeof(int), typeof(QuattroChart)
            , new PropertyMetadata(5, OnNeedUpdateScale));
        /// <summary>
        /// XInterval and YInterval are used only when the matching AutoScaleMultiple is null.
        /// UpdateScale then stretches the range to a whole number of these steps.
        /// </summary>
        public static readonly DependencyProperty XIntervalProperty = DependencyProperty.Register("XInterval", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        public static readonly DependencyProperty YIntervalProperty = DependencyProperty.Register("YInterval", typeof(double?), typeof(QuattroChart)
            , new PropertyMetadata(null, OnNeedUpdateScale, CoerceDoubleValue));
        /// <summary>
        /// These sizes only change the layout of the scale, so they trigger a repaint but no
        /// rescale. TickSize is the full length of a tick mark, centred on its axis.
        /// </summary>
        public static readonly DependencyProperty TickSizeProperty = DependencyProperty.Register("TickSize", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(10.0, OnNeedRedraw, CoerceDoubleValue));
        public static readonly DependencyProperty TickTextSizeProperty = DependencyProperty.Register("TickTextSize", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(10.0, OnNeedRedraw, CoerceDoubleValue));
        public static readonly DependencyProperty TickTextMarginProperty = DependencyProperty.Register("TickTextMargin", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(2.0, OnNeedRedraw, CoerceDoubleValue));
        /// <summary>
        /// ChartMargin is kept free at the right and top edges: the largest X value and the largest
        /// Y value land that far from the edge, leaving room for the arrowheads.
        /// </summary>
        public static readonly DependencyProperty ChartMarginProperty = DependencyProperty.Register("ChartMargin", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(20.0, OnNeedRedraw, CoerceDoubleValue));
        /// <summary>
        /// ArrowLength runs along the axis back from the arrow tip; ArrowWidth runs across it.
        /// </summary>
        public static readonly DependencyProperty ArrowLengthProperty = DependencyProperty.Register("ArrowLength", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(10.0, OnNeedRedraw, CoerceDoubleValue));
        public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register("ArrowWidth", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(6.0, OnNeedRedraw, CoerceDoubleValue));
        public static readonly DependencyProperty AxisTextSizeProperty = DependencyProperty.Register("AxisTextSize", typeof(double), typeof(QuattroChart)
            , new PropertyMetadata(12.0, OnNeedRedraw, CoerceDoubleValue));
        /// <summary>
        /// Axis titles are drawn in bold at AxisTextSize; the Y title is rotated to read upward.
        /// </summary>
        public static readonly DependencyProperty XAxisTextProperty = DependencyProperty.Register("XAxisText", typeof(string), typeof(QuattroChart)
            , new PropertyMetadata("X axis", OnNeedRedraw));
        public static readonly DependencyProperty YAxisTextProperty = DependencyProperty.Register("YAxisText", typeof(string), typeof(QuattroChart)
            , new PropertyMetadata("Y axis", OnNeedRedraw));
        public static readonly DependencyProperty IsGridVisibleProperty = DependencyProperty.Register("IsGridVisible", typeof(bool), typeof(QuattroChart),
                                                                                                        new PropertyMetadata(true, OnNeedRedraw));
        /// <summary>
        /// Elements holds the primitives to draw. OnElementsChanged hooks each one and the
        /// collection's own change event, and the constructor assigns a fresh collection so every
        /// chart starts with one.
        /// </summary>
        public static readonly DependencyProperty ElementsProperty = DependencyProperty.Register("Elements", typeof(ChartPrimitivesCollection), typeof(QuattroChart),
            new PropertyMetadata(null, OnElementsChanged));
        /// <summary>
        /// Округление, знаков после запятой
        /// </summary>
        public static readonly DependencyProperty RoundbaseProperty = DependencyProperty.Register("Roundbase", typeof(int), typeof(QuattroChart), 
            new PropertyMetadata(3, OnNeedRedraw));

        /// <summary>
        /// A tooltip-like popup holding a single bordered TextBlock whose text is replaced on each
        /// Show.
        /// </summary>
        private class PopupMessage
        {
            private Popup popup;

            public PopupMessage()
                : this(Brushes.GhostWhite, Brushes.Gray)
            {
            }

            public PopupMessage(Brush background, Brush foreground)
            {
                popup = new Popup();
                // Mouse placement positions the popup relative to the pointer each time it opens.
                popup.Placement = PlacementMode.Mouse;
                Border border = new Border()
                {
                    Background = background
                    ,
                    BorderBrush = foreground
                    ,
                    BorderThickness = new Thickness(1.0)
                    ,
                    Padding = new Thickness(4.0)
                };
                TextBlock textBlock = new TextBlock()
                {
                    Background = background
                    ,
                    Foreground = foreground
                    ,
                    TextAlignment = TextAlignment.Center
                };

                border.Child = textBlock;
                popup.Child = border;
            }

            public void Show()
            {
                // Opens the popup with its text cleared.
                Show(null);
            }

            /// <summary>
            /// The TextBlock is reached through the Border built by the constructor, so popup.Child
            /// must keep that shape.
            /// </summary>
            public void Show(string message)
            {
                ((TextBlock)((Border)popup.Child).Child).Text = message;
                popup.IsOpen = true;
            }

            public void Hide()
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why UpdateScale
        /// marshals itself to the dispatcher. The 200 ms given here is replaced by 20 ms on the
        /// first UpdateScaleDelayed call.
        /// </summary>
        private Timer updateScaleTimer = new Timer(200);
        /// <summary>
        /// Set after the first ReDraw; until then, scale requests are deferred or left to that
        /// first render.
        /// </summary>
        private bool isDrawn = false;
        /// <summary>
        /// Set by OnNeedUpdateScale before the first render and read by ReDraw; every completed
        /// UpdateScale clears it.
        /// </summary>
        private bool isNeedUpdatScale = false;

        private PopupMessage popupMessage = new PopupMessage( );

        /// <summary>
        /// Written while drawing the scale. X and Y hold the point where the axes cross (Y is the X
        /// axis line, the bottom of the plot on screen), and Width/Height hold the plot extent to
        /// the right and upward.
        /// </summary>
        protected Rect chartArea = new Rect(0, 0, 0, 0);

        /// <summary>
        /// These are the effective bounds, tick counts and tick spacing computed by UpdateScale and
        /// read by the drawing code. They keep their previous values when a run has nothing new for
        /// them.
        /// </summary>
        protected double minXValue = 0;
        protected double minYValue = 100;
        protected double maxXValue = 0;
        protected double maxYValue = 100;
        /// <summary>
        /// Tick counts are doubles because UpdateScale derives them from a range divided by an
        /// interval.
        /// </summary>
        protected double xTickCountValue = 10;
        protected double yTickCountValue = 10; 
        protected double xIntervalValue = 10; 
        protected double yIntervalValue = 10; 

        /// <summary>
        /// A plain flag, not a counter: any ResumeFreeze clears it, whatever StartFreeze calls came
        /// before.
        /// </summary>
        protected bool isFreezed = false;

        public QuattroChart()
        {
            // Assigning Elements runs OnElementsChanged, which subscribes to the new collection
            // and calls UpdateScale.
            Elements = new ChartPrimitivesCollection();
            // The handler stops the timer first, so it fires once per UpdateScaleDelayed call and
            // acts as a one-shot debounce.
            updateScaleTimer.Elapsed += (sender, e) =>
                {
                    updateScaleTimer.Stop();
                    UpdateScale();
                };
        }

        #region Dependency Properties

        /// <summary>
        /// Признак учета данных, использумых для отображения диаграммы, при автоматическом расчете границ области отображения
        /// Если данное свойство false, границы отображаются в соответствии со свойствами MinX, MaxX, MinY, MaxY 
        /// </summary>
        public bool AutoScale
        {
            get
            {
                return (bool)GetValue(AutoScaleProperty);
            }
            set
            {
                SetValue(AutoScaleProperty, value);
            }
        }

        /// <summary>
        /// Множитель для значений по оси X, на который должны быть кратны верхняя и нижняя границы и интервал
        /// </summary>
        public double? AutoScaleMultipleX
        {
            get
            {
                return (double?)GetValue(AutoScaleMultipleXProperty);
            }
            set
            {
                SetValue(AutoScaleMultipleXProperty, value);
            }
        }

        /// <summary>
        /// Множитель для значений по оси Y, на который должны быть кратны верхняя и нижняя границы и интервал
        /// </summary>
        public double? AutoScaleMultipleY
        {
            get
            {
                return (double?)GetValue(AutoScaleMultipleYProperty);
            }
            set
            {
                SetValue(AutoScaleMultipleYProperty, value);
            }
        }

        /// <summary>
        /// Null leaves this bound to the elements when AutoScale is on; a value fixes it. If
        /// neither applies, UpdateScale keeps the previous bound.
        /// </summary>
        public double? MinX
        {
            get
            {
                return (double?)GetValue(MinXProperty);
            }
            set
            {
                SetValue(MinXProperty, value);
            }
        }

        public double? MaxX
        {
            get
            {
                return (double?)GetValue(MaxXProperty);
            }
            set
            {
                SetValue(MaxXProperty, value);
            }
        }

        public double? MinY
        {
            get
            {
                return (double?)GetValue(MinYProperty);
            }
            set
            {
                SetValue(MinYProperty, value);
            }
        }

        public double? MaxY
        {
            get
            {
                return (double?)GetValue(MaxYProperty);
            }
            set
            {
                SetValue(MaxYProperty, value);
            }
        }

        public int XTickCount
        {
            get
            {
                return (int)GetValue(XTickCountProperty);
            }
            set
            {
                SetValue(XTickCountProperty, value);
            }
        }

        public int YTickCount
        {
            get
            {
                return (int)GetValue(YTickCountProperty);
            }
            set
            {
                SetValue(YTickCountProperty, value);
            }
        }

        public double? XInterval
        {
            get
            {
                return (double?)GetValue(XIntervalProperty);
            }
            set
            {
                SetValue(XIntervalProperty, value);
            }
        }

        public double? YInterval
        {
            get
            {
                return (double?)GetValue(YIntervalProperty);
            }
            set
            {
                SetValue(YIntervalProperty, value);
            }
        }

        public double TickSize
        {
            get
            {
                return (double)GetValue(TickSizeProperty);
            }
            set
            {
                SetValue(TickSizeProperty, value);
            }
        }

        public double TickTextSize
        {
            get
            {
                return (double)GetValue(TickTextSizeProperty);
            }
            set
            {
                SetValue(TickTextSizeProperty, value);
            }
        }

        public double TickTextMargin
        {
            get
            {
                return (double)GetValue(TickTextMarginProperty);
            }
            set
            {
                SetValue(TickTextMarginProperty, value);
            }
        }

        public double ChartMargin
        {
            get
            {
                return (double)GetValue(ChartMarginProperty);
            }
            set
            {
                SetValue(ChartMarginProperty, value);
            }
        }

        public double ArrowLength
        {
            get
            {
                return (double)GetValue(ArrowLengthProperty);
            }
            set
            {
                SetValue(ArrowLengthProperty, value);
            }
        }

        public double ArrowWidth
        {
            get
            {
                return (double)GetValue(ArrowWidthProperty);
            }
            set
            {
                SetValue(ArrowWidthProperty, value);
            }
        }

        public double AxisTextSize
        {
            get
            {
                return (double)GetValue(AxisTextSizeProperty);
            }
            set
            {
                SetValue(AxisTextSizeProperty, value);
            }
        }

        public string XAxisText
        {
            get
            {
                return (string)GetValue(XAxisTextProperty);
            }
            set
            {
                SetValue(XAxisTextProperty, value);
            }
        }

        public string YAxisText
        {
            get
            {
                return (string)GetValue(YAxisTextProperty);
            }
            set
            {
                SetValue(YAxisTextProperty, value);
            }
        }

        public bool IsGridVisible
        {
            get
            {
                return (bool)GetValue(IsGridVisibleProperty);
            }
            set
            {
                SetValue(IsGridVisibleProperty, value);
            }
        }

        public ChartPrimitivesCollection Elements
        {
            get
            {
                return (ChartPrimitivesCollection)GetValue(ElementsProperty);
            }
            set
            {
                SetValue(ElementsProperty, value);
            }
        }


        /// <summary>
        /// Number of decimal digits that Math.Round keeps for tick values, tick labels and element
        /// bounds; with 3, 0.30000000000000004 becomes 0.3.
        /// </summary>
        public int Roundbase
        {
            get
            {
                return (int)GetValue(RoundbaseProperty);
            }
            set
            {
                SetValue(RoundbaseProperty, value);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// All drawing happens here; InvalidateVisual elsewhere leads back to this call.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            ReDraw(drawingContext);
        }

        /// <summary>
        /// Freezes the chart between BeginInit and EndInit, so UpdateScale and ReDraw return early
        /// while properties are being set.
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            StartFreeze();
        }

        /// <summary>
        /// EndInit clears the freeze but does not rescale by itself; the first render runs
        /// UpdateScale because isDrawn is still false.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            ResumeFreeze();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // ChartPoint elements go first so their texts head the popup message. Only exact
            // ChartPoint type matches count here, not subclasses.
            List<ChartPrimitive> optimizedOrder = new List<ChartPrimitive>();
            optimizedOrder.AddRange(Elements.Where(o => o.GetType() == typeof(ChartPoint)));
            optimizedOrder.AddRange(Elements.Where(o => o.GetType() != typeof(ChartPoint)));

            // Hiding first and reopening below makes the mouse-placed popup reappear at the
            // current pointer; it stays closed when no element reports anything.
            popupMessage.Hide();
            string message = string.Empty;
            string imsg;
            foreach (var element in optimizedOrder)
            {
                if (element.Visibility == System.Windows.Visibility.Visible)
                {
                    // The position is taken in this control's coordinates, the same space the
                    // elements were drawn in. A null answer from an element is skipped.
                    imsg = element.GetInfoAtPoint(e.GetPosition(this), 3);
                    // Texts are joined with newlines, one per element that answered.
                    if (imsg != null)
                        message += message == string.Empty ? imsg : Environment.NewLine + imsg;
                }
            }
            if (message != string.Empty)
                popupMessage.Show(message);

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears hover state on every element, hidden ones included, and closes the popup.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            popupMessage.Hide();
            foreach (ChartPrimitive point in Elements)
                point.SetMouseOverToFalse();
            base.OnMouseLeave(e);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// All chart text uses the "System" font family in black, laid out for the current culture;
        /// bold is used for the axis titles.
        /// </summary>
        protected FormattedText GetScaleText(string text, double size, bool bold)
        {
            return new FormattedText(
                                text
                                ,
                                System.Globalization.CultureInfo.CurrentCulture
                                ,
                                FlowDirection.LeftToRight
                                ,
                                new Typeface(new FontFamily("System"), FontStyles.Normal, bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal)
                                ,
                                size
                                ,
                                Brushes.Black);
        }

        protected FormattedText GetScaleText(string text, double size)
        {
            return GetScaleText(text, size, false);
        }

        /// <summary>
        /// Draws the X axis in two passes. The label pass measures the tallest tick label, which
        /// fixes where the axis line goes, and only then are tick marks and grid lines drawn at
        /// that height. leftMargin is the Y axis position from DrawYAxis, and bottomMargin is the
        /// space kept under the labels for the axis title.
        /// </summary>
        protected void DrawXAxis(DrawingContext drawingContext, double leftMargin, double bottomMargin)
        {
            // When the range is empty or inverted, nothing is drawn and chartArea.Y keeps its
            // value from DrawYAxis.
            if (maxXValue > minXValue)
            {
                double xValueTemp = minXValue;
                double xCoor = leftMargin;
                // Pixels per logical unit: minXValue maps to leftMargin and maxXValue to
                // ActualWidth - ChartMargin. For example, width 420, ChartMargin 20, leftMargin 40
                // and range 0..10 give 36, so the value 5 lands at x 220.
                double divX = (ActualWidth - ChartMargin - leftMargin) / (maxXValue - minXValue);
                double yCoor = ActualHeight - bottomMargin;
                double maxTickHeight = 0;
                FormattedText tickText;

                // Ticks run from minXValue in xIntervalValue steps while not past maxXValue, so
                // the last tick falls short of maxXValue when the range is not a whole number of
                // steps.
                while (xValueTemp <= maxXValue)
                {
                    tickText = GetScaleText(xValueTemp.ToString(), TickTextSize);
                    // Each label is centred on its tick, with its bottom at ActualHeight -
                    // bottomMargin.
                    drawingContext.DrawText(tickText, new Point(xCoor - tickText.Width / 2, yCoor - tickText.Height));
                    if (maxTickHeight < tickText.Height)
                        maxTickHeight = tickText.Height;
                    // Rounding each sum to Roundbase digits stops repeated additions such as 0.1 +
                    // 0.2 from drifting, so the comparison with maxXValue still admits the last
                    // tick.
                    xValueTemp = Math.Round(xValueTemp + xIntervalValue, Roundbase);
                    xCoor = divX * (xValueTemp - minXValue) + leftMargin;
                }

                // The axis line sits above the tallest label by TickTextMargin plus half a tick,
                // so the lower half of each tick ends just above the labels.
                chartArea.Y = ActualHeight - bottomMargin - maxTickHeight - TickTextMargin - TickSize / 2;


                xValueTemp = minXValue;
                xCoor = leftMargin;
                chartArea.X = leftMargin;
                double yCoor1 = chartArea.Y + TickSize / 2;
                // Tick marks span TickSize centred on the axis: yCoor1 is below it and yCoor2
                // above it.
                double yCoor2 = yCoor1 - TickSize;
                while (xValueTemp <= maxXValue)
                {
                    drawingContext.DrawLine(
                        new Pen(Brushes.Black, 1.0)
                        ,
                        new Point(xCoor, yCoor1)
                        ,
                        new Point(xCoor, yCoor2)
                        );
                    // The grid line at minXValue is skipped because the Y axis is drawn there; the
                    // other grid lines run up to ChartMargin from the top.
                    if (IsGridVisible && xValueTemp > minXValue)
                    {
                        drawingContext.DrawLine(
                            new Pen(Brushes.LightGray, 1.0)
                            ,
                            new Point(xCoor, yCoor2)
                            ,
                            new Point(xCoor, ChartMargin)
                            );
                    }
                    xValueTemp = Math.Round(xValueTemp + xIntervalValue, Roundbase);
                    xCoor = divX * (xValueTemp - minXValue) + leftMargin;
                }

                // The axis line continues past the last tick to the right edge, where the arrow
                // tip is.
                Point endpoint = new Point(ActualWidth, chartArea.Y);
                drawingContext.DrawLine(
                    new Pen(Brushes.Black, 1.0)
                    ,
                    new Point(leftMargin, chartArea.Y)
                    ,
                    endpoint
                    );
                // A closed, filled triangle: its tip is at the right edge, and its base is
                // ArrowLength back and ArrowWidth tall.
                PathFigure figure = new PathFigure(
                    endpoint, //first point
                    new List<PathSegment> //another points
                        {
                            new LineSegment(
                                new Point(endpoint.X - ArrowLength, endpoint.Y + ArrowWidth / 2),
                                true),
                            new LineSegment(
                                new Point(endpoint.X - ArrowLength, endpoint.Y - ArrowWidth / 2),
                                true)
                        },
                    true);
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                drawingContext.DrawGeometry(Brushes.Black, new Pen(Brushes.Black, 1.0), geometry);
            }
        }

        /// <summary>
        /// Mirrors DrawXAxis. Labels are drawn first against leftMargin to find the widest one,
        /// which fixes chartArea.X, the x of the Y axis line; ticks and horizontal grid lines
        /// follow. bottomMargin is where the X axis is expected to lie, so minYValue maps to
        /// ActualHeight - bottomMargin and maxYValue to ChartMargin from the top.
        /// </summary>
        protected void DrawYAxis(DrawingContext drawingContext, double leftMargin, double bottomMargin)
        {
            if (maxYValue > minYValue)
            {
                double maxTickText = 0;
                double yValueTemp = minYValue;
                double currCol = ActualHeight - bottomMargin;
                double yCoor = currCol;
                // Pixels per logical unit upward. For example, height 300, ChartMargin 20,
                // bottomMargin 40 and range 0..100 give 2.4, so 50 is drawn at y 260 - 120 = 140.
                double divY = (ActualHeight - ChartMargin - bottomMargin) / (maxYValue - minYValue);
                double xCoor = leftMargin;
                FormattedText tickText;

                // Tick labels and marks are skipped for an infinite maximum; the axis line and
                // arrow are still drawn.
                if (maxYValue < double.PositiveInfinity)
                {
                    // Both sides are rounded to Roundbase digits before comparing, because
                    // yValueTemp is accumulated unrounded; with Roundbase 3, 0.30000000000000004
                    // counts as 0.3 and the top tick is kept.
                    while (Math.Round(yValueTemp, Roundbase) <= Math.Round(maxYValue, Roundbase))
                    {
                        tickText = GetScaleText(Math.Round(yValueTemp, Roundbase).ToString(), TickTextSize);
                        // Labels start at leftMargin and are centred vertically on their tick.
                        drawingContext.DrawText(tickText, new Point(xCoor, yCoor - tickText.Height / 2));
                        if (maxTickText < tickText.Width)
                            maxTickText = tickText.Width;
                        yValueTemp += yIntervalValue;
                        yCoor = currCol - divY * (Math.Round(yValueTemp, Roundbase) - minYValue);
                    }
                }

                // The Y axis sits to the right of the widest label by TickTextMargin plus half a
                // tick.
                chartArea.X = leftMargin + maxTickText + TickTextMargin + TickSize / 2;

                yValueTemp = minYValue;
                yCoor = ActualHeight - bottomMargin;
                // Temporary value: DrawXAxis later overwrites chartArea.Y with the measured height
                // of the X axis.
                chartArea.Y = yCoor;
                double xCoor1 = chartArea.X + TickSize / 2;
                double xCoor2 = xCoor1 - TickSize;
                if (maxYValue < double.PositiveInfinity)
                {
                    while (Math.Round(yValueTemp, Roundbase) <= Math.Round(maxYValue, Roundbase))
                    {
                        drawingContext.DrawLine(
                            new Pen(Brushes.Black, 1.0)
                            ,
                            new Point(xCoor1, yCoor)
                            ,
                            new Point(xCoor2, yCoor)
                            );
                        // No grid line is drawn at minYValue, where the X axis lies; the others
                        // run to ActualWidth - ChartMargin.
                        if (IsGridVisible && yValueTemp > minYValue)
                        {
                            drawingContext.DrawLine(
                                new Pen(Brushes.LightGray, 1.0)
                                ,
                                new Point(xCoor1, yCoor)
                                ,
                                new Point(ActualWidth - ChartMargin, yCoor)
                                );
                        }
                        yValueTemp += yIntervalValue;
                        yCoor = currCol - divY * (Math.Round(yValueTemp, Roundbase) - minYValue);
                    }
                }

                // The line runs from the expected X axis height to the top edge, where the arrow
                // tip is.
                Point endpoint = new Point(chartArea.X, 0);
                drawingContext.DrawLine(
                    new Pen(Brushes.Black, 1.0)
                    ,
                    new Point(chartArea.X, ActualHeight - bottomMargin)
                    ,
                    endpoint
                    );
                PathFigure figure = new PathFigure(
                    endpoint, //first point
                    new List<PathSegment> //another points
                        {
                            new LineSegment(
                                new Point(endpoint.X + ArrowWidth / 2, endpoint.Y + ArrowLength),
                                true),
                            new LineSegment(
                                new Point(endpoint.X - ArrowWidth / 2, endpoint.Y + ArrowLength),
                                true)
                        },
                    true);
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                drawingContext.DrawGeometry(Brushes.Black, new Pen(Brushes.Black, 1.0), geometry);
            }
        }

        /// <summary>
        /// Lays out the scale from the outside in: the X title at the bottom, the rotated Y title
        /// at the left, then the Y axis, whose position feeds the X axis, and finally the size of
        /// chartArea. The order matters because each step reads margins or chartArea fields that
        /// the previous one wrote.
        /// </summary>
        protected void DrawScale(DrawingContext drawingContext)
        {
            double xScale = 0;
            double yScale = 0;
            FormattedText xAxisText = GetScaleText(XAxisText, AxisTextSize, true);
            FormattedText yAxisText = GetScaleText(YAxisText, AxisTextSize, true);

            // The X title is centred horizontally on the bottom edge, and its height becomes the
            // bottom margin for the X tick labels.
            drawingContext.DrawText(xAxisText, new Point((ActualWidth - xAxisText.Width) / 2, ActualHeight - xAxisText.Height));
            xScale += xAxisText.Height;

            // The Y title geometry starts at x 0, y (H + w)/2 and is turned 270 degrees about that
            // point. It therefore reads upward, spans y (H - w)/2 to (H + w)/2 centred on the left
            // edge, and its height becomes the left margin.
            Geometry geomY = yAxisText.BuildGeometry(new Point(0, (ActualHeight - yAxisText.Width) / 2 + yAxisText.Width));
            geomY.Transform = new RotateTransform(270, 0, (ActualHeight - yAxisText.Width) / 2 + yAxisText.Width);
            drawingContext.DrawGeometry(Brushes.Black, null, geomY);
            yScale += yAxisText.Height;

            // The X axis position is not known yet, so the Y axis gets an estimate: the title,
            // then one tick label as tall as "0", the label margin and half a tick.
            FormattedText zeroText = GetScaleText("0", TickTextSize);
            DrawYAxis(drawingContext, yScale, xScale + zeroText.Height + TickTextMargin + TickSize / 2);
            // chartArea.X, just set by DrawYAxis, is the left end of the X axis.
            DrawXAxis(drawingContext, chartArea.X, xScale);

            // Width and height are measured right and up from the axis crossing, less ChartMargin,
            // and clamped at zero when the control is too small to fit the scale.
            double chartAreaWidth = ActualWidth - chartArea.X - ChartMargin;
            double chartAreaHeight = chartArea.Y - ChartMargin;
            chartArea.Width = chartAreaWidth >= 0 ? chartAreaWidth : 0;
            chartArea.Height = chartAreaHeight >= 0 ? chartAreaHeight : 0;
        }

        #endregion

        /// <summary>
        /// Restarting the timer on every call debounces bursts: a series of changes less than 20 ms
        /// apart ends in one UpdateScale, 20 ms after the last.
        /// </summary>
        private void UpdateScaleDelayed()
        {
            updateScaleTimer.Stop();
            updateScaleTimer.Interval = 20;
            updateScaleTimer.Start();
        }

        /// <summary>
        /// While frozen, the DrawingContext gets nothing. The first render, and any render after a
        /// deferred scale change, recomputes the scale first; then the scale is drawn, which fills
        /// chartArea, and only then the visible elements.
        /// </summary>
        private void ReDraw(DrawingContext drawingContext)
        {
            if (isFreezed)
                return;
            if ((!isDrawn) || (isNeedUpdatScale))
                UpdateScale();
            isDrawn = true;
            DrawScale(drawingContext);
            // Elements get the logical origin (minXValue, minYValue) and the logical extent,
            // clamped at zero, plus the screen origin and size from chartArea. chartArea.TopLeft
            // here is the axis crossing, the lower-left corner of the plot on screen, because
            // chartArea.Y holds the X axis line.
            Point startPoint = new Point(minXValue, minYValue);
            Size chartScale = new Size(maxXValue - minXValue > 0 ? maxXValue - minXValue : 0, maxYValue - minYValue > 0 ? maxYValue - minYValue : 0);
            foreach (ChartPrimitive element in Elements)
            {
                if (element.Visibility == System.Windows.Visibility.Visible)
                {
                    element.Draw(drawingContext, startPoint, chartScale, chartArea.TopLeft, chartArea.Size);
                }
            }
        }

        /// <summary>
        /// Applied to the nullable bounds and intervals and to the double sizes: null passes
        /// through, NaN and either infinity become 0.0, and anything else is kept. For example,
        /// MaxX = double.PositiveInfinity is stored as 0.0.
        /// </summary>
        public static object CoerceDoubleValue(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                if ((Double.IsInfinity((double)baseValue)) || (Double.IsNaN((double)baseValue)))
                {
                    return 0.0;
                }
                else
                    return baseValue;
            }
            else
                return null;
        }

        /// <summary>
        /// The static callbacks forward to the instance; they are registered only on QuattroChart
        /// properties, so the cast holds.
        /// </summary>
        protected static void OnNeedRedraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((QuattroChart)d).OnNeedRedraw(e);
        }

        /// <summary>
        /// Before the first render there is nothing to repaint, and the first render reads the
        /// current values anyway.
        /// </summary>
        protected void OnNeedRedraw(DependencyPropertyChangedEventArgs e)
        {
            if (isDrawn) InvalidateVisual();
        }

        protected static void OnNeedUpdateScale(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((QuattroChart)d).OnNeedUpdateScale(e);
        }

        /// <summary>
        /// After the first render, scale changes are debounced through the timer; before it, they
        /// only set isNeedUpdatScale, which ReDraw checks.
        /// </summary>
        protected void OnNeedUpdateScale(DependencyPropertyChangedEventArgs e)
        {
            if (isDrawn)
            {
                UpdateScaleDelayed();
            }
            else
            {
                isNeedUpdatScale = true;
            }
        }

        protected static void OnElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((QuattroChart)d).OnElementsChanged(e);
        }

        /// <summary>
        /// Moves every hook from the old collection to the new one: logical parent, DataContext,
        /// the two element events and the collection's CollectionChanged. Removing handlers with
        /// freshly made delegates works because delegates compare by target and method. StartFreeze
        /// makes any UpdateScale or render reached during the swap return early; the scale is then
        /// recomputed right away rather than through the timer.
        /// </summary>
        protected void OnElementsChanged(DependencyPropertyChangedEventArgs e)
        {
            StartFreeze();

            if (e.OldValue != null)
            {
                foreach (ChartPrimitive element in ((ChartPrimitivesCollection)e.OldValue))
                {
                    RemoveLogicalChild(element);
                    element.DataContext = null;
                    element.NeedRedraw -= new EventHandler(Element_NeedRedraw);
                    element.NeedUpdateScale -= new EventHandler(Element_NeedUpdateScale);
                }
                ((ChartPrimitivesCollection)e.OldValue).CollectionChanged -= new NotifyCollectionChangedEventHandler(Elements_CollectionChanged);
            }
            if (e.NewValue != null)
            {
                foreach (ChartPrimitive element in ((ChartPrimitivesCollection)e.NewValue))
                {
                    AddLogicalChild(element);
                    // Elements get this chart's DataContext explicitly, and OnPropertyChanged
                    // keeps it in step later.
                    element.DataContext = DataContext;
                    element.NeedRedraw += new EventHandler(Element_NeedRedraw);
                    element.NeedUpdateScale += new EventHandler(Element_NeedUpdateScale);
                }
                ((ChartPrimitivesCollection)e.NewValue).CollectionChanged += new NotifyCollectionChangedEventHandler(Elements_CollectionChanged);
            }
            ResumeFreeze();
            UpdateScale();
        }

        /// <summary>
        /// Keeps the hooks in step with the collection and then rescales at once; adding one
        /// element, for example, hooks only that element.
        /// </summary>
        private void Elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            StartFreeze();
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null)
                    {
                        foreach (ChartPrimitive element in e.NewItems)
                        {
                            AddLogicalChild(element);
                            element.DataContext = DataContext;
                            element.NeedRedraw += new EventHandler(Element_NeedRedraw);
                            element.NeedUpdateScale += new EventHandler(Element_NeedUpdateScale);
                        }
                    }
                    // A replaced element is let go of as a removed one is.
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                        goto case System.Collections.Specialized.NotifyCollectionChangedAction.Remove;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Reset detaches only what OldItems carries; when it is null, nothing is
                    // unhooked here.
                    if (e.OldItems != null)
                    {
                        foreach (ChartPrimitive element in e.OldItems)
                        {
                            RemoveLogicalChild(element);
                            element.DataContext = null;
                            element.NeedRedraw -= new EventHandler(Element_NeedRedraw);
                            element.NeedUpdateScale -= new EventHandler(Element_NeedUpdateScale);
                        }
                    }
                    break;
                // Move changes only the order, which sets the drawing order but leaves the hooks
                // as they are; the UpdateScale below still runs.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                default:
                    // Any other action value is rejected.
                    throw new ArgumentOutOfRangeException();
            }
            ResumeFreeze();
            UpdateScale();
        }

        /// <summary>
        /// Ignored before the first render, which runs UpdateScale anyway because isDrawn is false.
        /// </summary>
        private void Element_NeedUpdateScale(object sender, EventArgs e)
        {
            if (isDrawn)  UpdateScaleDelayed();
        }

        /// <summary>
        /// Repaint requests are not debounced and need no rescale.
        /// </summary>
        private void Element_NeedRedraw(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Sets the flag that ReDraw and UpdateScale check before doing any work.
        /// </summary>
        public virtual void StartFreeze()
        {
            isFreezed = true;
        }

        /// <summary>
        /// Clears the flag outright, however many StartFreeze calls came before; it does not redraw
        /// or rescale by itself.
        /// </summary>
        public virtual void ResumeFreeze()
        {
            isFreezed = false;
        }

        /// <summary>
        /// Only DataContext is handled here. It is copied to every element, since the elements get
        /// their DataContext set directly, and the scale is then recomputed at once.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                StartFreeze();
                foreach (ChartPrimitive element in Elements)
                {
                    element.DataContext = e.NewValue;
                }
                ResumeFreeze();
                UpdateScale();
            }
        }

        /// <summary>
        /// Recomputes minXValue through maxYValue, the tick counts and the intervals from the bound
        /// properties, the elements and the multiple or interval settings, then invalidates the
        /// visual after the first render. It runs on the dispatcher thread, because the timer calls
        /// it from a pool thread, and it freezes the chart while working so that nested UpdateScale
        /// or ReDraw calls return early.
        /// </summary>
        protected void UpdateScale()
        {
            // Invoke is synchronous, so a timer-thread caller waits for the run on the dispatcher
            // thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(UpdateScale));
                return;
            }

            // Returns with no effect while frozen; isNeedUpdatScale stays as it was.
            if (isFreezed)
                return;

            StartFreeze();
            // AutoScale only decides whether the elements widen the bounds; the bounds given in
            // MinX, MaxX, MinY and MaxY and the intervals are worked out either way.
            {
                Rect elementRect;
                double? elementMinX = null;
                double? elementMinY = null;
                double? elementMaxX = null;
                double? elementMaxY = null;
                double tmpElementMinX;
                double tmpElementMinY;
                double tmpElementMaxX;
                double tmpElementMaxY;
                // Element bounds are gathered only when AutoScale is on and at least one bound
                // property is null, and only for the null ones. Hidden elements and those whose
                // IsInfluenceOnScale is false are skipped.
                if (AutoScale && (MinX == null || MinY == null || MaxX == null || MaxY == null))
                {
                    foreach (ChartPrimitive element in Elements)
                    {
                        if (element.Visibility == System.Windows.Visibility.Visible && element.IsInfluenceOnScale())
                        {
                            // GetLogicalRect supplies X/Y as minima and X+Width, Y+Height as
                            // maxima. Infinite edges are ignored, so an element unbounded on one
                            // side still limits the others.
                            elementRect = element.GetLogicalRect();
                            if ((MinX == null) && (!double.IsInfinity(elementRect.X)) && ((!elementMinX.HasValue) || (elementRect.X < (double)elementMinX)))
                            {
                                elementMinX = elementRect.X;
                            }
                            if ((MinY == null) && (!double.IsInfinity(elementRect.Y)) && ((!elementMinY.HasValue) || (elementRect.Y < (double)elementMinY)))
                            {
                                elementMinY = elementRect.Y;
                            }
                            if ((MaxX == null) && (!double.IsInfinity(elementRect.X + elementRect.Width)) && ((!elementMaxX.HasValue) || ((elementRect.X + elementRect.Width) > (double)elementMaxX)))
                            {
                                elementMaxX = elementRect.X + elementRect.Width;
                            }
                            if ((MaxY == null) && (!double.IsInfinity(elementRect.Y + elementRect.Height)) && ((!elementMaxY.HasValue) || ((elementRect.Y + elementRect.Height) > (double)elementMaxY)))
                            {
                                elementMaxY = elementRect.Y + elementRect.Height;
                            }
                        }
                    }
                }
                // Element minima are rounded to Roundbase digits; if that rounded up, a fixed 0.01
                // is taken off so the bound stays below the data. For example, 1.23456 with
                // Roundbase 3 rounds to 1.235, which is above it, so the bound becomes 1.225.
                // Without an element value the property is used, and without either the previous
                // minXValue stays.
                if (elementMinX.HasValue)
                {
                    tmpElementMinX = Math.Round((double)elementMinX, Roundbase);
                    if (tmpElementMinX > (double)elementMinX)
                        minXValue = (tmpElementMinX * 100 - 1) / 100;
                    else
                        minXValue = tmpElementMinX;
                }
                else
                    if (MinX != null)
                        minXValue = (double)MinX;
                if (elementMinY.HasValue)
                {
                    tmpElementMinY = Math.Round((double)elementMinY, Roundbase);
                    if (tmpElementMinY > (double)elementMinY)
                        minYValue = (tmpElementMinY * 100 - 1) / 100;
                    else
                        minYValue = tmpElementMinY;
                }
                else
                    if (MinY != null)
                        minYValue = (double)MinY;
                // Maxima mirror this: 7.8912 rounds down to 7.891, so the bound becomes 7.901.
                if (elementMaxX.HasValue)
                {
                    tmpElementMaxX = Math.Round((double)elementMaxX, Roundbase);
                    if (tmpElementMaxX < (double)elementMaxX)
                        maxXValue = (tmpElementMaxX * 100 + 1) / 100;
                    else
                        maxXValue = tmpElementMaxX;
                }
                else
                    if (MaxX != null)
                        maxXValue = (double)MaxX;
                if (elementMaxY.HasValue)
                {
                    tmpElementMaxY = Math.Round((double)elementMaxY, Roundbase);
                    if (tmpElementMaxY < (double)elementMaxY)
                        maxYValue = (tmpElementMaxY * 100 + 1) / 100;
                    else
                        maxYValue = tmpElementMaxY;
                }
                else
                    if (MaxY != null)
                        maxYValue = (double)MaxY;
                // With a multiple m, min is cut down to a multiple of m and max raised to one. If
                // range/XTickCount is not a multiple of m, the step becomes m itself and the range
                // is rebuilt from it. For example, 0..23 with m 5 and XTickCount 4: max is 25,
                // 6.25 leaves 1.25, so the step is 5, the count is Math.Round(25/5)+1 = 6 and max
                // is 30. When the step is already a multiple, xTickCountValue keeps its earlier
                // value.
                if (AutoScaleMultipleX != null)
                {
                    double xMod;
                    minXValue -= minXValue % (double)AutoScaleMultipleX;
                    xMod = maxXValue % (double)AutoScaleMultipleX;
                    if (xMod > 0)
                    {
                        maxXValue += (double)AutoScaleMultipleX - xMod;
                    }
                    xMod = (maxXValue - minXValue) / XTickCount;
                    xMod = xMod % (double)AutoScaleMultipleX;
                    if (xMod > 0)
                    {
                        xMod += (double)AutoScaleMultipleX - xMod;
                        xTickCountValue = Math.Round((maxXValue - minXValue) / xMod) + 1;
                        maxXValue = minXValue + xTickCountValue * xMod;
                    }
                }
                else
                {
                    // The count is range/XInterval rounded up, and the range is stretched to that
                    // many steps. max moves up, or min moves down when MaxX is set, so a given
                    // maximum stays. For example, 0..23 with XInterval 5 gives count 5 and max 25;
                    // with MaxX 23, min becomes -2 instead. With neither a multiple nor an
                    // interval, the count keeps its previous value.
                    if (XInterval != null)
                    {
                        if ((maxXValue - minXValue) % (double)XInterval == 0)
                            xTickCountValue = (maxXValue - minXValue) / (double)XInterval;
                        else
                            xTickCountValue = (int)((maxXValue - minXValue) / (double)XInterval) + 1;
                        if (MaxX != null)
                            minXValue = maxXValue - xTickCountValue * (double)XInterval;
                        else
                            maxXValue = minXValue + xTickCountValue * (double)XInterval;
                    }
                }

                // Same as X, except that the count is range/step truncated with no +1, so max is
                // never pushed past its rounded-up value. For example, 0..23 with m 5 and
                // YTickCount 4 gives max 25, step 5, count 5 and max 25.
                if (AutoScaleMultipleY != null)
                {
                    double yMod;
                    minYValue -= minYValue % (double)AutoScaleMultipleY;
                    yMod = maxYValue % (double)AutoScaleMultipleY;
                    if (yMod > 0)
                    {
                        maxYValue += (double)AutoScaleMultipleY - yMod;
                    }
                    yMod = (maxYValue - minYValue) / YTickCount;
                    yMod = yMod % (double)AutoScaleMultipleY;
                    if (yMod > 0)
                    {
                        yMod += (double)AutoScaleMultipleY - yMod;
                        yTickCountValue = (int)((maxYValue - minYValue) / yMod);
                        maxYValue = minYValue + yTickCountValue * yMod;
                    }
                }
                else
                {
                    // Same stretching as for X, with MaxY deciding whether min or max moves.
                    if (YInterval != null)
                    {
                        if ((maxYValue - minYValue) % (double)YInterval == 0)
                            yTickCountValue = (maxYValue - minYValue) / (double)YInterval;
                        else
                            yTickCountValue = (int)((maxYValue - minYValue) / (double)YInterval) + 1;
                        if (MaxY != null)
                            minYValue = maxYValue - yTickCountValue * (double)YInterval;
                        else
                            maxYValue = minYValue + yTickCountValue * (double)YInterval;
                    }
                }

                // yIntervalValue is kept unrounded. If it rounds to zero at Roundbase digits, it
                // becomes 0.01 and the range is widened by half of count*0.01 on each side; for
                // example, minY = maxY = 5 with count 10 gives bounds 4.95..5.05.
                yIntervalValue = (maxYValue - minYValue) / yTickCountValue;
                if (Math.Round(yIntervalValue, Roundbase) == 0)
                {
                    yIntervalValue = 0.01;
                    maxYValue += yTickCountValue * yIntervalValue / 2;
                    minYValue -= yTickCountValue * yIntervalValue / 2;
                }

                // The X interval is rounded to Roundbase digits before the zero check, so the 0.01
                // fallback also catches any step below that resolution, such as 0.0004 with
                // Roundbase 3.
                xIntervalValue = Math.Round((maxXValue - minXValue) / xTickCountValue, Roundbase);
                if (xIntervalValue == 0)
                {
                    xIntervalValue = 0.01;
                    maxXValue += xTickCountValue * xIntervalValue / 2;
                    minXValue -= xTickCountValue * xIntervalValue / 2;
                }
            }
            // Clears the freeze and the deferred flag, then repaints only if the control has
            // rendered before, since the first render calls this method itself.
            ResumeFreeze();
            isNeedUpdatScale = false;

            if (isDrawn)
                InvalidateVisual();
        }

    }
}
