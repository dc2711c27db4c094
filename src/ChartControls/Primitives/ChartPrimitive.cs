using System;
using System.Windows;
using System.Windows.Media;

namespace ControlLibrary.ChartControls.Primitives
{
    /// <summary>
    /// An element of a QuattroChart, placed in the chart's logical coordinates. It raises
    /// NeedRedraw when its look changes and NeedUpdateScale when its place does.
    /// </summary>
    public abstract class ChartPrimitive : FrameworkElement
    {
        public event EventHandler NeedRedraw;

        public event EventHandler NeedUpdateScale;

        /// <summary>
        /// Draws the element into the plot area: logical startPoint (the minimum X and Y) is at the
        /// left of areaTopLeft, whose Y is the bottom of the plot, and logical Y grows upward over
        /// areaSize.Height; chartScale is the logical width and height of the area.
        /// </summary>
        public abstract void Draw(DrawingContext drawingContext, Point startPoint, Size chartScale, Point areaTopLeft, Size areaSize);

        /// <summary>
        /// The logical area the element covers.
        /// </summary>
        public abstract Rect GetLogicalRect();

        /// <summary>
        /// The text to show for a point of the chart (in its own coordinates), or null when the
        /// element is not within tolerance of it.
        /// </summary>
        public abstract string GetInfoAtPoint(Point point, double tolerance);

        /// <summary>
        /// Whether the automatic scale takes in the element.
        /// </summary>
        public virtual bool IsInfluenceOnScale()
        {
            return true;
        }

        public virtual void SetMouseOverToFalse()
        {
        }

        /// <summary>
        /// The place of a logical point in the chart's own coordinates.
        /// </summary>
        protected static Point ToScreen(Point logical, Point startPoint, Size chartScale, Point areaTopLeft, Size areaSize)
        {
            double x = chartScale.Width > 0 ? (logical.X - startPoint.X) / chartScale.Width * areaSize.Width : 0;
            double y = chartScale.Height > 0 ? (logical.Y - startPoint.Y) / chartScale.Height * areaSize.Height : 0;
            return new Point(areaTopLeft.X + x, areaTopLeft.Y - y);
        }

        protected void OnNeedRedraw()
        {
            if (NeedRedraw != null)
                NeedRedraw(this, EventArgs.Empty);
        }

        protected void OnNeedUpdateScale()
        {
            if (NeedUpdateScale != null)
                NeedUpdateScale(this, EventArgs.Empty);
        }
    }
}
