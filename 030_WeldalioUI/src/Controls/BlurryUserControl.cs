using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A frosted panel for tips and popups: under its (usually translucent) background it shows
    /// the part of <see cref="BlurContainer"/> that lies behind it, blurred by
    /// <see cref="BlurRadius"/> and drawn at <see cref="Magnification"/> of its size.
    /// Without a container it is a plain panel.
    /// </summary>
    [TemplatePart(Name = "PART_Backdrop", Type = typeof(Rectangle))]
    public class BlurryUserControl : UserControl
    {
        static BlurryUserControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BlurryUserControl), new FrameworkPropertyMetadata(typeof(BlurryUserControl)));
        }

        public static readonly DependencyProperty BlurContainerProperty = DependencyProperty.Register(nameof(BlurContainer), typeof(UIElement),
            typeof(BlurryUserControl), new PropertyMetadata(null, (d, e) => ((BlurryUserControl)d).UpdateBackdrop()));

        public static readonly DependencyProperty MagnificationProperty = DependencyProperty.Register(nameof(Magnification), typeof(double),
            typeof(BlurryUserControl), new PropertyMetadata(1.0, (d, e) => ((BlurryUserControl)d).UpdateBackdrop()));

        public static readonly DependencyProperty BlurRadiusProperty = DependencyProperty.Register(nameof(BlurRadius), typeof(double),
            typeof(BlurryUserControl), new PropertyMetadata(0.0, (d, e) => ((BlurryUserControl)d).UpdateBackdrop()));

        private Rectangle backdrop;

        public BlurryUserControl()
        {
            LayoutUpdated += (sender, e) => UpdateViewbox();
        }

        /// <summary>The element whose picture shows, blurred, behind this panel.</summary>
        public UIElement BlurContainer
        {
            get => (UIElement)GetValue(BlurContainerProperty);
            set => SetValue(BlurContainerProperty, value);
        }

        /// <summary>The scale the blurred picture is drawn at (0.25: a quarter of its size, then stretched).</summary>
        public double Magnification
        {
            get => (double)GetValue(MagnificationProperty);
            set => SetValue(MagnificationProperty, value);
        }

        public double BlurRadius
        {
            get => (double)GetValue(BlurRadiusProperty);
            set => SetValue(BlurRadiusProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            backdrop = GetTemplateChild("PART_Backdrop") as Rectangle;
            UpdateBackdrop();
        }

        private void UpdateBackdrop()
        {
            if (backdrop == null)
            {
                return;
            }
            if (BlurContainer == null)
            {
                backdrop.Fill = null;
                backdrop.Effect = null;
                backdrop.CacheMode = null;
                return;
            }
            backdrop.Fill = new VisualBrush(BlurContainer) { ViewboxUnits = BrushMappingMode.Absolute, Stretch = Stretch.Fill };
            backdrop.Effect = BlurRadius > 0 ? new BlurEffect { Radius = BlurRadius } : null;
            backdrop.CacheMode = Magnification > 0 ? new BitmapCache(Magnification) : null;
            UpdateViewbox();
        }

        /// <summary>
        /// The picture follows the panel: it shows the container's area under it. Screen points
        /// are used, so a panel in a popup (a window of its own) also finds the area under it.
        /// </summary>
        private void UpdateViewbox()
        {
            if (!(backdrop?.Fill is VisualBrush brush) || !(BlurContainer is Visual container)
                || PresentationSource.FromVisual(this) == null || PresentationSource.FromVisual(container) == null)
            {
                return;
            }
            var origin = container.PointFromScreen(PointToScreen(new Point(0, 0)));
            brush.Viewbox = new Rect(origin, new Size(ActualWidth, ActualHeight));
        }
    }
}
