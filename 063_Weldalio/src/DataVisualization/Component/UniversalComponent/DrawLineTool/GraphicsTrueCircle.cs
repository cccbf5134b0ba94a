/*
 * Draws a circle centred on the first point, with a radius equal to the distance to the second
 * point, plus the radius line between the two points. It also hit-tests the circle. Draw and
 * Contains both compute the radius the same way and cull using the circle's bounding box against
 * the plot area. A selected circle accepts clicks anywhere within the radius plus 5 px. An
 * unselected circle accepts clicks only within a 5 px band around the rim or on the radius line.
 */
using System;
using System.Windows;
using System.Windows.Media;
using IntPoint = System.Windows.Point;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 圆形
    /// </summary>
    internal class GraphicsTrueCircle : TwoPointGraphicsBase
    {
        /// <summary>
        /// There are two handles, one for each of the two points.
        /// </summary>
        public override int HandleCount => 2;
        public GraphicsTrueCircle() : this(new IntPoint(), new IntPoint())
        {
        }

        public override int ID
        {
            get;
        } = 70;

        public override string Name
        {
            get;
        } = "圆形";

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        public GraphicsTrueCircle(IntPoint point1, IntPoint point2)
            : base(point1, point2)
        {
            // Style values are copied once from the circle defaults.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundVisible;
        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (IsVisible == false)
            {
                return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // The radius is the Euclidean distance from start to end. For example, start (100,100)
            // and end (130,140) give sqrt(900 + 1600) = 50.
            double radius = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
            // If the bounding box is outside the plot horizontally, Draw returns before Shareable
            // is set. If it overlaps horizontally, Shareable becomes true even when the vertical
            // check then skips drawing.
            if ((_lineStart.X + radius < plotArea.Left) || (_lineStart.X - radius > plotArea.Right))
            {
                return;
            }
            else
            {
                Shareable = true;
                if ((_lineStart.Y + radius < plotArea.Top) || (_lineStart.Y - radius > plotArea.Bottom))
                {
                    return;
                }
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();
            Brush backgroundBrush = null;
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                backgroundBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }
            // The outline and optional fill are drawn first, then the radius line with a new pen,
            // then the key point indices.
            drawingContext.DrawEllipse(backgroundBrush, pen, _lineStart, radius, radius);
            Pen pen1 = GetPen();
            drawingContext.DrawLine(pen1, _lineStart, _lineEnd);
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new IntPoint(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new IntPoint(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 图形是否含有一个点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An end point at the origin is treated as an unplaced circle.
            if (_lineEnd.X == 0 && _lineEnd.Y == 0)
            {
                return false;
            }
            // The clicked point must itself lie inside the plot area, so any part of the circle
            // outside the plot cannot be hit.
            if (IsVisible == false || InPlotArea(point) == false)
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double radius = Math.Sqrt((_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X) + (_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y));
            if ((_lineStart.X + radius < plotArea.Left) || (_lineStart.X - radius > plotArea.Right) || (_lineStart.Y + radius < plotArea.Top) || (_lineStart.Y - radius > plotArea.Bottom))
            {
                return false;
            }

            // pointRadius is the distance from the click to the centre.
            double pointRadius = Math.Sqrt((point.X - _lineStart.X) * (point.X - _lineStart.X) + (point.Y - _lineStart.Y) * (point.Y - _lineStart.Y));
            if (IsSelected)
            {
                if (pointRadius <= radius + 5)////这里是为了R大关键点的时候好操作
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A click counts as a hit when it is strictly within 5 px of the rim on either
                // side. For example, radius 50 accepts distances between 45 and 55, so 53 hits,
                // while 56 hits only if it falls on the radius line tested next.
                if ((radius - pointRadius) > -5 && (radius - pointRadius) < 5)
                {
                    return true;
                }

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
