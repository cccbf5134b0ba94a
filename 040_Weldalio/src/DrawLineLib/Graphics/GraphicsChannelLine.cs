/*
 * Draws a channel: a base line through the first two points, stretched over the plot area, and,
 * once the third point is placed, a parallel through the third point plus a second parallel
 * mirrored to the other side of the base line. Draw renders the three lines and Contains repeats
 * the same geometry to hit test them in the same order, so the two methods must change together. A
 * third point of (-1, -1), as set by the parameterless constructor, means it has not been placed
 * and only the base line is shown.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 通道线
    /// </summary>
    public class GraphicsChannelLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// The third point starts as (-1, -1), the marker that Draw and Contains read as not yet
        /// placed.
        /// </summary>
        public GraphicsChannelLine()
            : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        public override int ID { get; } = 47;

        public override string Name { get; } = "通道线";
        public GraphicsChannelLine(Point first, Point second, Point third)
            : base(first, second, third)
        {
            // Line colour, opacity, thickness and dash style start from the shared default
            // properties for channel lines.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineBrushKey;

            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.DashLineType;
        }

        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            Pen p = GetPen();
            Point lineleft = _firstPoint;
            Point lineright = _secondPoint;
            Rect plotArea = ChartFunction.GetPlotArea();
            // lineleft and lineright start at the raw points and are replaced by the segment of
            // the base line that GetSeglineByTwoPoints works out for the plot area.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref lineleft, ref lineright);
            DrawTwoPointLine(drawingContext, p, lineleft, lineright);

            //不绘制平行线
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }
            //绘制平行线

            double k = (lineright.Y - lineleft.Y) / (lineright.X - lineleft.X);
            // k is the slope of the base line, taken from the segment already fitted to the plot
            // area; only its absolute value is passed on to GetSeglineByOnePointAndK for the
            // parallels.
            double absk = Math.Abs(k);
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, absk, _thirdPoint, ref lineleft, ref lineright);

            DrawTwoPointLine(drawingContext, p, lineleft, lineright);
            VertifyShareable(lineleft, lineright, false);

            // firstlinexdiff is the x where the base line reaches the third point's y, x = (y3 -
            // y1) / k + x1, and xdiff is how far the third point lies right of it. Example: base
            // line through (0, 0) with k = 1 and third point (10, 4) give 4, so xdiff = 6.
            double firstlinexdiff = _thirdPoint.X;
            if (k != 0)
            {
                firstlinexdiff = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }
            double xdiff = _thirdPoint.X - firstlinexdiff;

            // Stepping 2 * xdiff left from the third point lands the same distance on the other
            // side of the base line: in the example x = 10 - 12 = -2, six units left of x = 4.
            double _secondlineLeftX = _thirdPoint.X - xdiff * 2;
            double _secondlineLeftY = _thirdPoint.Y;
            if (k == 0)
            {
                // For a horizontal base line xdiff is 0, so the mirror is taken in y instead: 2 *
                // y1 - y3, e.g. y1 = 100 and y3 = 130 give 70.
                _secondlineLeftY = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            Point secondlineleft = new Point(_secondlineLeftX, _secondlineLeftY);
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, absk, secondlineleft, ref lineleft, ref lineright);
            DrawTwoPointLine(drawingContext, p, lineleft, lineright);

            //绘制关键点
            DrawThreeKeyPointIndex(drawingContext);
            VertifyShareable(lineleft, lineright, false);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point pointChannel)
        {
            //假设没有设置过点
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                // A first point at (0, 0), the default-constructed value, counts as unset and
                // never hits.
                return false;
            }

            Point lineleft = _firstPoint;
            Point lineright = _secondPoint;
            Rect plotArea = ChartFunction.GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref lineleft, ref lineright);

            // The shared _lineGeometry is reused for each candidate line by moving its end points
            // before every StrokeContains test with _hitTestPen; the first hit returns.
            _lineGeometry.StartPoint = lineleft;
            _lineGeometry.EndPoint = lineright;
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
                return true;

            // The parallels are not drawn before the third point is placed.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
                return false;

            double k = (lineright.Y - lineleft.Y) / (lineright.X - lineleft.X);
            double absk = Math.Abs(k);

            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, absk, _thirdPoint, ref lineleft, ref lineright);

            _lineGeometry.StartPoint = lineleft;
            _lineGeometry.EndPoint = lineright;
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
                return true;

            double firstlinexdiff = _thirdPoint.X;
            if (k != 0)
            {
                firstlinexdiff = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }
            double xdiff = _thirdPoint.X - firstlinexdiff;

            double _secondlineLeftX = _thirdPoint.X - xdiff * 2;
            double _secondlineLeftY = _thirdPoint.Y;
            if (k == 0)
            {
                _secondlineLeftY = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            Point secondlineleft = new Point(_secondlineLeftX, _secondlineLeftY);
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, absk, secondlineleft, ref lineleft, ref lineright);

            _lineGeometry.StartPoint = lineleft;
            _lineGeometry.EndPoint = lineright;
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
                return true;

            return false;
        }
    }
}
