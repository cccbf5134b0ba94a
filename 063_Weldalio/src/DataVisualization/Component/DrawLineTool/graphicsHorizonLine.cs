/*
 * Draws a one-point horizontal line across the full width of the plot area at the anchor's Y,
 * labelled with the data value that Y maps to. Only the Y coordinate decides visibility: Draw and
 * Contains both skip the line when Y is above the top or below the bottom of the plot area. Both
 * also build the same left-to-right segment. When saved points are loaded, each point is reduced
 * to its price data before the base conversion runs.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsHorizonLine : OnePointGraphicsBase
    {
        public override int ID => 54;
        public override string Name => "水平线";

        /// <summary>
        /// Style is taken from NewDrawlineDefaultProperty.HorizonLine; no extend flag is read for
        /// this one-point tool.
        /// </summary>
        public GraphicsHorizonLine(Point start) : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.DashLineType;
            
        }

        public GraphicsHorizonLine() : this(new Point())
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The anchor's X is not checked, so the line is still drawn when its anchor lies left
            // or right of the plot area, as long as its Y is in range.
            if (_lineStart.Y > plotArea.Bottom || _lineStart.Y < plotArea.Top)
            {
                return;
            }
            Brush brush = GetBrush();
            //水平线
            Pen pen = Theme.Pens.CreateFrozenPen(brush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));

            //确定水平线两个端点
            Point leftPoint = new Point(plotArea.Left, _lineStart.Y);
            Point rightPoint = new Point(plotArea.Right, _lineStart.Y);

            // Converts the pixel Y back to a chart value; the label text uses the digit format
            // string from ChartFunction.GetDigit().
            double value = ChartFunction.GetYValueByMouseY(_lineStart.Y);

            //写入文字
            FormattedText formattedText = Weldalio.Interface.ChartHelpers.GetFormattedText(value.ToString(ChartFunction.GetDigit()), brush, Theme.Fonts[FontKeys.Smallest]);
            // The value label sits 10 px inside the left edge of the plot area and 20 px above the
            // line.
            Point point = new Point(leftPoint.X + 10, _lineStart.Y - 20);

            // The text is drawn before the line, so the line paints over any part of the label it
            // crosses.
            drawingContext.DrawText(formattedText, point);

            DrawTwoPointLine(drawingContext, pen, leftPoint, rightPoint);

            //刻度点
            if (SettingKeyPoints)
            {
                // The single index label is offset 15 px left of and 6 px below the anchor.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
            }
            
            base.Draw(drawingContext);

        }

        public override bool Contains(Point point)
        {
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Uses the same vertical range test as Draw, so a line that is not drawn cannot be
            // hit.
            if (_lineStart.Y > plotArea.Bottom || _lineStart.Y < plotArea.Top)
            {
                return false;
            }

            //确定水平线两个端点
            Rect dataArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point leftPoint = new Point(dataArea.Left, _lineStart.Y);
            Point rightPoint = new Point(dataArea.Right, _lineStart.Y);

            // Hit-testing spans the full plot-area width, matching the drawn segment rather than
            // the anchor's X.
            _lineGeometry.StartPoint = leftPoint;
            _lineGeometry.EndPoint = rightPoint;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            //xml加载过来的由于要跟 MD 同步数据，是屏幕的价格数据转化而来，只需要使用价格数据
            if(XmlBasePoint != null)
            {
                // XmlBasePoint is optional and is converted only when present; XmlPointData is
                // then replaced by a new list of converted entries in the same order.
                XmlBasePoint = GetOnlyPriceKeyPointData(XmlBasePoint);
            }
            List<KeyPointData> list = new List<KeyPointData>();
            foreach(KeyPointData kp in XmlPointData)
            {
                list.Add(GetOnlyPriceKeyPointData(kp));
            }
            XmlPointData = list;
            // The base conversion then runs on the price-only points.
            return base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
        }
    }
}
