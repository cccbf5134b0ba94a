/*
 * Draws a channel of three parallel lines on the chart and hit-tests the same lines. The base line
 * runs through the first and second points, stretched or cut to the plot area by
 * DrawlineUtil.GetSeglineByTwoPoints. A second line of the same steepness passes through the third
 * point, and a third passes through that point mirrored across the base line. Draw and Contains
 * repeat the same geometry, so a change to how the lines are derived must be made in both.
 * Contains reuses the inherited _lineGeometry and _hitTestPen, setting the geometry's ends again
 * before each test.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 通道线
    /// </summary>
    public class GraphicsChannelLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsChannelLine()
            : this(new Point(), new Point(), new Point(-1, -1))
        {

        }
        public override int ID { get; } = 47;
        public override string Name { get; } = "通道线";

        /// <summary>
        /// Styles come from the channel-line defaults of NewLinePropertyManger after the base has
        /// stored the three points. The parameterless constructor passes (-1,-1) as the third
        /// point, and for that point Draw paints only the base line.
        /// </summary>
        public GraphicsChannelLine(Point first, Point second, Point third)
            : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ChannelLine.DashLineType;
        }

        #region 方法函数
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

            // Both coordinates must be -1 for this early exit, and the key point labels from
            // DrawThreeKeyPointIndex are skipped with it.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            //另一条线的倾斜角度
            double k = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
            double absK = Math.Abs(k);

            DrawlineUtil.GetSeglineByOnePointAndK(area, absK, _thirdPoint, ref firstPoint, ref secondPoint);
            DrawTwoPointLine(drawingContext, pen, firstPoint, secondPoint);

            // pointB is the X where the base line reaches the third point's Y, so diffX is the
            // third point's horizontal offset from the base line. Example: base through (0,0) and
            // (10,10), k = 1, third at (10,0): pointB = 0, diffX = 10, pointC = -10, so the mirror
            // line runs through (-10,0).
            double pointB = _thirdPoint.X;
            if (k != 0)
            {
                pointB = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }

            //另一条线start和end的diff
            double diffX = _thirdPoint.X - pointB;

            double pointC = _thirdPoint.X - diffX * 2;
            double pointCY = _thirdPoint.Y;
            // With a flat base line diffX is 0, so the mirror is taken in Y instead: a base line
            // at Y 100 and a third point at Y 130 give pointCY 70.
            if (k == 0)
            {
                pointCY = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }
            Point pointc1 = new Point(pointC, pointCY);
            DrawlineUtil.GetSeglineByOnePointAndK(area, absK, pointc1, ref firstPoint, ref secondPoint);
            DrawTwoPointLine(drawingContext, pen, firstPoint, secondPoint);

            DrawThreeKeyPointIndex(drawingContext);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断某点是否在图形内部
        /// </summary>
        /// <param name="pointChannel"></param>
        /// <returns></returns>
        public override bool Contains(Point pointChannel)
        {
            // A first point at (0,0), as the parameterless constructor leaves it, never counts as
            // a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            //这里只在一条线上进行判断
            Point firstPoint = _firstPoint;
            Point secondPoint = _secondPoint;
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();

            DrawlineUtil.GetSeglineByTwoPoints(area, _firstPoint, _secondPoint, ref firstPoint, ref secondPoint);
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = secondPoint;

            // Lines are tested in the order Draw paints them, and the first hit ends the search.
            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
            {
                return true;
            }

            //另一条线的倾斜角度
            double k = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
            double absK = Math.Abs(k);

            DrawlineUtil.GetSeglineByOnePointAndK(area, absK, _thirdPoint, ref firstPoint, ref secondPoint);
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = secondPoint;

            if (_lineGeometry.StrokeContains(_hitTestPen, pointChannel))
            {
                return true;
            }

            double pointB = _thirdPoint.X;
            if (k != 0)
            {
                pointB = (_thirdPoint.Y - _firstPoint.Y) / k + _firstPoint.X;
            }

            //另一条线start和end的diff
            double diffX = _thirdPoint.X - pointB;

            double pointC = _thirdPoint.X - diffX * 2;
            double pointCY = _thirdPoint.Y;
            if (k == 0)
            {
                pointCY = _firstPoint.Y - _thirdPoint.Y + _firstPoint.Y;
            }

            Point pointc1 = new Point(pointC, pointCY);
            DrawlineUtil.GetSeglineByOnePointAndK(area, absK, pointc1, ref firstPoint, ref secondPoint);
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = secondPoint;

            return _lineGeometry.StrokeContains(_hitTestPen, pointChannel);
        }

        #endregion
    }
}
