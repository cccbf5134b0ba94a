/*
 * Draws a pair of parallel lines. The first runs through key points 1 and 2, clipped to the plot
 * area. The second passes through key point 3 with a slope taken from points 1 and 2. Point 3
 * starts at (-1,-1), which means it has not been placed, and then only the first line is drawn and
 * hit-tested.
 */
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;
using static Weldalio.DataVisualization.Component.DrawLineTool.DrawLineChartFunction;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 平行线
    /// </summary>
    public class GraphicsParallelLine : GraphicsCommon
    {
        /// <summary>
        /// ID
        /// </summary>
        public override int ID { get; } = 36;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get; } = "平行线";

        #region ============ 构造函数 ============

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsParallelLine() : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        public GraphicsParallelLine(Point point1, Point point2, Point point3) : base(point1, point2, point3)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.DashLineType;
        }

        #endregion

        #region ============ 公共方法 ============

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            //根据限制线计算绘图线段上的两个点
            var newP1 = _firstPoint;
            // The ref arguments receive the first line's ends on the plot area's boundary; they
            // start as the key points.
            var newP2 = _secondPoint;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref newP1, ref newP2);

            //先绘制第一条线
            DrawTwoPointLine(drawingContext, _normalPen, newP1, newP2);
            //判断线和绘图区是否相交 true-相交  false-不相交
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, newP1, newP2))
            {
                // Shareable becomes true if either line crosses the plot area and is never cleared
                // here.
                Shareable = true;
            }

            //准备第二条线
            if (_thirdPoint.X != -1 && _thirdPoint.Y != -1)
            {
                var oldP1 = _firstPoint;
                var oldP2 = _secondPoint;
                // k is the absolute slope of points 1 and 2; for example, (0,0) and (10,5) give
                // 0.5. It sets the direction of the line through point 3.
                var k = Math.Abs((oldP1.Y - oldP2.Y) / (oldP1.X - oldP2.X));
                DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, _thirdPoint, ref oldP1, ref oldP2);
                //再绘制第二条线
                DrawTwoPointLine(drawingContext, _normalPen, oldP1, oldP2);
                //判断线和绘图区是否相交 true-相交  false-不相交
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, oldP1, oldP2))
                {
                    Shareable = true;
                }
            }

            // The three key-point index marks are drawn after both lines, so they appear above
            // them.
            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 点击区域碰撞检测
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An unplaced first point (0,0) never reports a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            //根据限制线计算绘图线段上的两个点
            var newP1 = _firstPoint;
            var newP2 = _secondPoint;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref newP1, ref newP2);
            if (IsContainsPoint(point, newP1, newP2))
            {
                return true;
            }

            //准备第二条线
            // Contains tests the second line only once point 3 is placed, as Draw does.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }
            var oldP1 = _firstPoint;
            var oldP2 = _secondPoint;
            // The same absolute slope as in Draw is computed here as a ratio of absolute values.
            var k = Math.Abs(oldP1.Y - oldP2.Y) / Math.Abs(oldP1.X - oldP2.X);
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, _thirdPoint, ref oldP1, ref oldP2);

            // The shared line geometry is set to the second line's ends before the hit test.
            _lineGeometry.StartPoint = oldP1;
            _lineGeometry.EndPoint = oldP2;
            return IsContainsPoint(point, oldP1, oldP2);
        }
        #endregion
    }
}
