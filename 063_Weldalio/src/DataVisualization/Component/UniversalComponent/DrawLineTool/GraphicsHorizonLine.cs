/*
 * Draws a one-point horizontal line at the point's screen Y and writes the price at that Y beside
 * it. The line crosses the whole plot area, or only the part left or right of the point when
 * exactly one extension flag is set. Draw and Contains make the same three-way choice of span, so
 * the clickable part matches what is drawn. When restoring from saved key points fails, the saved
 * points are converted with GetOnlyPriceKeyPointData and the restore is tried once more.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using System.Xml.Serialization;
using Weldalio.DataObject.Output.ChartObject.ChartElement;
using Weldalio.DataVisualization.Component.UniversalComponent;
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsHorizonLine : OnePointGraphicsBase
    {
        public override int ID
        {
            get
            {
                return 54;
            }
        }

        public override string Name
        {
            get { return "水平线"; }
        }


        public GraphicsHorizonLine(Point start) : base(start)
        {
            //设置样式
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.DashLineType;

            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendRightLine;
        }

        public GraphicsHorizonLine() : this(new Point())
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // The bounds are inclusive: a line exactly on the top or bottom edge is still drawn.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //超出View不绘制
            if (_lineStart.Y > plotArea.Bottom || _lineStart.Y < plotArea.Top)
                return;
            // Shareable is only set here, on frames that pass the bounds check.
            Shareable = true;
            Brush brush = GetBrush();
            Pen pen = this.GetPen();

            Point left = new Point(plotArea.Left, _lineStart.Y);
            Point right = new Point(plotArea.Right, _lineStart.Y);

            // The label shows the chart value at the line's Y, formatted with the chart's digit
            // setting.
            var value = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            FormattedText formatText = Interface.ChartHelpers.GetFormattedText(value.ToString(ChartFunction.GetDigit()), brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
            // By default the label sits 10 px right of the plot's left edge and 20 px above the
            // line.
            Point valueTextMark = new Point(left.X + 10, _lineStart.Y - 20);
            if (this.IsExtendLeftLine && !this.IsExtendRightLine)
            {
                this.DrawTwoPointLine(drawingContext, pen, left, this._lineStart);
            }
            else if (!this.IsExtendLeftLine && this.IsExtendRightLine)
            {
                // When the line extends only to the right, the label moves next to the point,
                // since the left part is not drawn.
                valueTextMark = new Point(_lineStart.X + 10, _lineStart.Y - 20);
                this.DrawTwoPointLine(drawingContext, pen, _lineStart, right);
            }
            else
            {
                //不延伸或者都延伸都是画水平线
                this.DrawTwoPointLine(drawingContext, pen, left, right);
            }

            drawingContext.DrawText(formatText, valueTextMark);

            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // A start at (0,0), where the parameterless constructor places it, counts as not
            // placed.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //超出View不绘制
            if (_lineStart.Y > plotArea.Bottom || _lineStart.Y < plotArea.Top)
                return false;

            // Each branch tests the same span Draw strokes for the same flags.
            if (this.IsExtendLeftLine && !this.IsExtendRightLine)
            {
                return this.IsContainsPoint(point, new Point(plotArea.Left, _lineStart.Y), this._lineStart);
            }
            else if (!this.IsExtendLeftLine && this.IsExtendRightLine)
            {
                return this.IsContainsPoint(point, this._lineStart, new Point(plotArea.Right, _lineStart.Y));
            }

            return this.IsContainsPoint(point, new Point(plotArea.Left, _lineStart.Y), new Point(plotArea.Right, _lineStart.Y));
        }
        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // The retry runs only after a failed first attempt. The base point, if present, and
            // every saved point are converted, and the second attempt's result is returned as is.
            if (!base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex))
            {
                if (XmlBasePoint != null)
                    XmlBasePoint = this.GetOnlyPriceKeyPointData(XmlBasePoint);
                List<KeyPointData> list = new List<KeyPointData>();
                foreach (var item in XmlPointData)
                {
                    list.Add(this.GetOnlyPriceKeyPointData(item));
                }

                XmlPointData = list;

                return base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
            }
            return true;
        }
    }

}
