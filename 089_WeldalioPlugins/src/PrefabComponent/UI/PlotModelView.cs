using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using OxyPlot;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace PrefabComponent.UI
{
    /// <summary>
    /// Draws a chart's plot model (OxyPlot's model lays out axes and series; this element paints what it
    /// asks on the WPF drawing context). No zoom or tracker: the components' charts are read-only.
    /// </summary>
    public class PlotModelView : FrameworkElement
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(PlotModel),
            typeof(PlotModelView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var model = (IPlotModel)Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            model.Update(true);
            model.Render(new DrawingRenderContext(drawingContext, VisualTreeHelper.GetDpi(this).PixelsPerDip), new OxyRect(0, 0, ActualWidth, ActualHeight));
        }

        /// <summary>OxyPlot's drawing calls on a WPF drawing context.</summary>
        private sealed class DrawingRenderContext : RenderContextBase
        {
            private readonly DrawingContext _dc;
            private readonly double _pixelsPerDip;
            private int _clips;

            public DrawingRenderContext(DrawingContext dc, double pixelsPerDip)
            {
                _dc = dc;
                _pixelsPerDip = pixelsPerDip;
            }

            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                _dc.DrawGeometry(null, Pen(stroke, thickness, dashArray), Geometry(points, false));
            }

            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                _dc.DrawGeometry(Brush(fill), Pen(stroke, thickness, dashArray), Geometry(points, true));
            }

            public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode)
            {
                _dc.DrawRectangle(Brush(fill), Pen(stroke, thickness, null), new Rect(rect.Left, rect.Top, rect.Width, rect.Height));
            }

            public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode)
            {
                _dc.DrawEllipse(Brush(fill), Pen(stroke, thickness, null), new Point(rect.Center.X, rect.Center.Y), rect.Width / 2, rect.Height / 2);
            }

            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation,
                HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
            {
                var formatted = Text(text, fill, fontFamily, fontSize, fontWeight);
                double dx = halign == OxyPlot.HorizontalAlignment.Center ? -formatted.Width / 2 : halign == OxyPlot.HorizontalAlignment.Right ? -formatted.Width : 0;
                double dy = valign == OxyPlot.VerticalAlignment.Middle ? -formatted.Height / 2 : valign == OxyPlot.VerticalAlignment.Bottom ? -formatted.Height : 0;
                _dc.PushTransform(new TranslateTransform(p.X, p.Y));
                _dc.PushTransform(new RotateTransform(rotation));
                _dc.DrawText(formatted, new Point(dx, dy));
                _dc.Pop();
                _dc.Pop();
            }

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return OxySize.Empty;
                }
                var formatted = Text(text, OxyColors.Black, fontFamily, fontSize, fontWeight);
                return new OxySize(formatted.Width, formatted.Height);
            }

            public override int ClipCount => _clips;

            public override void PushClip(OxyRect clippingRectangle)
            {
                _dc.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
                _clips++;
            }

            public override void PopClip()
            {
                _dc.Pop();
                _clips--;
            }

            private FormattedText Text(string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight)
            {
                var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal, FontWeight.FromOpenTypeWeight((int)fontWeight), FontStretches.Normal);
                return new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, fontSize, Brush(fill), _pixelsPerDip);
            }

            private static Brush Brush(OxyColor color)
            {
                return color.IsVisible() ? new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) : null;
            }

            private static Pen Pen(OxyColor color, double thickness, double[] dashArray)
            {
                if (!color.IsVisible() || thickness <= 0)
                {
                    return null;
                }
                var pen = new Pen(Brush(color), thickness);
                if (dashArray != null)
                {
                    pen.DashStyle = new DashStyle(dashArray.Select(d => d / thickness), 0);
                }
                return pen;
            }

            private static Geometry Geometry(IList<ScreenPoint> points, bool closed)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    if (points.Count > 0)
                    {
                        context.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                        context.PolyLineTo(points.Skip(1).Select(p => new Point(p.X, p.Y)).ToList(), true, false);
                    }
                }
                return geometry;
            }
        }
    }
}
