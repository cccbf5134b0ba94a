using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A "new" mark on an element (the red dot that the chart group's new indicator buttons, the strategy
    /// helper's recommended-strategy button and the danmaku borders carry): two attached properties.
    /// IsShowAdorner shows the mark at the element's top right corner;
    /// HasAdorner set to false takes it off whatever IsShowAdorner says (the callers set both
    /// together, or only IsShowAdorner). An element not yet in a window gets it once loaded.
    /// </summary>
    public static class AdornerHelper
    {
        public static readonly DependencyProperty HasAdornerProperty = DependencyProperty.RegisterAttached(
            "HasAdorner", typeof(bool), typeof(AdornerHelper), new PropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty IsShowAdornerProperty = DependencyProperty.RegisterAttached(
            "IsShowAdorner", typeof(bool), typeof(AdornerHelper), new PropertyMetadata(false, OnChanged));

        public static bool GetHasAdorner(DependencyObject obj) => (bool)obj.GetValue(HasAdornerProperty);

        public static void SetHasAdorner(DependencyObject obj, bool value) => obj.SetValue(HasAdornerProperty, value);

        public static bool GetIsShowAdorner(DependencyObject obj) => (bool)obj.GetValue(IsShowAdornerProperty);

        public static void SetIsShowAdorner(DependencyObject obj, bool value) => obj.SetValue(IsShowAdornerProperty, value);

        /// <summary>
        /// Marks the strategy helper's recommended-strategy button as new once it is shown.
        /// </summary>
        public static void SetReCommandAdorner(DependencyObject obj) => SetIsShowAdorner(obj, true);

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                if (element.IsLoaded)
                {
                    Update(element);
                }
                else
                {
                    element.Loaded -= OnLoaded;
                    element.Loaded += OnLoaded;
                }
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= OnLoaded;
            Update(element);
        }

        private static void Update(FrameworkElement element)
        {
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
            {
                return;
            }
            bool has = GetHasAdorner(element) || element.ReadLocalValue(HasAdornerProperty) == DependencyProperty.UnsetValue;
            bool show = has && GetIsShowAdorner(element);
            var marks = layer.GetAdorners(element);
            MarkAdorner mark = null;
            if (marks != null)
            {
                foreach (var adorner in marks)
                {
                    mark = adorner as MarkAdorner ?? mark;
                }
            }
            if (show && mark == null)
            {
                layer.Add(new MarkAdorner(element));
            }
            else if (!show && mark != null)
            {
                layer.Remove(mark);
            }
        }

        /// <summary>The mark: a small red dot over the element's top right corner; it takes no clicks.</summary>
        private sealed class MarkAdorner : Adorner
        {
            private const double Radius = 3;

            public MarkAdorner(UIElement element) : base(element)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var size = AdornedElement.RenderSize;
                drawingContext.DrawEllipse(System.Windows.Media.Brushes.Red, null, new Point(size.Width - Radius, Radius), Radius, Radius);
            }
        }
    }
}
