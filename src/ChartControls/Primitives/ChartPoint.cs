/*
 * Draws one logical point of a chart as a filled circle and reports its coordinates when the mouse
 * comes near. Draw stores the point's screen place, and GetInfoAtPoint measures the mouse against
 * it, so hit testing follows the last drawing. A change of X or Y asks the owner to rescale; a
 * change of look asks only for a redraw.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ControlLibrary.ChartControls.Primitives
{
    /// <summary>
    /// A dot at (X, Y); the mouse near it outlines it and shows its X and Y.
    /// </summary>
    public class ChartPoint : ChartPrimitive
    {
        /// <summary>
        /// A new place changes GetLogicalRect and so can change the automatic scale, hence
        /// NeedUpdateScale rather than a plain redraw.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(ChartPoint), new PropertyMetadata(0.0, OnPlaceChanged));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(ChartPoint), new PropertyMetadata(0.0, OnPlaceChanged));

        /// <summary>
        /// Fill and PointSize change only the look, so they ask just for a redraw.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ChartPoint), new PropertyMetadata(Brushes.Blue, OnLookChanged));

        public static readonly DependencyProperty PointSizeProperty =
            DependencyProperty.Register("PointSize", typeof(double), typeof(ChartPoint), new PropertyMetadata(6.0, OnLookChanged));

        /// <summary>
        /// NaN until the first Draw. The distance to it is then NaN and the comparison with it
        /// false, so no info is reported before drawing.
        /// </summary>
        private Point screenPoint = new Point(double.NaN, double.NaN);
        private bool isMouseOverPoint;

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// The dot's diameter.
        /// </summary>
        public double PointSize
        {
            get { return (double)GetValue(PointSizeProperty); }
            set { SetValue(PointSizeProperty, value); }
        }

        private static void OnPlaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartPoint)d).OnNeedUpdateScale();
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartPoint)d).OnNeedRedraw();
        }

        public override void Draw(DrawingContext drawingContext, Point startPoint, Size chartScale, Point areaTopLeft, Size areaSize)
        {
            screenPoint = ToScreen(new Point(X, Y), startPoint, chartScale, areaTopLeft, areaSize);
            drawingContext.DrawEllipse(Fill, isMouseOverPoint ? new Pen(Brushes.Black, 1) : null, screenPoint, PointSize / 2, PointSize / 2);
        }

        public override Rect GetLogicalRect()
        {
            return new Rect(X, Y, 0, 0);
        }

        public override string GetInfoAtPoint(Point point, double tolerance)
        {
            // With PointSize 6 and tolerance 2, for example, the mouse counts as near up to 5
            // units from the centre.
            bool isNear = (point - screenPoint).Length <= PointSize / 2 + tolerance;
            SetMouseOver(isNear);
            return isNear ? string.Format(CultureInfo.CurrentCulture, "X: {0}, Y: {1}", X, Y) : null;
        }

        public override void SetMouseOverToFalse()
        {
            SetMouseOver(false);
        }

        private void SetMouseOver(bool value)
        {
            // Redraws only when the hover state actually flips, so mouse moves that stay inside or
            // outside the dot raise nothing.
            if (isMouseOverPoint != value)
            {
                isMouseOverPoint = value;
                OnNeedRedraw();
            }
        }
    }
}
