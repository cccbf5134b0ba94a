/*
 * Draws a circle centred on the first point, with its radius set by the distance to the second
 * point, plus the radius segment between the two points. Draw skips the circle when its bounding
 * square lies wholly outside the plot area. While selected, Contains hits anywhere within 5 px
 * outside the disc. Otherwise it hits a band 5 px either side of the circumference, or the radius
 * segment.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    internal class GraphicsTrueCircle : TwoPointGraphicsBase
    {
        /// <summary>
        /// Exposes two handles, one for the centre and one for the point on the circumference.
        /// </summary>
        public override int HandleCount => 2;

        public GraphicsTrueCircle()
            : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = (int)ConfigModels.ToolType.TrueCircle;

        public override string Name { get; } = "圆形";

        public GraphicsTrueCircle(Point point1, Point point2)
            : base(point1, point2)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundVisible;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (IsVisible)
            {
                var plotArea = ChartFunction.GetPlotArea();
                // The radius is the Euclidean distance; a centre at (100,100) and an end at
                // (130,140) give r = 50.
                var r = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
                // The horizontal bounding-square test comes before Shareable is set, and the
                // vertical test after it.
                if (_lineStart.X + r < plotArea.Left || _lineStart.X - r > plotArea.Right)
                {
                    return;
                }

                Shareable = true;
                if (_lineStart.Y + r < plotArea.Top || _lineStart.Y - r > plotArea.Bottom)
                {
                    return;
                }

                var p1 = GetBrush();
                var pen = this.GetPen();
                Brush brush = null;
                if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
                {
                    brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                }

                // Equal X and Y radii make the ellipse a true circle around _lineStart.
                drawingContext.DrawEllipse(brush, pen, _lineStart, r, r);

                // The radius segment uses the same style from GetPen as the outline.
                Pen dotpen = this.GetPen();
                drawingContext.DrawLine(dotpen, _lineStart, _lineEnd);
                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), p1);
                    DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), p1);
                }
                
                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // An end point at (0,0), as the parameterless constructor leaves it, never hits.
            if (_lineEnd.X == 0 && _lineEnd.Y == 0)
            {
                return false;
            }

            // A point outside the plot area never hits, even if it touches the circle.
            if (!IsVisible || !InPlotArea(point))
            {
                return false;
            }

            var plotArea = ChartFunction.GetPlotArea();
            var r = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
            if (_lineStart.X + r < plotArea.Left || _lineStart.X - r > plotArea.Right || _lineStart.Y + r < plotArea.Top || _lineStart.Y - r > plotArea.Bottom)
            {
                return false;
            }

            // len is the point's distance from the centre, compared with r below.
            var len = Math.Sqrt((point.X - _lineStart.X) * (point.X - _lineStart.X) + (point.Y - _lineStart.Y) * (point.Y - _lineStart.Y));
            if (IsSelected)
            {
                return len <= r + 5;
            }
            else
            {
                // With r = 50, an unselected circle hits for len strictly between 45 and 55.
                if (r - len > -5 && r - len < 5)
                {
                    return true;
                }
                else
                {
                    // Otherwise the radius segment is tested with _hitTestPen.
                    _lineGeometry.StartPoint = _lineStart;
                    _lineGeometry.EndPoint = _lineEnd;
                    return _lineGeometry.StrokeContains(_hitTestPen, point);
                }
            }
        }
    }
}
