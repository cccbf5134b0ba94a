/*
 * Draws a channel: a line through the first two points, clipped to the plot area, then a line with
 * the same absolute slope through the third point, and a second one through the third point
 * mirrored across the first line. Draw and Contains rebuild these three lines with the same
 * arithmetic, so a change to one has to be made in the other. A third point of (-1,-1), as the
 * parameterless constructor sets it, means only the first line exists.
 */
using System;
using System.Windows;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsChannelLine : GraphicsCommon
    {
        public override int ID => 47;

        public override string Name => "通道线";

        public GraphicsChannelLine() : this(new System.Windows.Point(), new System.Windows.Point(), new System.Windows.Point(-1, -1)) { }

        public GraphicsChannelLine(System.Windows.Point first, System.Windows.Point second, System.Windows.Point third) : base(first, second, third) 
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.DashLineType;
        }
     
        public override void Draw(DrawingContext drawingContext)
        {
            //画直线A
            System.Windows.Point a = this._firstPoint;
            System.Windows.Point b = this._secondPoint;
            // Plot-area rectangle used to clip every line; a and b receive the clipped ends and
            // are then reused for each later line.
            System.Windows.Rect r = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(r, this._firstPoint, this._secondPoint, ref a, ref b);
            DrawTwoPointLine(drawingContext, this._normalPen, a, b);

            //没有第三个点的时候，不用画通道
            if (_thirdPoint.X == -1 &&
                _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }
            //画直线B
            double k = (b.Y - a.Y) / (b.X - a.X);
            // k is taken from a and b here, before the next clipping call overwrites them.
            double absK = Math.Abs(k);
            // The helper takes the slope's size and reads its direction from a and b, so the
            // parallel lines get the absolute slope.
            DrawlineUtil.GetSeglineByOnePointAndK(r, absK, this._thirdPoint, ref a, ref b);
            DrawTwoPointLine(drawingContext, this._normalPen, a, b);

            // Shareable is set only if one of the parallel lines crosses the plot area; the first
            // line alone never sets it.
            if (DrawlineUtil.IsLineCrossPlotArea(r, a, b))
            {
                this.Shareable = true;
            }
             
            //画通道
            double xAdd = this._thirdPoint.X;
            // xAdd is the X where the first line reaches the third point's Y, and the third point
            // is reflected across it horizontally. Example: first (0,0), slope 1, third (10,4):
            // xAdd 4, xOff 6, mirror point (-2,4).
            if (k != 0)
            {
                xAdd = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }
            double xOff = _thirdPoint.X - xAdd;
            double xTmp = _thirdPoint.X - xOff * 2;
            double yTmp = _thirdPoint.Y;
            // A flat line cannot be crossed horizontally, so the third point is mirrored
            // vertically about the first Y instead: first Y 50, third Y 70 gives 30.
            if (k == 0)
            {
                yTmp = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            System.Windows.Point c = new System.Windows.Point(xTmp, yTmp);
            DrawlineUtil.GetSeglineByOnePointAndK(r, absK, c, ref a, ref b);
            DrawTwoPointLine(drawingContext, this._normalPen, a, b);
            DrawThreeKeyPointIndex(drawingContext);

            if (DrawlineUtil.IsLineCrossPlotArea(r, a, b))
            {
                this.Shareable = true;
            }
            
            
            base.Draw(drawingContext);
        }

        public override bool Contains(System.Windows.Point point)
        {
            // A first point at (0,0) means the channel is not yet placed, so it never hits.
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0)
            {
                return false;
            }
            //另外两个线段的坐标
            System.Windows.Point line1Point1 = this._firstPoint;
            System.Windows.Point line1Point2 = this._secondPoint;
            System.Windows.Rect r = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(r, this._firstPoint, this._secondPoint, ref line1Point1, ref line1Point2);
            this._lineGeometry.StartPoint = line1Point1;
            this._lineGeometry.EndPoint = line1Point2;
            // The first line is tested directly against the stroke geometry with the hit-test pen;
            // the parallels go through IsContainsPoint.
            if (this._lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }
            double k = (line1Point2.Y - line1Point1.Y) / (line1Point2.X - line1Point1.X);
            double absK = Math.Abs(k);
            // Without a third point only the first line can hit.
            if (_thirdPoint.X == -1 &&
                _thirdPoint.Y == -1)
            {
                return false;
            }
            System.Windows.Point tempPoint1 = line1Point1;
            System.Windows.Point tempPoint2 = line1Point2;
            DrawlineUtil.GetSeglineByOnePointAndK(r, absK, this._thirdPoint, ref tempPoint1, ref tempPoint2);
            if (this.IsContainsPoint(point, tempPoint1, tempPoint2))
            {
                return true;
            }
            //画通道
            double xAdd = this._thirdPoint.X;
            // The mirror point is computed exactly as in Draw.
            if (k != 0)
            {
                xAdd = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }
            double xOff = _thirdPoint.X - xAdd;
            double xTmp = _thirdPoint.X - xOff * 2;
            double yTmp = _thirdPoint.Y;
            if (k == 0)
            {
                yTmp = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            System.Windows.Point point3 = new System.Windows.Point(xTmp, yTmp);
            System.Windows.Point tempPoint3 = tempPoint1;
            System.Windows.Point tempPoint4 = tempPoint2;
            DrawlineUtil.GetSeglineByOnePointAndK(r, absK, point3, ref tempPoint3, ref tempPoint4);
            return this.IsContainsPoint(point, tempPoint3, tempPoint4);
        }
    }
}
