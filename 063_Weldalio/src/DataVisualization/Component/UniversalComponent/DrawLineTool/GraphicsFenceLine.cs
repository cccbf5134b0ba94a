/*
 * Fence-line tool: draws the line through the first two points plus a run of parallel lines spaced
 * by the third point's offset from it, repeated on both sides until they leave the plot area. Draw
 * and Contains walk the same sequence of lines through IsNextLineInsidePlotAera, which both checks
 * whether the next line is still inside and supplies its clipped endpoints; Contains stops at the
 * first line within the hit pen. A third point with either coordinate -1 means only the first line
 * exists.
 */
using Weldalio.DrawLineLib;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    class GraphicsFenceLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// The third point starts at (-1, -1), so a new instance shows only its first line.
        /// </summary>
        public GraphicsFenceLine() : this(new Point(), new Point(), new Point(-1, -1))
        { }

        public override int ID => 92;

        public override string Name => "栅形线";

        public GraphicsFenceLine(Point first, Point second, Point third) : base(first,second,third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.DashLineType;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var pen = GetPen();
            //画第一根,也是一定要画的线
            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            var plotAra = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotAra, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);

            DrawTwoPointLine(drawingContext, pen, firstLineLeft, firstLineRight);
            VertifyShareable(firstLineLeft, firstLineRight, false);

            // A single -1 coordinate is enough to treat the third point as missing.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            //各条线的k的值是相同的
            var secondLineK = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            //第三点距离前两个点的距离值
            var thirdpointDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, _thirdPoint);
            //太近的点无法画栅形
            if (thirdpointDis < 3 * LineThickness)
            {
                // With LineThickness 1, a third point less than 3 units from the first line gives
                // no fence, only the first line.
                base.Draw(drawingContext);
                return;
            }
            //求出两点的x的距离偏差
            var xDiff = GetXDiff(secondLineK, firstLineLeft);

            // xDiff is the third point's horizontal offset from the first line at the same height,
            // and n counts steps outward from the third point.
            var absK = Math.Abs(secondLineK);
            var n = 0;

            //获取绘图区(四个角到第一根线的距离)
            Rect rect = plotAra;
            // Distances from each plot-area corner to the first line bound how far out lines may
            // go; IsNextLineInsidePlotAera compares against the corner that lies in the current
            // direction.
            var arealeftTopDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.TopLeft);
            var areaRightTopDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.TopRight);
            var arealeftBottomDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.BottomLeft);
            var areaRightBottomDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.BottomRight);

            // Only used as outputs of IsNextLineInsidePlotAera; their starting values are
            // overwritten before any line is drawn.
            var secondLineLeft = _firstPoint;
            var secondLineRight = _secondPoint;
            // First pass: n = 0 is the line through the third point, then one more xDiff per step.
            // Example: first line through (0,0) and (10,10) with third point (5,1) gives xDiff 4,
            // so lines cross y = 1 at x 5, 9, 13 and on, 4, 8, 12 from the first line at x 1.
            while (true)
            {
                if (!IsNextLineInsidePlotAera(plotAra, secondLineK, absK, xDiff,
                   n, thirdpointDis, arealeftTopDis, areaRightTopDis, arealeftBottomDis, areaRightBottomDis,
                   ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }

                // The cap of 1000 bounds the loop if the distance checks never fail.
                if (n > 1000) break;

                n++;
                DrawTwoPointLine(drawingContext, pen, secondLineLeft, secondLineRight);
                Shareable = true;
            }

            //向右下角的那条斜线
            n = 2;
            xDiff = -1 * xDiff;
            thirdpointDis = -1 * thirdpointDis;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(plotAra, secondLineK, absK, xDiff,
                n, thirdpointDis, arealeftTopDis, areaRightTopDis, arealeftBottomDis, areaRightBottomDis,
                ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }
                if (n > 1000) break;

                DrawTwoPointLine(drawingContext, pen, secondLineLeft, secondLineRight);
                Shareable = true;
                n++;
            }
            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // (0, 0) is the first point left by the parameterless constructor, meaning nothing has
            // been placed yet.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
                return false;

            var plotAra = ChartFunction.PlotAreaData().GetPlotArea();
            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotAra, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);
            _lineGeometry.StartPoint = firstLineLeft;
            _lineGeometry.EndPoint = firstLineRight;
            // Each candidate reuses the shared _lineGeometry and _hitTestPen.
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            //三根线都是用户3个点的
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }

            //各条线的k的值是相同的
            var secondLineK = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            //第三点距离前两个点的距离值
            var thirdpointDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, _thirdPoint);
            //太近的点无法画栅形
            if (thirdpointDis < 3 * LineThickness)
            {
                return false;
            }
            //求出两点的x的距离偏差
            var xDiff = GetXDiff(secondLineK, firstLineLeft);

            var absK = Math.Abs(secondLineK);
            var n = 0;

            //获取绘图区(四个角到第一根线的距离)
            Rect rect = plotAra;
            var arealeftTopDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.TopLeft);
            var areaRightTopDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.TopRight);
            var arealeftBottomDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.BottomLeft);
            var areaRightBottomDis = DrawlineUtil.GetMinDistance(secondLineK, _firstPoint, _secondPoint, rect.BottomRight);

            var secondLineLeft = _firstPoint;
            var secondLineRight = _secondPoint;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(plotAra, secondLineK, absK, xDiff,
                   n, thirdpointDis, arealeftTopDis, areaRightTopDis, arealeftBottomDis, areaRightBottomDis,
                   ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }

                _lineGeometry.StartPoint = secondLineLeft;
                _lineGeometry.EndPoint = secondLineRight;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }

                if (n > 1000) break;
                n++;
            }

            //向右下角的那条斜线
            n = 2;
            xDiff = -1 * xDiff;
            thirdpointDis = -1 * thirdpointDis;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(plotAra, secondLineK, absK, xDiff,
                n, thirdpointDis, arealeftTopDis, areaRightTopDis, arealeftBottomDis, areaRightBottomDis,
                ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }

                _lineGeometry.StartPoint = secondLineLeft;
                _lineGeometry.EndPoint = secondLineRight;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
                if (n > 1000)
                {
                    break;
                }
                n++;
            }

            return false;
        }

        /// <summary>
        /// Returns how far the third point sits horizontally from the line of slope k through
        /// firstLineLeft, measured at the third point's height; for k = 0 it is 0. Example: k = 1,
        /// firstLineLeft (0,0) and third point (5,1) give 5 - 1 = 4.
        /// </summary>
        private double GetXDiff(double k, Point firstLineLeft)
        {
            var tempFirstXCoor = _thirdPoint.X;
            if (k != 0)
                tempFirstXCoor = (_thirdPoint.Y - firstLineLeft.Y) / k + firstLineLeft.X;
            return _thirdPoint.X - tempFirstXCoor;
        }
        /// <summary>
        /// Builds the i-th anchor from the third point and returns false once it is beyond the plot
        /// area, leaving the ref points unchanged; on true they are filled by
        /// GetSeglineByOnePointAndK with the line through that anchor.
        /// </summary>
        private bool IsNextLineInsidePlotAera(Rect poltArea, double k, double absK, double xDiff,
            int i, double thirdPointdis, double arealeftTopDis, double areaRightTopDis, double arealeftBottomDis, double areaRightBottomDis,
                ref Point secondLineLeft, ref Point secondLineRight)
        {
            var tempX = _thirdPoint.X + xDiff * i;
            var tempYMI = _thirdPoint.Y;
            // A horizontal first line has xDiff 0, so lines are stepped vertically by
            // thirdPointdis instead, on the third point's side of the first line; the negated
            // spacing in the second pass reverses the direction. thirdPointdis is used only in
            // this case.
            if (k == 0)
            {
                if (_thirdPoint.Y > _firstPoint.Y)
                {
                    tempYMI = _thirdPoint.Y + thirdPointdis * i;
                }
                else
                {
                    tempYMI = _thirdPoint.Y + thirdPointdis * i * -1;
                }
            }
            Point newleft = new Point(tempX, tempYMI);
            var newleftdis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, newleft);
            // For k > 0, lines moved to positive xDiff are bounded by the top-right corner and the
            // others by the bottom-left; for k < 0 the bottom-right and top-left corners are used.
            if (k > 0)
            {
                if ((xDiff >= 0 && newleftdis > areaRightTopDis) || (xDiff < 0 && newleftdis > arealeftBottomDis))
                    return false;
            }
            else if (k < 0)
            {
                if ((xDiff >= 0 && newleftdis > areaRightBottomDis) || (xDiff < 0 && newleftdis > arealeftTopDis))
                    return false;
            }
            else if (newleft.Y > poltArea.Bottom || newleft.Y < poltArea.Top)
            {
                // A horizontal line is out once its Y leaves the plot area's top-to-bottom range.
                return false;
            }
            // Only the slope's magnitude is passed here, as in the first line's slope handling
            // elsewhere.
            DrawlineUtil.GetSeglineByOnePointAndK(poltArea, absK, newleft, ref secondLineLeft, ref secondLineRight);
            return true;
        }

    }
}
