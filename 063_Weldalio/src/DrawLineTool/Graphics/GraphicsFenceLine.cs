/*
 * Draws and hit-tests a fence of parallel lines: a base line through the first two anchors, fitted
 * to the chart's plot area, plus copies repeated on both sides at a spacing set by the third point
 * until a copy would leave the plot area. Draw and Contains walk the same sequence of copies
 * through IsNextLineInsidePlotAera, so changes to one walk must be made to the other. A third
 * point with X or Y equal to -1 limits both to the base line.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Util;

namespace Weldalio.DrawLineTool.Graphics
{
    class GraphicsFenceLine : GraphicsCommon
    {
        /// <summary>
        /// The parameterless form leaves the shape unplaced: Contains returns false while the first
        /// point is (0,0), and a third point of (-1,-1) limits Draw and Contains to the base line.
        /// </summary>
        public GraphicsFenceLine()
            : this(new Point(0, 0), new Point(0, 0), new Point(-1, -1))
        {
        }

        public override int ID { get; } = 92;
        public override string Name { get; } = "栅形线";

        public GraphicsFenceLine(Point first, Point second, Point third)
            : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.DashLineType;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            var poltArea = ChartFunction.PlotAreaData().GetPlotArea();

            // firstLineLeft and firstLineRight start as the raw anchors and are replaced by the
            // base line's segment within the plot area; every later step measures from this
            // segment.
            DrawlineUtil.GetSeglineByTwoPoints(poltArea, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);
            DrawTwoPointLine(drawingContext, _normalPen, firstLineLeft, firstLineRight);
            // Shareable is only ever set to true in Draw, never cleared, and only when something
            // painted lies in the plot area.
            if (DrawlineUtil.IsLineCrossPlotArea(poltArea, firstLineLeft, firstLineRight))
            {
                Shareable = true;
            }

            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            // Slope of the fitted base line in screen units, where WPF's Y grows downward, so k >
            // 0 means the line falls to the right. Equal X values make this a floating-point
            // division by zero, which yields infinity or NaN rather than an exception.
            var k = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            // deltaDis, from GetMinDistance of the third point against the base line, is the
            // spacing between copies; with LineThickness 2, a value under 6 leaves only the base
            // line.
            var deltaDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);

            // 两个线距离太近时，不绘制
            if (deltaDis < 3 * LineThickness)
            {
                base.Draw(drawingContext);
                return;
            }

            var deltaXDis = GetXDiff(k, firstLineLeft);
            var absK = System.Math.Abs(k);
            var i = 0;

            var leftTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.TopLeft);
            var rightTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.TopRight);
            var leftBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.BottomLeft);
            var rightBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.BottomRight);

            var secondLineLeft = _firstPoint;
            var secondLineRight = _secondPoint;

            // Step i moves the third point by i times deltaXDis, so i = 0 paints the copy through
            // the third point itself and each later pass adds one more spacing on the same side;
            // the i > 1000 check caps the walk.
            while (true)
            {
                if (!IsNextLineInsidePlotAera(poltArea, k, absK, deltaXDis, i, deltaDis,
                    leftTopDis, rightTopDis, leftBottomDis, rightBottomDis, ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }
                if (i > 1000) { break; }
                i++;
                DrawTwoPointLine(drawingContext, this._normalPen, secondLineLeft, secondLineRight);
                Shareable = true;
            }

            // 绘制反方向,从2 开始循环
            i = 2;
            // Negating both offsets walks to the other side. For a sloped base line, i = 0 would
            // repeat the third point's copy and i = 1 would put the point back on the base line,
            // so i = 2 is the first copy one spacing beyond the base line.
            deltaXDis = -1 * deltaXDis;
            deltaDis = -1 * deltaDis;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(poltArea, k, absK, deltaXDis, i, deltaDis,
                    leftTopDis, rightTopDis, leftBottomDis, rightBottomDis, ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }
                if (i > 1000) { break; }
                DrawTwoPointLine(drawingContext, this._normalPen, secondLineLeft, secondLineRight);
                Shareable = true;
                i++;
            }

            DrawThreeKeyPointIndex(drawingContext);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Hit-testing replays Draw's geometry: the base segment first, then the same forward and
        /// backward walks, returning true on the first segment IsContainsPoint accepts.
        /// </summary>
        public override bool Contains(Point point)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            var poltArea = ChartFunction.PlotAreaData().GetPlotArea();
            var firstLineLeft = _firstPoint;
            var firstLineRight = _secondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(poltArea, _firstPoint, _secondPoint, ref firstLineLeft, ref firstLineRight);

            if (IsContainsPoint(point, firstLineLeft, firstLineRight))
            {
                return true;
            }

            // 只有两点
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }

            var k = (firstLineRight.Y - firstLineLeft.Y) / (firstLineRight.X - firstLineLeft.X);
            //三点不能构成一条线
            var deltaDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);
            if (deltaDis < 3 * LineThickness)
            {
                return false;
            }
            var deltaXDis = GetXDiff(k, firstLineLeft);
            var absK = System.Math.Abs(k);
            var i = 0;

            var leftTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.TopLeft);
            var rightTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.TopRight);
            var leftBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.BottomLeft);
            var rightBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, poltArea.BottomRight);

            var secondLineLeft = _firstPoint;
            var secondLineRight = _secondPoint;

            while (true)
            {
                // 构成的线不在绘制区范围内，则直接返回
                if (!IsNextLineInsidePlotAera(poltArea, k, absK, deltaXDis, i, deltaDis,
                    leftTopDis, rightTopDis, leftBottomDis, rightBottomDis, ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }

                if (IsContainsPoint(point, secondLineLeft, secondLineRight))
                {
                    return true;
                }
                if (i > 1000) { break; }
                i++;
            }

            // 绘制反方向,从2 开始循环
            i = 2;
            deltaXDis = -1 * deltaXDis;
            deltaDis = -1 * deltaDis;
            while (true)
            {
                // 构成的线不在绘制区范围内，则直接返回
                if (!IsNextLineInsidePlotAera(poltArea, k, absK, deltaXDis, i, deltaDis,
                    leftTopDis, rightTopDis, leftBottomDis, rightBottomDis, ref secondLineLeft, ref secondLineRight))
                {
                    break;
                }

                if (IsContainsPoint(point, secondLineLeft, secondLineRight))
                {
                    return true;
                }
                if (i > 1000) { break; }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Returns the horizontal gap between the third point and the base line at the third
        /// point's height. Example: k = 1, firstLineLeft (0,0), third point (10,4): the base line
        /// reaches Y 4 at X 4, so the result is 6. When k is 0 the third point's own X is kept and
        /// the result is 0.
        /// </summary>
        private double GetXDiff(double k, Point firstLineLeft)
        {
            var x3 = _thirdPoint.X;
            // 垂直
            if (k != 0)
            {
                x3 = ((_thirdPoint.Y - firstLineLeft.Y) / k) + firstLineLeft.X;
            }

            return _thirdPoint.X - x3;
        }


        /// <summary>
        /// Moves the third point i steps, returns false once that copy lies beyond the farthest
        /// plot-area corner on its side, and otherwise writes the copy's segment into the two ref
        /// points.
        /// </summary>
        private bool IsNextLineInsidePlotAera(Rect poltArea, double k, double absK, double xDiff, int i, double thirdPointdis,
                                              double arealeftTopDis, double areaRightTopDis, double arealeftBottomDis, double areaRightBottomDis,
                                              ref Point secondLineLeft, ref Point secondLineRight)
        {
            var x3 = _thirdPoint.X + (xDiff * i);

            // 水平线，需要左右移动
            var y3 = _thirdPoint.Y;
            // A horizontal base line gives xDiff 0, so copies step vertically by thirdPointdis
            // instead, toward the side of the first point on which the third point lies.
            if (k == 0)
            {
                if (_thirdPoint.Y > _firstPoint.Y)
                {
                    y3 = _thirdPoint.Y + (thirdPointdis * i);
                }
                else
                {
                    y3 = _thirdPoint.Y + (thirdPointdis * i * -1);
                }
            }

            // 判断当前线是否在绘制区内
            var thirdPoint = new Point(x3, y3);

            // 计算 thirdP 到first Second 的距离
            var disTo23 = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, thirdPoint);

            // In screen coordinates a line with k > 0 falls to the right, so copies shifted right
            // head toward the top-right corner and copies shifted left toward the bottom-left; for
            // k < 0 the pairs are bottom-right and top-left. Past that corner's distance no part
            // of the copy meets the rectangle.
            if (k > 0)
            {
                if (((xDiff >= 0) && disTo23 > areaRightTopDis) || ((xDiff < 0) && disTo23 > arealeftBottomDis))
                {
                    return false;
                }
            }
            else if (k < 0)
            {
                if (((xDiff >= 0) && disTo23 > areaRightBottomDis) || ((xDiff < 0) && disTo23 > arealeftTopDis))
                {
                    return false;
                }
            }
            else
            {
                if ((thirdPoint.Y > poltArea.Bottom) || (thirdPoint.Y < poltArea.Top))
                {
                    return false;
                }
            }

            DrawlineUtil.GetSeglineByOnePointAndK(poltArea, absK, thirdPoint, ref secondLineLeft, ref secondLineRight);
            return true;
        }
    }
}
