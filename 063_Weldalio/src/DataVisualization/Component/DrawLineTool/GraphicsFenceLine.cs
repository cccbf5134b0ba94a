/*
 * Draws a fence of evenly spaced parallel lines. A base line through the first two points is
 * clipped to the plot area, and copies are repeated at the third point's offset on both sides
 * until they leave the plot area. Draw and Contains run the same two stepping loops over
 * IsNextLineInsidePlotAera. That method turns a step index into a point on the next line and,
 * while that line still reaches the plot area, writes its clipped ends into the ref points.
 * GetXDiff supplies the horizontal step, and DrawlineUtil.GetMinDistance supplies the spacing and
 * the corner distances used as stopping limits.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsFenceLine : ThreePointGraphicsBase
    {
        public GraphicsFenceLine()
            : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        public override int ID { get; } = 92;
        public override string Name { get; } = "栅形线";


        /// <summary>
        /// Style defaults come from the fence-line entry of NewLinePropertyManger, and the
        /// parameterless constructor passes (-1,-1) as the third point.
        /// </summary>
        public GraphicsFenceLine(Point first, Point second, Point third) : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FenceLine.DashLineType;
        }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            //画第一条线
            Pen pen = GetPen();
            Point firstPoint = _firstPoint;
            Point secondPoint = _secondPoint;
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();

            DrawlineUtil.GetSeglineByTwoPoints(area, _firstPoint, _secondPoint, ref firstPoint, ref secondPoint);
            DrawTwoPointLine(drawingContext, pen, firstPoint, secondPoint);

            // Unlike the channel line, one coordinate at -1 is enough here to draw only the base
            // line.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            //另一条线的倾斜角度
            double k = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
            // distance is the third point's distance from the base line as GetMinDistance computes
            // it. It sets the spacing between lines and, for a flat base line, the Y step used by
            // IsNextLineInsidePlotAera.
            double distance = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);

            //如果距离小于3倍的线宽，就不进行绘制
            if (distance < LineThickness * 3)
            {
                // This exit is taken when the spacing is under three line widths, for example
                // under 6 at LineThickness 2, and it leaves only the base line drawn.
                base.Draw(drawingContext);
                return;
            }

            //另一条线start和end的diff
            double xDiff = GetXDiff(k, firstPoint);

            double absK = Math.Abs(k);
            int i = 0;

            //四个角点到基础线的距离
            double disleftTop = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.TopLeft);
            double disRightTop = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.TopRight);
            double dislefBottom = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.BottomLeft);
            double disRightBottom = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.BottomRight);

            // The four corner distances are the farthest a fence line can lie from the base line
            // and still cross the plot area. nextLineLeft and nextLineRight are only outputs and
            // are overwritten for each accepted line.
            Point nextLineLeft = _firstPoint, nextLineRight = _secondPoint;
            while (true)
            {
                // Step i = 0 is the line through the third point itself, and each later step adds
                // one offset, so lines lie 1, 2, 3… offsets from the base line, with 1000 steps as
                // a hard cap. Example: base through (0,0) and (10,10), third at (10,0), xDiff 10:
                // candidates (10,0), (20,0), (30,0).
                if (!IsNextLineInsidePlotAera(area, k, absK, xDiff, i, distance, disleftTop, disRightTop
                    , dislefBottom, disRightBottom, ref nextLineLeft, ref nextLineRight)
                    || i > 1000)
                {
                    break;
                }
                else
                {
                    i++;
                    //下一条线画出来的条件是，在可绘图区域内
                    DrawTwoPointLine(drawingContext, pen, nextLineLeft, nextLineRight);
                }
            }

            //算另一边的线
            i = 2;
            // The other side starts at i = 2 with xDiff and distance negated, so the first
            // candidate is the third point's mirror one offset past the base line, (-10,0) in the
            // example above, then (-20,0). Starting at 1 would place a line on the base line
            // itself.
            xDiff *= -1;
            distance *= -1;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(area, k, absK, xDiff, i, distance, disleftTop, disRightTop
                    , dislefBottom, disRightBottom, ref nextLineLeft, ref nextLineRight)
                    || i > 1000)
                {
                    break;
                }
                else
                {
                    //下一条线画出来的条件是，在可绘图区域内
                    DrawTwoPointLine(drawingContext, pen, nextLineLeft, nextLineRight);
                    i++;
                }
            }

            DrawThreeKeyPointIndex(drawingContext);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断某点是否在图形内部
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A first point at (0,0) never counts as a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            //这里只在一条线上进行判断
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();
            Point firstPoint = _firstPoint;
            Point secondPoint = _secondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(area, _firstPoint, _secondPoint, ref firstPoint, ref secondPoint);
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = secondPoint;

            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // While the third point has a -1 coordinate, only the base line can be hit.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }

            //另一条线的倾斜角度
            double k = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
            double distance = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);

            //如果距离小于3倍的线宽，就不进行绘制
            if (distance < LineThickness * 3)
            {
                // Lines too close together to be drawn cannot be hit either.
                return false;
            }

            //另一条线start和end的diff
            double xDiff = GetXDiff(k, firstPoint);

            double absK = Math.Abs(k);
            int i = 0;

            //四个角点到基础线的距离
            double disleftTop = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.TopLeft);
            double disRightTop = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.TopRight);
            double dislefBottom = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.BottomLeft);
            double disRightBottom = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, area.BottomRight);

            Point nextLineLeft = _firstPoint, nextLineRight = _secondPoint;
            // This loop follows Draw's stepping rules but returns as soon as one generated line is
            // hit.
            while (true)
            {
                if (!IsNextLineInsidePlotAera(area, k, absK, xDiff, i, distance, disleftTop, disRightTop
                    , dislefBottom, disRightBottom, ref nextLineLeft, ref nextLineRight))
                {
                    break;
                }

                _lineGeometry.StartPoint = nextLineLeft;
                _lineGeometry.EndPoint = nextLineRight;

                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
                if (i > 1000)
                    break;
                i++;
            }

            //算另一边的线
            i = 2;
            xDiff *= -1;
            distance *= -1;
            while (true)
            {
                if (!IsNextLineInsidePlotAera(area, k, absK, xDiff, i, distance, disleftTop, disRightTop
                    , dislefBottom, disRightBottom, ref nextLineLeft, ref nextLineRight))
                {
                    break;
                }
                
                _lineGeometry.StartPoint = nextLineLeft;
                _lineGeometry.EndPoint = nextLineRight;

                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
                if (i > 1000)
                    break;
                i++;
            }

            return false;
        }

        /// <summary>
        /// 获取该根线画出的线和起始线在X轴上的距离
        /// </summary>
        /// <param name="k"></param>
        /// <param name="firstLineLeft"></param>
        /// <returns></returns>
        private double GetXDiff(double k, Point firstLineLeft)
        {
            //先算一根线上面的几个点
            double pointB = _thirdPoint.X;

            // pointB is the X where the base line through firstLineLeft with slope k reaches the
            // third point's Y, and the result is the third point's horizontal distance from it.
            // For a flat line pointB stays at the third point's X, so the result is 0 and stepping
            // happens in Y instead.
            if (k != 0)
            {
                pointB = (_thirdPoint.Y - firstLineLeft.Y) / k + firstLineLeft.X;
            }

            //另一条线start和end的diff
            return _thirdPoint.X - pointB;
        }

        /// <summary>
        /// 获取下一条线
        /// </summary>
        /// <param name="poltArea">绘图区域</param>
        /// <param name="k">斜率</param>
        /// <param name="absK">斜率绝对值</param>
        /// <param name="xDiff">两边线的差</param>
        /// <param name="i"></param>
        /// <param name="thirdPointdis">另一条线的起点距离指定点的距离</param>
        /// <param name="arealeftTopDis">左上角距离基础线的距离</param>
        /// <param name="areaRightTopDis">右上角距离基础线的距离</param>
        /// <param name="arealeftBottomDis">左下角距离基础线的距离</param>
        /// <param name="areaRightBottomDis">右下角距离基础线的距离</param>
        /// <param name="secondLineLeft">下一根线的左起点</param>
        /// <param name="secondLineRight">下一跟线的右起点</param>
        /// <returns></returns>
        private bool IsNextLineInsidePlotAera(Rect poltArea, double k, double absK, double xDiff, int i, double thirdPointdis, double arealeftTopDis, double areaRightTopDis, double arealeftBottomDis, double areaRightBottomDis, ref Point secondLineLeft, ref Point secondLineRight)
        {
            // The candidate is the third point shifted by i horizontal steps along its own Y. For
            // a sloped base line this places it on the parallel line i offsets beyond the third
            // point's line.
            double xDouble = _thirdPoint.X + xDiff * i;
            double yDouble = _thirdPoint.Y;

            // A flat base line gives xDiff 0, so the candidate moves in Y by thirdPointdis per
            // step toward the third point's side, and a negated thirdPointdis moves it to the
            // other side. Example: base Y 100, third Y 120, spacing 20: i = 1 gives 140, and i = 2
            // on the other side gives 80.
            if (k == 0)
            {
                if (_thirdPoint.Y > _firstPoint.Y)
                {
                    yDouble = _thirdPoint.Y + thirdPointdis * i;
                }
                else
                {
                    yDouble = _thirdPoint.Y + thirdPointdis * i * -1;
                }
            }

            Point newNextThridPoint = new Point(xDouble, yDouble);
            //获取该点距离基础线的距离，如果该距离大于指定的几个范围，则该根线不再有意义
            double disthird = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, newNextThridPoint);
            //斜率大于0时
            if (k > 0)
            {
                if ((xDiff >= 0 && disthird > areaRightTopDis) || (xDiff < 0 && disthird > arealeftBottomDis))
                {
                    return false;
                }
            }
            else if (k < 0)
            {
                if ((xDiff >= 0 && disthird > areaRightBottomDis) || (xDiff < 0 && disthird > arealeftTopDis))
                {
                    return false;
                }
            }
            else
            {
                // For a flat base line the check is only whether the candidate's Y still lies
                // between the plot's top and bottom.
                if (newNextThridPoint.Y > poltArea.Bottom || newNextThridPoint.Y < poltArea.Top)
                {
                    return false;
                }
            }
            // Only an accepted line writes its clipped ends into the refs. On false they keep the
            // previous line's ends.
            DrawlineUtil.GetSeglineByOnePointAndK(poltArea, absK, newNextThridPoint, ref secondLineLeft, ref secondLineRight);

            return true;
        }
    }
}
