/*
 * Draws two price-chart tools from a pair of anchor points. The first tool converts both anchor Y
 * positions to prices and places a horizontal level for every checked line config at a fixed
 * fraction of the price gap. It shades the bands between neighbouring levels, then strokes and
 * labels each level. The second tool draws vertical lines at the start X plus the anchor
 * X-distance multiplied by 1, 2, 3, 5, 8 and so on, while they fall inside the plot area. Its hit
 * test walks the same sequence, so drawing and selection always cover the same lines.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface.Const;
using System.Linq;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Horizontal price levels between the base price at the first anchor and the price at the
    /// second anchor, placed at each checked config's Scale fraction of the gap.
    /// </summary>
    public class GraphicsGoldenSectionLine : TwoPointGraphicsBase,GraphicsMultiScaleLinesBase
    {
        #region fields
        /// <summary>
        /// The prices and their absolute gap are recomputed on every Draw from the current anchor Y
        /// positions, and the level positions are derived from them.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;
        #endregion

        #region public properties
        public override int ID { get; } = 23;

        public override string Name { get; } = "黄金分割线";

        /// <summary>
        /// Rebuilt on each Draw: a base entry at the first anchor plus a copy of every checked
        /// level, sorted from the base toward the second anchor, so that DrawBackground can fill
        /// the band between each neighbouring pair.
        /// </summary>
        private List<LinePropertyConfig> _goldLinePoints = new List<LinePropertyConfig>(); 
        #endregion

        #region Constructor
        public GraphicsGoldenSectionLine()
            : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// Line style and extend flags come from the shared default settings for this tool; the
        /// default level configs are applied afterwards through SetDefaultValue.
        /// </summary>
        public GraphicsGoldenSectionLine(Point basePoint, Point secondPoint)
            : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs, new GoldenSectionLine());
        }
        #endregion

        #region Override functions
        /// <summary>
        /// Builds a fresh default level set, initialises its configs and applies them, so user
        /// edits to the levels are replaced.
        /// </summary>
        public void ResetDefaultValue()
        {
            GoldenSectionLine goldSection = new GoldenSectionLine();
            goldSection.InitLinePropertyConfigs();
            SetDefaultValue(goldSection.LinePropertyConfigs, null);
        }

        /// <summary>
        /// 绘图函数
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {          
            // Skips drawing when the tool cannot be visible. With no extension, the base class
            // test decides. With only a left extension, it is hidden when both anchors lie left of
            // the plot area. With only a right extension, it is hidden when both lie to the right.
            // With both extensions, it always draws.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if (FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                    return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendLeftLine && !IsExtendRightLine)
            {
                if(_lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
                    return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine)
            {
                if (_lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
                    return;
            }

            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            // The gap is kept positive; UpdateCheckedLineConfigPoint picks the direction by
            // comparing the two prices.
            _diffPrice = Math.Abs(_endPrice - _basePrice);
            _goldLinePoints.Clear();
            // The base entry only supplies the upper edge of the first shaded band. Its empty
            // brush key and zero opacity are never painted, because DrawBackground takes the brush
            // from the later entry of each pair.
            _goldLinePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineStart,
                Opacity = 0,
            });
            UpdateCheckedLineConfigPoint();
            double leftX, rightX;
            // Gives the left and right X limits of the horizontal lines, taking the extend flags
            // into account.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out leftX, out rightX);
            DrawLines(drawingContext,leftX,rightX);

            //如果现在的状态是关键点标绘状态，绘制序号
            if (this.SettingKeyPoints)
            {
                var brush = GetBrush();
                // The key point numbers sit left of the first anchor and right of the second, so
                // they do not cover each other.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6),brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), brush);
            }

            base.Draw(drawingContext);
        }


        /// <summary>
        /// Hit testing is delegated to the shared multi-level horizontal line test.
        /// </summary>
        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point, false);
        }


        public override void MoveHandleTo(Point point, int handleNumber)
        {
            MoveToHorizonTwoPoint(point, handleNumber);
        }
        #endregion

        #region Other Method
        /// <summary>
        /// Only the prices are refreshed here; Draw recomputes both prices and the gap again before
        /// anything is placed.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            _endPrice = this.ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = this.ChartFunction.GetYValueByMouseY(_lineStart.Y);
        }

        /// <summary>
        /// Stores each checked config's price and screen point, and appends a copy of it to
        /// _goldLinePoints, which Draw has just reset to the base entry.
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (LinePropertyConfig config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    double price;
                    // The level moves from the base toward the end price. For example, base 10 and
                    // end 20 give a gap of 10, so scale 0.618 gives 16.18. With base 20 and end
                    // 10, the same scale gives 13.82.
                    if (_endPrice > _basePrice)
                        price = _diffPrice * config.Scale + _basePrice;
                    else
                        price = _basePrice - _diffPrice * config.Scale;
                    double y;
                    this.ChartFunction.GetMouseYbyYValue(price, out y);
                    // All levels share the first anchor's X; only Y varies, and the real
                    // horizontal extent is set later from leftX and rightX.
                    Point p = new Point(_lineStart.X, y);
                    config.FirstPoint = p;
                    config.Price = price;
                    _goldLinePoints.Add(new LinePropertyConfig
                    {
                        Index = config.Index,
                        Brushkey = config.Brushkey,
                        IsChecked = config.IsChecked,
                        FirstPoint = config.FirstPoint,
                        Opacity = config.Opacity
                    });
                }
            }
            // Sorting by screen Y in the direction from the first anchor to the second keeps the
            // list ordered outward from the base. This holds whether the second anchor is above or
            // below the first, so neighbouring entries bound one band.
            if (_lineEnd.Y > _lineStart.Y)
            {
                _goldLinePoints = _goldLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                _goldLinePoints = _goldLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }

        }

        /// <summary>
        /// Fills the band between each pair of neighbouring sorted levels, from leftX to rightX,
        /// using the farther level's brush and opacity. N entries give N-1 bands, and a lone base
        /// entry gives none.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            for (var i = 1; i < _goldLinePoints.Count; i++)
            {
                var rect = new Rect(new Point(leftX, _goldLinePoints[i - 1].FirstPoint.Y), new Point(rightX,_goldLinePoints[i].FirstPoint.Y));
                var brush = SolidColorBrushes.MakeOpacityBrush(_goldLinePoints[i].Brushkey, _goldLinePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rect);
            }
        }

        private void DrawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            Brush brush = GetBrush();
            Pen pen = Pens.CreateFrozenPen(brush, LineThickness);
            Pen dotPen = Pens.CreateFrozenPen(brush, LineThickness+1, DashStyles.Dot);

            // The bands are painted first so the level lines and labels stay on top of them.
            DrawBackground(drawingContext, leftX, rightX);

            Point pStart = new Point(leftX, _lineStart.Y);
            Point pEnd = new Point(rightX, _lineStart.Y);
            // The base line at the first anchor is always solid and is drawn even when no level is
            // checked.
            DrawTwoPointLine(drawingContext, pen, pStart, pEnd);
            // One digit format from the chart is used for every price label, so all labels match
            // the chart's precision.
            string format = ChartFunction.GetDigit();
            if (this.IsShowTextMark!=null&&(bool)this.IsShowTextMark)
            {
                FormattedText text = ChartHelpers.GetFormattedText("base(" + _basePrice.ToString(format) + ")",
                    brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                Point startPoint = new Point(pStart.X + 2, pEnd.Y);
                drawingContext.DrawText(text, startPoint);
            }
            DrawLinearGradientBrush(drawingContext,pen,dotPen,brush,format,leftX,rightX);
        }

        /// <summary>
        /// Strokes and labels every checked level from leftX to rightX at the Y stored by
        /// UpdateCheckedLineConfigPoint.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen pen, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            foreach (LinePropertyConfig config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    Point pStart = new Point(leftX, config.FirstPoint.Y);
                    Point pEnd = new Point(rightX, config.FirstPoint.Y);
                    Point textP = new Point(pStart.X + 2, pEnd.Y);
                    // Only the full-gap level (Scale 1) uses the solid pen. Every other level uses
                    // the dotted pen, which is one unit thicker.
                    if(config.Scale == 1)
                        drawingContext.DrawLine(pen, pStart, pEnd);
                    else
                        drawingContext.DrawLine(dotPen, pStart, pEnd);
                    if (this.IsShowTextMark != null && (bool)this.IsShowTextMark)
                    {
                        // Each label shows the scale with three decimals and then the price, for
                        // example "0.618(16.18)" with a two-digit price format.
                        FormattedText starttext = ChartHelpers.GetFormattedText(config.Scale.ToString("F3") + "(" + config.Price.ToString(format) + ")",
                        brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                        drawingContext.DrawText(starttext, textP);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Vertical lines at Fibonacci multiples of the horizontal distance between the two anchors,
    /// measured from the first anchor's X.
    /// </summary>
    public class GraphicsFibPeriodLine : TwoPointGraphicsBase
    {
        #region public properties

        public override int ID { get; } = 27;

        public override string Name { get; } = "斐波那契周期线";
        #endregion

        #region Constructor
        public GraphicsFibPeriodLine()
            : this(new Point(), new Point())
        {
        }

        public GraphicsFibPeriodLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.IsShowTextMark;
        }

        #endregion

        #region Override functions

        /// <summary>
        /// 绘图函数
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // When the second anchor is to the right, no line can be visible if the first anchor
            // is already at or past the right edge. When it is to the left, the same holds at the
            // left edge.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                    return;
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                    return;
            }

            Brush brush = GetBrush();
            Pen pen = Pens.CreateFrozenPen(brush, LineThickness,ChartConfigManager.GetDashStyle(DashLineType));

            Point basePoint = new Point(_lineStart.X, plotArea.Top);
            Point endPoint = new Point(_lineStart.X, plotArea.Bottom);
            // The first anchor's line spans the full plot height and is labelled "0".
            DrawTwoPointLine(drawingContext, pen, basePoint, endPoint);
            if (this.IsShowTextMark != null && (bool)this.IsShowTextMark)
            {
                FormattedText updateText = ChartHelpers.GetFormattedText("0",
                    brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                Point startPoint = new Point(basePoint.X + 2, plotArea.Top);
                drawingContext.DrawText(updateText, startPoint);
            }
            double widthValue = _lineEnd.X - _lineStart.X;
            // With zero width every multiple lands on the base line, so only that line and the
            // base-class drawing are produced. The key point numbers are skipped in this case.
            if (widthValue == 0)
            {
                base.Draw(drawingContext);
                return;
            }
            // The two counters step through the Fibonacci multiples. temp goes 1, 2, 3, 5, 8, …
            // while index keeps the previous value.
            double tempX = _lineStart.X;
            int index = 0,temp = 1;
            while (true)
            {
                temp = index+temp;
                index = temp-index;
                // Example: start X 100, width 10 and plot right 150 give lines at 110, 120, 130
                // and 150, labelled 1, 2, 3 and 5. The next multiple (8) lands at 180, past the
                // edge, and ends the loop.
                tempX = _lineStart.X + widthValue * temp;
                if (widthValue > 0 && tempX > plotArea.Right || 
                    widthValue < 0 && tempX < plotArea.Left)
                    break;
                // A multiple that has not yet reached the plot area is skipped without drawing,
                // but the loop goes on, because later multiples move further in the same
                // direction.
                if (widthValue > 0 && tempX < plotArea.Left)
                    continue;
                if (widthValue < 0 && tempX > plotArea.Right)
                    continue;
                Point startPoint = new Point(tempX, plotArea.Top);
                Point endPointTemp = new Point(tempX, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, pen, startPoint, endPointTemp);
                if (this.IsShowTextMark != null && (bool)this.IsShowTextMark)
                {
                    FormattedText updateText = ChartHelpers.GetFormattedText(Math.Abs(temp).ToString(),
                    brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                    Point startPoint1 = new Point(tempX + 2, plotArea.Top);
                    drawingContext.DrawText(updateText, startPoint1);
                }
            }

            //如果现在的状态是关键点标绘状态，绘制序号
            if (this.SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }

            base.Draw(drawingContext);
        }


        /// <summary>
        /// Mirrors Draw's line placement so that any line the user sees can be selected.
        /// </summary>
        public override bool Contains(Point point)
        {
            // A first anchor at the origin is treated as not yet placed, so nothing is hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                    return false;
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                    return false;
            }

            Point basePoint = new Point(_lineStart.X, plotArea.Top);
            Point endPoint = new Point(_lineStart.X, plotArea.Bottom);

            // The shared line geometry is reused for the base line; each Fibonacci line below gets
            // its own geometry.
            _lineGeometry.StartPoint = basePoint;
            _lineGeometry.EndPoint = endPoint;
            // The pen width LineHitTestWidth sets how far from a line a click still counts as a
            // hit.
            if (_lineGeometry.StrokeContains(Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
                return true;
            double widthValue = _lineEnd.X - _lineStart.X;
            // With zero width only the base line exists, and it has already been tested.
            if (widthValue == 0)
                return false;
            double tempX = _lineStart.X;
            int index = 0, temp = 1;
            // Walks the same Fibonacci multiples and edge rules as Draw, and stops at the first
            // line whose stroke contains the point.
            while (true)
            {
                temp = index + temp;
                index = temp - index;
                tempX = _lineStart.X + widthValue * temp;
                if (widthValue > 0 && tempX > plotArea.Right ||
                    widthValue < 0 && tempX < plotArea.Left)
                    break;
                if (widthValue > 0 && tempX < plotArea.Left)
                    continue;
                if (widthValue < 0 && tempX > plotArea.Right)
                    continue;
                Point startPointTemp = new Point(tempX , plotArea.Top);
                Point endPointTemp = new Point(tempX , plotArea.Bottom);
                LineGeometry lineGeo = new LineGeometry(startPointTemp, endPointTemp);
                if (lineGeo.StrokeContains(Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
                    return true;
            }
            return false;
        }


        public override void MoveHandleTo(Point point, int handleNumber)
        {
            base.MoveHandleTo(point, handleNumber);
        }
        #endregion
    }
}
