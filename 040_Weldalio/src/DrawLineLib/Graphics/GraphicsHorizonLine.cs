/*
 * Draws a horizontal line through one anchor, either across the whole plot area or only to its
 * left or right according to the extend flags, with the anchor's price printed beside it. Contains
 * follows the same span choices as Draw, so a hit matches what is painted. XmlPointToKeyPoint
 * retries restoring from saved data with only the prices kept when the first attempt fails.
 */
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsHorizonLine : OnePointGraphicsBase
    {
        public override int ID { get; } = 54;

        public override string Name { get; } = "水平线";

        public GraphicsHorizonLine(Point start) : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.DashLineType;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.IsExtendRightLine;
        }

        public GraphicsHorizonLine() : this(new Point(0, 0))
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var rect = ChartFunction.GetPlotArea();
            // An anchor strictly above or below the plot area draws nothing.
            if (_lineStart.Y > rect.Bottom || _lineStart.Y < rect.Top)
            {
                return;
            }
            //水平单价线，当画出来的时候，直接颜色显示
            Shareable = true;
            var brush = GetBrush();
            var pen = GetPen();
            var left = new Point(rect.Left, _lineStart.Y);
            var right = new Point(rect.Right, _lineStart.Y);
            // The label shows the anchor's price, placed 10 px right of the plot's left edge and
            // 20 px above the line.
            var val = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            var text = HelperFunctions.GetFormattedText(val.ToString(ChartFunction.GetDigit()), brush, Theme.Fonts[FontKeys.Smallest]);
            var textPt = new Point(left.X + 10, _lineStart.Y - 20);
            //注意IsExtendLeftLine和IsExtendRightLine的Start和End代表的方向，切记从外往中心画，外侧左Left，外侧右Right
            if (IsExtendLeftLine && !IsExtendRightLine)
            {
                DrawTwoPointLine(drawingContext, pen, left, _lineStart);
            }
            else if (!IsExtendLeftLine && IsExtendRightLine)
            {
                // For a right-only line the label moves to the anchor, where that line starts.
                textPt = new Point(_lineStart.X + 10, _lineStart.Y - 20);
                DrawTwoPointLine(drawingContext, pen, _lineStart, right);
            }
            else
            {
                // Both flags set, or neither set, gives a line across the full plot width.
                DrawTwoPointLine(drawingContext, pen, left, right);
            }

            drawingContext.DrawText(text, textPt);

            //绘制两端点的序号
            if (SettingKeyPoints)
            {
                // The index label sits 15 px left of and 6 px below the anchor.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            //修复默认构造线不选中异常
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            var rect = ChartFunction.GetPlotArea();
            // The same vertical cutoff as in Draw, so a line that is not drawn cannot be hit.
            if (_lineStart.Y > rect.Bottom || _lineStart.Y < rect.Top)
            {
                return false;
            }
            if (IsExtendLeftLine && !IsExtendRightLine)
            {
                return IsContainsPoint(point, new Point(rect.Left, _lineStart.Y), _lineStart);
            }
            else if (!IsExtendLeftLine && IsExtendRightLine)
            {
                return IsContainsPoint(point, _lineStart, new Point(rect.Right, _lineStart.Y));
            }
            return IsContainsPoint(point, new Point(rect.Left, _lineStart.Y), new Point(rect.Right, _lineStart.Y));
        }

        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // When the first restore fails, every saved point is reduced to its price and the
            // restore is tried once more; the result of that retry is returned.
            if (!base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex))
            {
                // The base point may be absent, so it is only converted when present.
                if (XmlBasePoint != null)
                {
                    XmlBasePoint = GetOnlyPriceKeyPointData(XmlBasePoint);
                }
                var xmlPointData = new List<KeyPointData>();
                foreach (var data in XmlPointData)
                {
                    xmlPointData.Add(GetOnlyPriceKeyPointData(data));
                }
                XmlPointData = xmlPointData;
                return base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
            }
            return true;
        }
    }
}
