/*
 * Shows an attached Watermark over an element through an adorner that ignores hit testing, and
 * keeps that adorner in a private attached property. Each change of the watermark, each Loaded and
 * each TextChanged of a TextBox calls Update. Update removes any old adorner, then adds a new one
 * only when a watermark is set, the element is not a TextBox with text, and an adorner layer is
 * found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ControlLibrary.TextBoxExtensions
{
    /// <summary>
    /// Attached Watermark: its content is shown over the element in an adorner, over a TextBox only
    /// while its text is empty. Null removes it.
    /// </summary>
    public static class WatermarkBehavior
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(object), typeof(WatermarkBehavior), new PropertyMetadata(null, OnWatermarkChanged));

        private static readonly DependencyProperty AdornerProperty =
            DependencyProperty.RegisterAttached("Adorner", typeof(WatermarkAdorner), typeof(WatermarkBehavior));

        public static object GetWatermark(UIElement element)
        {
            return element.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(UIElement element, object value)
        {
            element.SetValue(WatermarkProperty, value);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                // Removing before adding keeps one handler per element however often the watermark
                // changes. Loaded retries for an element that has no adorner layer yet.
                frameworkElement.Loaded -= OnElementChanged;
                frameworkElement.Loaded += OnElementChanged;
            }
            var textBox = element as TextBox;
            if (textBox != null)
            {
                // TextChanged makes the watermark come and go as the text empties or fills.
                textBox.TextChanged -= OnElementChanged;
                textBox.TextChanged += OnElementChanged;
            }
            Update(element);
        }

        private static void OnElementChanged(object sender, RoutedEventArgs e)
        {
            Update((UIElement)sender);
        }

        private static void Update(UIElement element)
        {
            var adorner = (WatermarkAdorner)element.GetValue(AdornerProperty);
            if (adorner != null)
            {
                // The layer is taken as the adorner's visual parent, so the adorner leaves the
                // layer it was added to. With no parent, only the stored reference is dropped.
                var layer = VisualTreeHelper.GetParent(adorner) as AdornerLayer;
                if (layer != null)
                    layer.Remove(adorner);
                // Frees the watermark element for the next adorner.
                adorner.Content = null;
                element.ClearValue(AdornerProperty);
            }
            object watermark = GetWatermark(element);
            var textBox = element as TextBox;
            // Typing a first letter into an empty TextBox raises TextChanged: the old adorner is
            // removed above and none is added. Deleting that letter adds one back.
            if (watermark == null || (textBox != null && !string.IsNullOrEmpty(textBox.Text)))
                return;
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (adornerLayer != null)
            {
                adorner = new WatermarkAdorner(element) { Content = watermark };
                adornerLayer.Add(adorner);
                element.SetValue(AdornerProperty, adorner);
            }
        }

        private class WatermarkAdorner : Adorner
        {
            private readonly ContentPresenter presenter = new ContentPresenter();

            public WatermarkAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                // Clicks pass through the watermark to the element underneath.
                IsHitTestVisible = false;
                AddVisualChild(presenter);
            }

            public object Content
            {
                get { return presenter.Content; }
                set { presenter.Content = value; }
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            /// <summary>
            /// The presenter is the only visual child, so every index returns it.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                return presenter;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                // Takes the adorned element's rendered size, whatever constraint comes in, so the
                // watermark covers the element's area.
                presenter.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                presenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
