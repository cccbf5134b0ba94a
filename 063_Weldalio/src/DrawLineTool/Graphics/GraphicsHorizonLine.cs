/*
 * Draws a horizontal price line from one key point, labelled with the price at its y position. The
 * extend-left and extend-right flags decide the span: the left edge of the plot area to the point,
 * the point to the right edge, or the full width. Draw and Contains compute that span the same
 * way. When the base class cannot restore the saved points, they are converted to price-only data
 * and restored again.
 */
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Interface.KLine;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;
using static Weldalio.DataVisualization.Component.DrawLineTool.DrawLineChartFunction;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// Only the first key point is used; its y gives the price and its x marks where a one-sided
    /// line ends.
    /// </summary>
    public class GraphicsHorizonLine : GraphicsCommon
    {
        /// <summary>
        /// ID
        /// </summary>
        public override int ID { get; } = 54;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get; } = "水平线";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="start"></param>
        public GraphicsHorizonLine(Point start) : base(start)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.DashLineType;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendRightLine;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsHorizonLine() : this(new Point())
        {
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // A line above or below the plot area is neither drawn nor marked as Shareable.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //水平线的Y坐标不在绘图区界限内，不绘制
            if (_firstPoint.Y > plotArea.Bottom || _firstPoint.Y < plotArea.Top)
            {
                return;
            }

            Shareable = true;
            // The full-width endpoints sit on the plot edges at the key point's height.
            Point startPoint = new Point(plotArea.Left, _firstPoint.Y);
            Point endPoint = new Point(plotArea.Right, _firstPoint.Y);

            // The label text is the y value at the line's height, formatted with the chart's digit
            // setting.
            var y = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            var s = DrawlineUtil.GetFormattedText(y.ToString(ChartFunction.GetDigit()), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
            // By default, the label sits 10 px right of the plot's left edge and 20 px above the
            // line. For a right-only line it moves beside the key point instead.
            var pY = new Point(plotArea.Left + 10, _firstPoint.Y - 20);
            //同时延伸左右两条线，保持现有样式
            if (this.IsExtendLeftLine && !this.IsExtendRightLine)
            {
                DrawTwoPointLine(drawingContext, _normalPen, startPoint, _firstPoint);
            }
            else if (!this.IsExtendLeftLine && this.IsExtendRightLine)
            {
                pY = new Point(this._firstPoint.X + 10, _firstPoint.Y - 20);
                DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, endPoint);
            }
            else
            {
                // This branch covers both flags set and both flags clear, so either combination
                // draws across the full plot width.
                DrawTwoPointLine(drawingContext, _normalPen, startPoint, endPoint);
            }

            drawingContext.DrawText(s, pY);

            if (SettingKeyPoints)
            {
                // The index mark is drawn only while key points are being set, offset left of and
                // below the point.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 包含区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An unplaced line (0,0) or a missing chart function never reports a hit.
            if ((_firstPoint.X == 0 && _firstPoint.Y == 0) || ChartFunction == null)
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //不在区域内范围内，检测直接跳过
            if (_firstPoint.Y > plotArea.Bottom || _firstPoint.Y < plotArea.Top)
            {
                return false;
            }
            //同时延伸左右两条线，保持现有样式
            if (this.IsExtendLeftLine && !this.IsExtendRightLine)
            {
                // Each branch tests the same span that Draw renders for that flag combination.
                return IsContainsPoint(point, new Point(plotArea.Left, _firstPoint.Y), _firstPoint);
            }
            else if (!this.IsExtendLeftLine && this.IsExtendRightLine)
            {
                return IsContainsPoint(point, _firstPoint, new Point(plotArea.Right, _firstPoint.Y));
            }
            else
            {
                return IsContainsPoint(point, new Point(plotArea.Left, _firstPoint.Y), new Point(plotArea.Right, _firstPoint.Y));
            }

        }

        /// <summary>
        /// 转换为关键点
        /// </summary>
        /// <param name="allDateTimes"></param>
        /// <param name="firstScreenPointMouseX"></param>
        /// <param name="firstScreenPointDate"></param>
        /// <param name="firstScreenPointInAllDataIndex"></param>
        /// <returns></returns>
        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // If the first restore fails, each saved point and the base point are reduced to
            // price-only data, then the restore is tried once more. That second result is
            // returned.
            if (!base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex))
            {
                if (XmlBasePoint != null)
                {
                    XmlBasePoint = GetOnlyPriceKeyPointData(XmlBasePoint);
                }
                List<KeyPointData> keyPointDataList = new List<KeyPointData>();
                // XmlPointData is replaced with a new list rather than changed in place.
                foreach (var item in XmlPointData)
                {
                    keyPointDataList.Add(GetOnlyPriceKeyPointData(item));

                }
                XmlPointData = keyPointDataList;
                return base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
            }
            return true;
        }
    }
}
