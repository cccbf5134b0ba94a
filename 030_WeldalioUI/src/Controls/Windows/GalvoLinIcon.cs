/*
 * Draws one vector geometry, looked up by resource key, into a single DrawingVisual child, and
 * repaints it with a second brush while the mouse is over it. The geometry and both brushes are
 * bound with SetResourceReference, so theme resource changes flow in through the dependency
 * properties. Their AffectsRender flag triggers OnRender, which redraws the child visual. Size
 * comes from a preset pattern or, for Adaptive, from the geometry's own bounds, and Replot scales
 * the geometry to fit an explicit size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls.Windows
{
    /// <summary>
    /// 基于SVG路径绘制的静态图标
    /// </summary>
    public class GalvoLinIcon : FrameworkElement
    {
        #region public properties

        public static readonly DependencyProperty IconFillProperty =
            DependencyProperty.Register("IconFill", typeof(Brush),
                typeof(GalvoLinIcon),
                new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconHoverFillProperty =
            DependencyProperty.Register("IconHoverFill", typeof(Brush),
                typeof(GalvoLinIcon),
                new FrameworkPropertyMetadata(Brushes.Cyan, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconGeometryProperty =
            DependencyProperty.Register("IconGeometry", typeof(Geometry),
                typeof(GalvoLinIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Side length in DIPs for each preset (IconSizePatterns.Sides).
        /// </summary>
        public static Dictionary<IconSizePattern, double> SizePatternDictionary => IconSizePatterns.Sides;

        /// <summary>
        /// Holds the visual children. OnRender and OnIsMouseOverChanged draw into the first one, so
        /// it must exist before any render.
        /// </summary>
        protected VisualCollection _visualCollection;

        #region value

        private IconSizePattern _sizePattern = IconSizePattern.Control;
        private string _iconGeometryKey;

        #endregion public properties

        #endregion value

        #region init

        /// <summary>
        /// 单SVG路径图标构造函数
        /// </summary>
        /// <param name="geometryKey">SVG几何键</param>
        /// <param name="fillKey">填充色键</param>
        /// <param name="fillHoverKey">悬浮时填充色键</param>
        public GalvoLinIcon(string geometryKey, string fillKey = "Brush.C2", string fillHoverKey = "Brush.C4")
        {
            // Created before anything else so that visual 0 exists whenever Replot is reached.
            AddDrawingVisual(1);
            IconFillKey = fillKey;
            IconFillHoverKey = fillHoverKey;
            IconGeometryKey = geometryKey;
            InitSize(_sizePattern);
            // IsMouseOver has no overridable change callback here, so a descriptor handler redraws
            // on hover. The handler is attached while loaded and removed when unloaded.
            var descriptor = DependencyPropertyDescriptor.FromProperty(IsMouseOverProperty, typeof(GalvoLinIcon));
            Loaded += (s, e) =>
            {
                // Removing before adding keeps a single handler when the element is loaded again
                // after an unload or Loaded fires more than once.
                descriptor?.RemoveValueChanged(this, OnIsMouseOverChanged);
                descriptor?.AddValueChanged(this, OnIsMouseOverChanged);
            };
            Unloaded += (s, e) => descriptor?.RemoveValueChanged(this, OnIsMouseOverChanged);
        }

        /// <summary>
        /// 添加绘制画布
        /// </summary>
        /// <param name="visualCount"></param>
        protected void AddDrawingVisual(int visualCount = 1)
        {
            // Each call replaces the whole collection, so calling it again discards the earlier
            // visuals and their drawings.
            _visualCollection = new VisualCollection(this);
            for (var i = 0; i < visualCount; i++)
            {
                var drawingVisual = new DrawingVisual();
                _visualCollection.Add(drawingVisual);
            }
        }

        /// <summary>
        /// 画布数量
        /// </summary>
        protected override int VisualChildrenCount => _visualCollection.Count;

        /// <summary>
        /// 获取子画布
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException"></exception>
        protected override Visual GetVisualChild(int index)
        {
            // Out-of-range indexes throw IndexOutOfRangeException before the collection is
            // touched.
            if (index < 0 || index >= _visualCollection.Count)
                throw new IndexOutOfRangeException();
            return _visualCollection[index];
        }

        /// <summary>
        /// 获取画布
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected DrawingVisual GetDrawingVisual(int index = 0)
        {
            // The cast assumes every child was created by AddDrawingVisual as a DrawingVisual.
            return (DrawingVisual)GetVisualChild(index);
        }

        #endregion init

        #region action

        /// <summary>
        /// 鼠标悬浮事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnIsMouseOverChanged(object sender, EventArgs e)
        {
            // Swaps the brush as soon as the hover state changes, without waiting for a render
            // pass.
            if (IsMouseOver)
            {
                Replot(IconHoverFill);
            }
            else
            {
                Replot(IconFill);
            }
        }

        /// <summary>
        /// 重写渲染方法
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn into the supplied context. The icon's pixels live entirely in the
            // child DrawingVisual, which Replot rewrites with the brush for the current hover
            // state.
            var brushState = IsMouseOver ? IconHoverFill : IconFill;
            Replot(brushState);
        }

        /// <summary>
        /// 渲染绘制内容
        /// </summary>
        /// <param name="brush"></param>
        public void Replot(Brush brush)
        {
            // When Width or Height is NaN (the Adaptive pattern), that side falls back to the
            // geometry's bounds. IconGeometry must resolve to a geometry before this runs, because
            // its Bounds are read here.
            var rect = new Rect(0, 0, double.IsNaN(Width) ? IconGeometry.Bounds.Width : Width, double.IsNaN(Height) ? IconGeometry.Bounds.Height : Height);
            using var dc = GetDrawingVisual().RenderOpen();
            // A transparent rectangle over the full area makes the whole box hit-testable, so
            // hover registers between the strokes and not only on them.
            dc.DrawRectangle(Brushes.Transparent, null, rect);
            if (!double.IsNaN(Width))
            {
                // Example: bounds of 16×16 with Width and Height of 24 give a scale of 1.5 on both
                // axes. Only the width is compared, so when Width equals the bounds width the
                // geometry is drawn unscaled whatever Height is.
                if (Width != IconGeometry.Bounds.Width)
                {
                    var scaleTransform = new ScaleTransform(Width / IconGeometry.Bounds.Width, Height / IconGeometry.Bounds.Height);
                    dc.PushTransform(scaleTransform);
                    dc.DrawGeometry(brush, null, IconGeometry);
                    dc.Pop();
                }
                else
                {
                    dc.DrawGeometry(brush, null, IconGeometry);
                }
            }
            else
            {
                dc.DrawGeometry(brush, null, IconGeometry);
            }
        }

        #endregion action

        #region public properties init

        /// <summary>
        /// 尺寸模式：<see cref="IconSizePattern"/>
        /// </summary>
        public IconSizePattern SizePattern
        {
            get => _sizePattern;
            set
            {
                // Setting a pattern immediately overwrites Width and Height, replacing any
                // explicit size set earlier.
                _sizePattern = value;
                InitSize(_sizePattern);
            }
        }

        /// <summary>
        /// SVG图标几何键
        /// </summary>
        public string IconGeometryKey
        {
            get => _iconGeometryKey;
            set
            {
                // Null and the current key are ignored, so the resource reference is re-created
                // only when the key actually changes.
                if (value != null && value != _iconGeometryKey)
                {
                    _iconGeometryKey = value;
                    SetResourceReference(IconGeometryProperty, value);
                }
            }
        }

        /// <summary>
        /// SVG图标默认填值颜色键
        /// </summary>
        public string IconFillKey
        {
            set
            {
                // This property is write-only; null or empty keys leave the current brush in
                // place. The constructor passes Brush.C2 and Brush.C4 by default.
                if (!string.IsNullOrEmpty(value))
                {
                    SetResourceReference(IconFillProperty, value);
                }
            }
        }

        /// <summary>
        /// SVG图标悬浮状态下填值颜色键
        /// </summary>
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
        /// 填充画刷 值：<see cref="Brush"/>
        /// </summary>
        public Brush IconFill
        {
            get => (Brush)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        /// <summary>
        /// 悬浮时填充画刷-值：<see cref="Brush"/>
        /// </summary>
        public Brush IconHoverFill
        {
            get => (Brush)GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        /// <summary>
        ///  图标几何-值:<see cref="Geometry"/>
        /// </summary>
        public Geometry IconGeometry
        {
            get => (Geometry)GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        /// <summary>
        /// 初始化尺寸
        /// </summary>
        /// <param name="value"></param>
        private void InitSize(IconSizePattern value)
        {
            if (value != IconSizePattern.Adaptive)
            {
                // Presets give a square side from IconSizePatterns.Sides. A pattern missing from
                // that dictionary makes the indexer throw KeyNotFoundException.
                Width = Height = SizePatternDictionary[value];
            }
            else
            {
                // NaN lets layout size the element, and Replot then measures by the geometry
                // bounds.
                Width = double.NaN;
                Height = double.NaN;
            }
        }

        #endregion public properties init
    }
}
