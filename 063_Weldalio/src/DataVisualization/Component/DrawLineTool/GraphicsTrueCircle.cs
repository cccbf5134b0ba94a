/*
 * Draws a circle centred on the first point, whose radius is the distance to the second point,
 * with a dotted radius line and an optional fill. Draw and Contains compute the radius the same
 * way and cull when the circle's bounding square lies outside the plot area. Contains treats a
 * selected circle as a disc; otherwise it accepts a 5 px band around the circumference or the
 * radius segment.
 */
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsTrueCircle : TwoPointGraphicsBase
    {
        #region 属性字段
        public override int ID { get; } = 70;
        public override String Name { get; } = "圆形";
        public override int HandleCount => 2;
        #endregion

        public GraphicsTrueCircle() : this(new Point(), new Point()) { }
        public GraphicsTrueCircle(Point point1, Point point2) : base(point1, point2)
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
                Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
                // The radius is the Euclidean distance between the two points. For example, centre
                // (100,100) and end (130,140) give r = 50.
                double r = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
                // This compares the square around the circle with the plot area. The circle is
                // skipped only when the square lies wholly to one side of it.
                if (_lineStart.X + r < PlotAreaRect.Left || _lineStart.X - r > PlotAreaRect.Right ||
                    _lineStart.Y + r < PlotAreaRect.Top || _lineStart.Y - r > PlotAreaRect.Bottom)
                {
                    return;
                }

                Brush LineBrush = GetBrush();
                Pen pen = GetPen();
                Brush backgroundBrush = null;
                if (BackgroundVisible && !String.IsNullOrEmpty(BackgroundBrushKey))
                {
                    backgroundBrush = BackgroundBrushKey.MakeOpacityBrush(BackgroundOpacity);
                }

                // Equal X and Y radii make this a true circle. A null background brush leaves it
                // unfilled.
                drawingContext.DrawEllipse(backgroundBrush, pen, _lineStart, r, r);

                Pen dotLinePen = Weldalio.UI.Theme.Pens.CreateFrozenPen(LineBrush, LineThickness, DashStyles.Dot);
                // The dotted radius line is drawn from the centre to the second point.
                drawingContext.DrawLine(dotLinePen, _lineStart, _lineEnd);

                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), LineBrush);
                    DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), LineBrush);
                }

                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // An end point at the origin means the circle is unplaced.
            if (_lineEnd.X == 0 && _lineEnd.Y == 0)
                return false;

            // A pointer outside the plot area never hits, even where the circle reaches past it.
            if (!IsVisible || !InPlotArea(point))
                return false;

            Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
            double r = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
            if (_lineStart.X + r < PlotAreaRect.Left || _lineStart.X - r > PlotAreaRect.Right ||
                _lineStart.Y + r < PlotAreaRect.Top || _lineStart.Y - r > PlotAreaRect.Bottom)
            {
                return false;
            }

            // miniR is the pointer's distance from the centre.
            double miniR = Math.Sqrt((point.X - _lineStart.X) * (point.X - _lineStart.X) + (point.Y - _lineStart.Y) * (point.Y - _lineStart.Y));
            if (IsSelected)
            {
                // A selected circle hits anywhere within r + 5. With r = 50, a distance of 54 hits
                // and 56 misses.
                if (miniR <= r + 5)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // The band is strictly within 5 px of the circumference. With r = 50, a distance
                // of 46 hits and 44 misses.
                if (r - miniR > -5 && r - miniR < 5)
                {
                    return true;
                }

                // Failing the band, the radius line itself is tested with the shared hit-test pen.
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = _lineEnd;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }

                return false;
            }
        }
    }
}
