/*
 * Draws a fence of evenly spaced parallel lines: the base line through the first two points spans
 * the plot area, and the third point sets the gap, with copies repeated on both sides until they
 * leave the plot area. Draw and Contains walk the same sequence of lines through
 * IsNextLineInsidePlotAera, one to render and one to hit test, so any change to the stepping must
 * be made in both. No parallels appear while either coordinate of the third point is -1 or while
 * the third point is closer to the base line than three line thicknesses.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 栅形线
    /// </summary>
    internal class GraphicsFenceLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// A third point of (-1, -1) means it has not been placed yet.
        /// </summary>
        public GraphicsFenceLine()
            : this(new Point(), new Point(), new Point(-1, -1))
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
            Pen p = GetPen();
            Point lineleft = _firstPoint;
            Point lineright = _secondPoint;

            Rect plotArea = ChartFunction.GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref lineleft, ref lineright);
            DrawTwoPointLine(drawingContext, p, lineleft, lineright);
            // VertifyShareable is called for the base line only; each parallel sets Shareable
            // directly once drawn.
            VertifyShareable(lineleft, lineright, false);

            //不绘制平行线
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            //绘制平行线
            double k = (lineright.Y - lineleft.Y) / (lineright.X - lineleft.X);

            // distance is how far the third point lies from the base line by GetMinDistance, and
            // it becomes the gap between neighbouring lines. Below three line thicknesses, e.g.
            // under 6 for a thickness of 2, only the base line is drawn.
            double distance = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);
            if (distance < 3 * LineThickness)
            {
                base.Draw(drawingContext);
                return;
            }

            // xdiff is the horizontal gap between the base line and the third point at the third
            // point's height. Example: base line meeting that height at x = 4 and third point at x
            // = 10 give xdiff = 6, so the first pass anchors lines at x = 10, 16, 22 and so on.
            double xdiff = GetXDiff(k, lineleft);
            double absk = Math.Abs(k);

            #region 绘制向上 向右
            // index counts steps from the third point: 0 is the line through the third point
            // itself, 1 the next one further out, and so on.
            int index = 0;
            // Corner distances from the base line bound how far out a parallel can lie and still
            // cross the plot area; IsNextLineInsidePlotAera stops once a line is further than the
            // relevant corner.
            double plotareaLeftTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.TopLeft);
            double plotareaRightTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.TopRight);
            double plotareaLeftBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.BottomLeft);
            double plotareaRightBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.BottomRight);
            Point secondlineleft = _firstPoint;
            Point secondlineright = _secondPoint;
            while (true)
            {
                //计算这条线的左右y起点，如果在绘图区域内返回true
                bool ret = IsNextLineInsidePlotAera(plotArea, k, absk, xdiff, index, distance, plotareaLeftTopDis,
                    plotareaRightTopDis, plotareaLeftBottomDis, plotareaRightBottomDis, ref secondlineleft, ref secondlineright);
                if (!ret)
                {
                    break;
                }

                // The index cap ends the loop after about a thousand lines, bounding the work when
                // the gap is tiny compared with the plot area.
                if (index > 1000)
                {
                    break;
                }
                index++;
                DrawTwoPointLine(drawingContext, p, secondlineleft, secondlineright);
                Shareable = true;
            }
            #endregion

            #region 绘制向下 向左
            // The second pass reverses the step and starts at index 2, because index 1 in that
            // direction falls back onto the base line already drawn. In the example the anchors
            // become 10 - 12 = -2, then -8 and so on, six apart on the other side of x = 4.
            index = 2;
            xdiff = -1 * xdiff;
            distance = -1 * distance;
            while (true)
            {
                //计算这条线的左右y起点，如果在绘图区域内返回true
                bool ret = IsNextLineInsidePlotAera(plotArea, k, absk, xdiff, index, distance, plotareaLeftTopDis,
                    plotareaRightTopDis, plotareaLeftBottomDis, plotareaRightBottomDis, ref secondlineleft, ref secondlineright);
                if (!ret)
                {
                    break;
                }

                if (index > 1000)
                {
                    break;
                }
                DrawTwoPointLine(drawingContext, p, secondlineleft, secondlineright);
                Shareable = true;
                index++;
            }
            #endregion

            #region 绘制关键点
            DrawThreeKeyPointIndex(drawingContext);
            #endregion

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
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
            _lineGeometry.StartPoint = lineleft;
            _lineGeometry.EndPoint = lineright;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
                return true;
            //如果没有绘制平行线
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }
            //绘制平行线
            double k = (lineright.Y - lineleft.Y) / (lineright.X - lineleft.X);

            double distance = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, _thirdPoint);
            if (distance < 3 * LineThickness)
            {
                return false;
            }

            double xdiff = GetXDiff(k, lineleft);
            double absk = Math.Abs(k);

            #region 绘制向上 向右
            int index = 0;
            double plotareaLeftTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.TopLeft);
            double plotareaRightTopDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.TopRight);
            double plotareaLeftBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.BottomLeft);
            double plotareaRightBottomDis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, plotArea.BottomRight);
            Point secondlineleft = _firstPoint;
            Point secondlineright = _secondPoint;
            while (true)
            {
                //计算这条线的左右y起点，如果在绘图区域内返回true
                bool ret = IsNextLineInsidePlotAera(plotArea, k, absk, xdiff, index, distance, plotareaLeftTopDis,
                    plotareaRightTopDis, plotareaLeftBottomDis, plotareaRightBottomDis, ref secondlineleft, ref secondlineright);
                if (!ret)
                {
                    break;
                }

                // Each parallel is tested as soon as it is computed, and the first hit returns.
                _lineGeometry.StartPoint = secondlineleft;
                _lineGeometry.EndPoint = secondlineright;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    return true;

                if (index > 1000)
                {
                    break;
                }
                index++;
            }
            #endregion

            #region 绘制向下 向左
            // Same reversal as in Draw: starting at 2 skips the base line, which was tested first.
            index = 2;
            xdiff = -1 * xdiff;
            distance = -1 * distance;
            while (true)
            {
                //计算这条线的左右y起点，如果在绘图区域内返回true
                bool ret = IsNextLineInsidePlotAera(plotArea, k, absk, xdiff, index, distance, plotareaLeftTopDis,
                    plotareaRightTopDis, plotareaLeftBottomDis, plotareaRightBottomDis, ref secondlineleft, ref secondlineright);
                if (!ret)
                {
                    break;
                }

                _lineGeometry.StartPoint = secondlineleft;
                _lineGeometry.EndPoint = secondlineright;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    return true;

                if (index > 1000)
                {
                    break;
                }
                index++;
            }
            #endregion

            return false;
        }

        /// <summary>
        /// 绘制得到 从左向右的 平行线 里面 第三个点所在的线与第一个点所在的线 x轴上的偏移量
        /// </summary>
        private double GetXDiff(double k, Point firstLineLeft)
        {
            // Gives 0 for a horizontal base line, where IsNextLineInsidePlotAera steps in y
            // instead; otherwise the third point's x minus the base line's x at the third point's
            // y.
            double firstlinexdiff = _thirdPoint.X;
            if (k != 0)
            {
                firstlinexdiff = (_thirdPoint.Y - firstLineLeft.Y) / k + firstLineLeft.X;
            }
            return _thirdPoint.X - firstlinexdiff;
        }

        /// <summary>
        /// 计算给定k情况下，第n条线是否在绘图区域里面,将起点终点传入secondLineLeft，secondLineRight
        /// </summary>
        /// <param name="secondLineLeft">平移后第n条线的起点</param>
        /// <param name="secondLineRight">平移后第n条线的终点</param>
        private bool IsNextLineInsidePlotAera(Rect poltArea, double k, double absK, double xDiff, int i, double thirdPointdis,
            double arealeftTopDis, double areaRightTopDis, double arealeftBottomDis, double areaRightBottomDis,
            ref Point secondLineLeft, ref Point secondLineRight)
        {
            //平移以后的第i条线
            double _secondlineLeftX = _thirdPoint.X + xDiff * i;
            // Line i is anchored i steps of xDiff from the third point at the same y.
            double _secondlineLeftY = _thirdPoint.Y;
            if (k == 0)
            {
                // For a horizontal base line the anchor moves thirdPointdis per index away from
                // the base line on the third point's side, and a negated thirdPointdis reverses
                // that. Example: base y 100, third y 130, gap 30 give 130, 160 and so on, then 70,
                // 40 and so on in the second pass.
                _secondlineLeftY = _thirdPoint.Y > _firstPoint.Y ? _thirdPoint.Y + thirdPointdis * i : _thirdPoint.Y + thirdPointdis * i * -1;
            }
            Point secondlineleft = new Point(_secondlineLeftX, _secondlineLeftY);
            double dis = DrawlineUtil.GetMinDistance(k, _firstPoint, _secondPoint, secondlineleft);
            // For k > 0 a step with xDiff >= 0 heads toward the top-right corner and with xDiff <
            // 0 toward the bottom-left, so a line further from the base line than that corner is
            // past the plot area.
            if (k > 0)
            {
                //不满足计算的条件了，直接跳出
                if ((xDiff >= 0 && dis > areaRightTopDis)
                    || (xDiff < 0 && dis > arealeftBottomDis))
                {
                    return false;
                }
            }
            else if (k < 0)
            {
                // For k < 0 the matching corners are bottom-right for xDiff >= 0 and top-left for
                // xDiff < 0.
                if ((xDiff >= 0 && dis > areaRightBottomDis)
                    || (xDiff < 0 && dis > arealeftTopDis))
                {
                    return false;
                }
            }
            else
            {
                // With k == 0 the anchor's y is compared directly with the plot's top and bottom.
                if (secondlineleft.Y > poltArea.Bottom || secondlineleft.Y < poltArea.Top)
                {
                    return false;
                }
            }

            // Only an accepted line has its end points written back through the ref parameters;
            // after a rejection they keep the previous line's values.
            DrawlineUtil.GetSeglineByOnePointAndK(poltArea, absK, secondlineleft, ref secondLineLeft, ref secondLineRight);
            return true;
        }
    }
}
