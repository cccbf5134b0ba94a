// Stand-in for Microsoft.Expression.Drawing (Blend SDK): the Arc shape. It draws the ring segment
// from StartAngle to EndAngle, in degrees clockwise from the top, inside its bounds; the ring's
// thickness is in pixels or, with UnitType.Percent, a fraction of the radius.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

namespace Microsoft.Expression.Media
{
    public enum UnitType { Pixel, Percent }
}

namespace Microsoft.Expression.Shapes
{
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = Register(nameof(StartAngle), 0.0);
        public static readonly DependencyProperty EndAngleProperty = Register(nameof(EndAngle), 0.0);
        public static readonly DependencyProperty ArcThicknessProperty = Register(nameof(ArcThickness), 0.0);
        public static readonly DependencyProperty ArcThicknessUnitProperty = Register(nameof(ArcThicknessUnit), UnitType.Pixel);

        public Arc()
        {
            Stretch = Stretch.Fill;
        }

        public double StartAngle { get => (double)GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
        public double EndAngle { get => (double)GetValue(EndAngleProperty); set => SetValue(EndAngleProperty, value); }
        public double ArcThickness { get => (double)GetValue(ArcThicknessProperty); set => SetValue(ArcThicknessProperty, value); }
        public UnitType ArcThicknessUnit { get => (UnitType)GetValue(ArcThicknessUnitProperty); set => SetValue(ArcThicknessUnitProperty, value); }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width, height = double.IsNaN(Height) ? ActualHeight : Height;
                double inset = StrokeThickness / 2, rx = Math.Max(0, width / 2 - inset), ry = Math.Max(0, height / 2 - inset);
                var center = new Point(width / 2, height / 2);
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(rx, ry) : ArcThickness;
                double irx = Math.Max(0, rx - thickness), iry = Math.Max(0, ry - thickness);
                double sweep = Math.Min(Math.Abs(EndAngle - StartAngle), 359.999) * Math.Sign(EndAngle - StartAngle);
                if (sweep == 0 || rx == 0 || ry == 0)
                {
                    return Geometry.Empty;
                }
                var figure = new PathFigure { StartPoint = PointAt(center, rx, ry, StartAngle), IsClosed = true };
                bool large = Math.Abs(sweep) > 180;
                var outward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                var inward = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                figure.Segments.Add(new ArcSegment(PointAt(center, rx, ry, StartAngle + sweep), new Size(rx, ry), 0, large, outward, true));
                if (irx > 0 && iry > 0)
                {
                    figure.Segments.Add(new LineSegment(PointAt(center, irx, iry, StartAngle + sweep), true));
                    figure.Segments.Add(new ArcSegment(PointAt(center, irx, iry, StartAngle), new Size(irx, iry), 0, large, inward, true));
                }
                else
                {
                    figure.Segments.Add(new LineSegment(center, true));
                }
                return new PathGeometry(new[] { figure });
            }
        }

        private static Point PointAt(Point center, double rx, double ry, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Point(center.X + rx * Math.Sin(radians), center.Y - ry * Math.Cos(radians));
        }

        private static DependencyProperty Register(string name, object defaultValue)
            => DependencyProperty.Register(name, defaultValue.GetType(), typeof(Arc),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
    }
}
