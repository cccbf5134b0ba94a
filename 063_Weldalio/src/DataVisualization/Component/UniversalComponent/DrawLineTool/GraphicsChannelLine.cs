/*
 * Draws and hit-tests a channel of up to three parallel lines across the plot area: one through
 * the first two points, one through the third point, and a mirror of that one on the far side of
 * the first line. Each line is extended to the plot area edges with DrawlineUtil before use. Draw
 * and Contains repeat the same geometry so the hit area matches what is painted.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsChannelLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// The third point starts at (-1, -1), which Draw reads as not yet placed, so a new
        /// instance draws only its first segment.
        /// </summary>
        public GraphicsChannelLine() : this(new Point(), new Point(), new Point(-1, -1))
        { }

        public override int ID => 47;

        public override string Name => "通道线";

        /// <summary>
        /// Line style defaults are copied from the shared channel-line settings.
        /// </summary>
        public GraphicsChannelLine(Point first, Point second, Point third) : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.DashLineType;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var pen = GetPen();
            //画第一根,也是一定要画的线
            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            var plotAra = ChartFunction.PlotAreaData().GetPlotArea();
            // firstLineLeft and firstLineRight are overwritten with the first line clipped to the
            // plot area, and are reused below as outputs for the other two lines.
            DrawlineUtil.GetSeglineByTwoPoints(plotAra, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);

            DrawTwoPointLine(drawingContext, pen, firstLineLeft, firstLineRight);

            // Without a third point only the first line and the base decoration are drawn.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            //画另一根线
            var k = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            var absK = Math.Abs(k);
            DrawlineUtil.GetSeglineByOnePointAndK(plotAra, absK, this._thirdPoint, ref firstLineLeft, ref firstLineRight);
            DrawTwoPointLine(drawingContext, pen, firstLineLeft, firstLineRight);
            VertifyShareable(firstLineLeft, firstLineRight, false);

            //求出另一根线的左点和第一根线该点的x距离
            var tempFirstXCoor = _thirdPoint.X;
            if (k != 0)
                tempFirstXCoor = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            var xdis = _thirdPoint.X - tempFirstXCoor;
            //算出另一根线的左端和右端
            var secondXCoor = _thirdPoint.X - xdis * 2;
            var secondYCoor = _thirdPoint.Y;
            // For a horizontal first line xdis is 0, so the mirror is taken vertically instead:
            // first y 100 and third y 130 give 2 * 100 - 130 = 70.
            if (k == 0)
            {
                secondYCoor = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            var secondLeft = new Point(secondXCoor, secondYCoor);
            DrawlineUtil.GetSeglineByOnePointAndK(plotAra, absK, secondLeft, ref firstLineLeft, ref firstLineRight);
            DrawTwoPointLine(drawingContext, pen, firstLineLeft, firstLineRight);
            // Key point markers are drawn only once all three lines exist.
            DrawThreeKeyPointIndex(drawingContext);
            VertifyShareable(firstLineLeft, firstLineRight, false);

            base.Draw(drawingContext);
        }

        public override bool Contains(Point pointChannel)
        {
            // (0, 0) is the first point left by the parameterless constructor, meaning nothing has
            // been placed yet.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
                return false;

            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            var plotAra = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotAra, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);
            // The shared _lineGeometry is pointed at each candidate line in turn and tested with
            // _hitTestPen; the first hit returns true.
            _lineGeometry.StartPoint = firstLineLeft;
            _lineGeometry.EndPoint = firstLineRight;
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
            {
                return true;
            }

            //求出另一根线
            var k = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            var absK = Math.Abs(k);
            DrawlineUtil.GetSeglineByOnePointAndK(plotAra, absK, this._thirdPoint, ref firstLineLeft, ref firstLineRight);
            _lineGeometry.StartPoint = firstLineLeft;
            _lineGeometry.EndPoint = firstLineRight;
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
            {
                return true;
            }

            //求出另一根线的左点和第一根线该点的x距离
            var tempFirstXCoor = _thirdPoint.X;
            if (k != 0)
                tempFirstXCoor = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            var xdis = _thirdPoint.X - tempFirstXCoor;
            //算出另一根线的左端和右端
            var secondXCoor = _thirdPoint.X - xdis * 2;
            var secondYCoor = _thirdPoint.Y;
            if (k == 0)
            {
                secondYCoor = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            var secondLeft = new Point(secondXCoor, secondYCoor);
            DrawlineUtil.GetSeglineByOnePointAndK(plotAra, absK, secondLeft, ref firstLineLeft, ref firstLineRight);
            _lineGeometry.StartPoint = firstLineLeft;
            _lineGeometry.EndPoint = firstLineRight;

            return _lineGeometry.StrokeContains(_hitTestPen, pointChannel);
        }
    }
}
