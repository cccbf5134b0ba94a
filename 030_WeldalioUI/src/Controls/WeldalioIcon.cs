using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI.Controls.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// An icon drawn from a theme resource. The key names a Geometry (filled with IconFill, or
    /// IconHoverFill while the mouse is over it or IsForceHover is set), a Drawing such as a
    /// DrawingGroup (drawn in its own colours), or an ImageSource. The icon is scaled into the
    /// area inside its Padding as IconStretch says, and follows theme changes through resource
    /// references.
    /// </summary>
    public class WeldalioIcon : UserControl
    {
        public static readonly DependencyProperty IconFillProperty =
            DependencyProperty.Register("IconFill", typeof(Brush), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconHoverFillProperty =
            DependencyProperty.Register("IconHoverFill", typeof(Brush), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(Brushes.Cyan, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconGeometryProperty =
            DependencyProperty.Register("IconGeometry", typeof(Geometry), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty IconStretchProperty =
            DependencyProperty.Register("IconStretch", typeof(Stretch), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(Stretch.Uniform, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsForceHoverProperty =
            DependencyProperty.Register("IsForceHover", typeof(bool), typeof(WeldalioIcon),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Side length of each size pattern, as for the other icons.
        /// </summary>
        public static Dictionary<IconSizePattern, double> SizePatternDictionary => GalvoLinIcon.SizePatternDictionary;

        private string _iconGeometryKey;
        private IconSizePattern _sizePattern = IconSizePattern.Adaptive;

        public WeldalioIcon()
        {
            Background = Brushes.Transparent;
            Focusable = false;
        }

        /// <param name="iconKey">resource key of the geometry, drawing or image</param>
        /// <param name="fillKey">brush key of the fill</param>
        /// <param name="fillHoverKey">brush key of the fill under the mouse</param>
        public WeldalioIcon(string iconKey, string fillKey = "Brush.C2", string fillHoverKey = "Brush.C4") : this()
        {
            IconFillKey = fillKey;
            IconFillHoverKey = fillHoverKey;
            IconGeometryKey = iconKey;
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            InvalidateVisual();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            InvalidateVisual();
        }

        public Brush IconFill
        {
            get => (Brush)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        public Brush IconHoverFill
        {
            get => (Brush)GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        public Geometry IconGeometry
        {
            get => (Geometry)GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        /// <summary>
        /// A Geometry, Drawing or ImageSource to show.
        /// </summary>
        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// An image file's URI to show (076's favourites page's help icon); an image that cannot be
        /// loaded shows nothing.
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                _imagePath = value;
                try
                {
                    Source = string.IsNullOrEmpty(value) ? null : new BitmapImage(new System.Uri(value, System.UriKind.RelativeOrAbsolute));
                }
                catch (System.Exception)
                {
                    Source = null;
                }
            }
        }

        private string _imagePath;

        /// <summary>
        /// Shows no hover state: the icon keeps its normal look under the mouse (the inverse of
        /// <see cref="IsEnableHoverChange"/>).
        /// </summary>
        public bool HideStatus
        {
            get => !IsEnableHoverChange;
            set => IsEnableHoverChange = !value;
        }

        public Stretch IconStretch
        {
            get => (Stretch)GetValue(IconStretchProperty);
            set => SetValue(IconStretchProperty, value);
        }

        /// <summary>
        /// Off keeps the normal fill under the mouse; IsForceHover still shows the hover fill.
        /// </summary>
        public bool IsEnableHoverChange
        {
            get => (bool)GetValue(IsEnableHoverChangeProperty);
            set => SetValue(IsEnableHoverChangeProperty, value);
        }

        /// <summary>
        /// Draws the hover fill although the mouse is not over the icon.
        /// </summary>
        public bool IsForceHover
        {
            get => (bool)GetValue(IsForceHoverProperty);
            set => SetValue(IsForceHoverProperty, value);
        }

        /// <summary>
        /// Resource key of what the icon shows; the same key changes nothing.
        /// </summary>
        public string IconGeometryKey
        {
            get => _iconGeometryKey;
            set
            {
                if (value != null && value != _iconGeometryKey)
                {
                    _iconGeometryKey = value;
                    SetResourceReference(SourceProperty, value);
                }
            }
        }

        public string GeometryKey
        {
            get => IconGeometryKey;
            set => IconGeometryKey = value;
        }

        /// <summary>The icon's resource key as the watch-assist settings' XAML sets it; the same as GeometryKey.</summary>
        public string Value
        {
            get => IconGeometryKey;
            set => IconGeometryKey = value;
        }

        public string IconFillKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    SetResourceReference(IconFillProperty, value);
                }
            }
        }

        public string IconFillHoverKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    SetResourceReference(IconHoverFillProperty, value);
                }
            }
        }

        /// <summary>
        /// Fills with the brush under the key, also under the mouse.
        /// </summary>
        public void SetIconFillKeyWithReference(string fillKey)
        {
            IconFillKey = fillKey;
            IconFillHoverKey = fillKey;
        }

        /// <summary>
        /// A fixed square size from SizePatternDictionary; Adaptive sizes the icon from its content.
        /// </summary>
        public IconSizePattern SizePattern
        {
            get => _sizePattern;
            set
            {
                _sizePattern = value;
                Width = Height = SizePatternDictionary[value];
            }
        }

        private Rect ContentBounds
        {
            get
            {
                switch (IconGeometry ?? Source)
                {
                    case Geometry geometry:
                        return geometry.Bounds;
                    case Drawing drawing:
                        return drawing.Bounds;
                    case ImageSource image:
                        return new Rect(0, 0, image.Width, image.Height);
                    default:
                        return Rect.Empty;
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var bounds = ContentBounds;
            if (bounds.IsEmpty)
            {
                return new Size(Padding.Left + Padding.Right, Padding.Top + Padding.Bottom);
            }
            return new Size(bounds.Width + Padding.Left + Padding.Right, bounds.Height + Padding.Top + Padding.Bottom);
        }

        protected override Size ArrangeOverride(Size arrangeBounds) => arrangeBounds;

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            var content = IconGeometry ?? Source;
            var bounds = ContentBounds;
            if (content == null || bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            var area = new Rect(Padding.Left, Padding.Top,
                System.Math.Max(0, RenderSize.Width - Padding.Left - Padding.Right),
                System.Math.Max(0, RenderSize.Height - Padding.Top - Padding.Bottom));
            drawingContext.PushTransform(FitTransform(bounds, area, IconStretch));
            switch (content)
            {
                case Geometry geometry:
                    drawingContext.DrawGeometry((IsMouseOver && IsEnableHoverChange) || IsForceHover ? IconHoverFill : IconFill, null, geometry);
                    break;
                case Drawing drawing:
                    drawingContext.DrawDrawing(drawing);
                    break;
                case ImageSource image:
                    drawingContext.DrawImage(image, bounds);
                    break;
            }
            drawingContext.Pop();
        }

        /// <summary>
        /// Moves and scales the bounds into the area as the stretch mode says, centred.
        /// </summary>
        private static Transform FitTransform(Rect bounds, Rect area, Stretch stretch)
        {
            double scaleX = area.Width / bounds.Width, scaleY = area.Height / bounds.Height;
            switch (stretch)
            {
                case Stretch.None:
                    scaleX = scaleY = 1;
                    break;
                case Stretch.Uniform:
                    scaleX = scaleY = System.Math.Min(scaleX, scaleY);
                    break;
                case Stretch.UniformToFill:
                    scaleX = scaleY = System.Math.Max(scaleX, scaleY);
                    break;
            }
            var group = new TransformGroup();
            group.Children.Add(new TranslateTransform(-bounds.X - bounds.Width / 2, -bounds.Y - bounds.Height / 2));
            group.Children.Add(new ScaleTransform(scaleX, scaleY));
            group.Children.Add(new TranslateTransform(area.X + area.Width / 2, area.Y + area.Height / 2));
            return group;
        }
    }
}
