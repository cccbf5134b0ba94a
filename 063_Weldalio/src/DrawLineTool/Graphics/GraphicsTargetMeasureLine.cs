/*
 * Draws a target-measure band: horizontal lines at the prices under the two anchors, a gold tint
 * between them, and one dotted level line per checked config, pushed past the second anchor's
 * price by scale × the price gap. Each Draw recomputes the base, end and gap prices from the
 * anchors' Y and writes each checked config's FirstPoint and Price. It then copies those points,
 * plus an entry for the end line, into _linePoints, orders that list outward from the end line and
 * fills the bands between neighbours. GetHorizontalExtendPoint fixes one left/right span that
 * every line, band and rectangle shares. Hit testing and handle moves go through base-class
 * horizontal-line helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.DataModel;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;
using LinePropertyConfig = Weldalio.DrawLineTool.Model.LinePropertyConfig;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 目标度量线图形
    /// </summary>
    internal class GraphicsTargetMeasureLine : GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// 控制点个数
        /// </summary>
        public override int HandleCount => 2;

        /// <summary>
        /// Price under the first anchor's Y, recomputed in every Draw.
        /// </summary>
        private double _basePrice;

        /// <summary>
        /// Price under the second anchor's Y, recomputed in every Draw.
        /// </summary>
        private double _endPrice;

        /// <summary>
        /// Absolute gap between the two prices, the amount each level scale multiplies; it is 0
        /// when both anchors give the same price.
        /// </summary>
        private double _diffPrice;


        /// <summary>
        /// 默认构造函数 
        /// </summary>
        public GraphicsTargetMeasureLine()
            : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// Ordered band boundaries for DrawBackground: one entry for the end line plus one per
        /// checked config, rebuilt in every Draw.
        /// </summary>
        private List<LinePropertyConfig> _linePoints = new List<LinePropertyConfig>();

        public override int ID { get; } = 87;

        public override string Name { get; }
            = "度量目标线";

        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="basePoint">允许绘制图线的起点坐标</param>
        /// <param name="secondPoint">允许绘制图线的终点坐标</param>
        public GraphicsTargetMeasureLine(Point basePoint, Point secondPoint)
            : base(basePoint, secondPoint)
        {
            // Style, the extension flags and the level configs are read from the shared
            // TargetMeasureLine defaults at construction.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineThickness;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsShowTextMark;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs, new TargetMeasureLine());
        }

        /// <summary>
        /// 重置为默认值
        /// </summary>
        public override void ResetDefaultValue()
        {
            // The reset uses a fresh TargetMeasureLine's initialised configs rather than the
            // stored defaults the constructor reads.
            var defaulValue = new TargetMeasureLine();
            defaulValue.InitLinePropertyConfigs();
            SetDefaultValue(defaulValue.LinePropertyConfigs, null);
        }


        /// <summary>
        /// 绘制度量目标线图形
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With no extension, the usual bounds check decides. With extensions, drawing is
            // skipped only when a one-sided extension points away from the plot area and both
            // anchors already lie beyond that side; with both sides extended, drawing always
            // continues.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if (this.FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    return;
                }
            }
            else //当延伸线，并且水平线都不在绘图区域的时候，直接不绘制
            {
                if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
                {
                    return;
                }
                if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
                {
                    return;
                }
            }
            // The value from GetDigit is used as the numeric format string for both price labels.
            var legend = ChartFunction.GetDigit();
            this._endPrice = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            this._basePrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);

            // Prices come from the anchors' screen Y, so they follow the current axis scaling; for
            // example, base 10 and end 12 give a gap of 2.
            this._diffPrice = Math.Abs(_endPrice - _basePrice);
            this._linePoints.Clear();
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out double horLeftX, out double horRightX);
            Point horFirstPoint = new Point(horLeftX, _firstPoint.Y)
                , horSecondPoint = new Point(horRightX, _firstPoint.Y);
            // Only the base line is checked here; level lines can still raise Shareable in
            // UpdateCheckedLineConfigPoint, and nothing in this method clears it.
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, horFirstPoint, horSecondPoint))
            {
                this.Shareable = true;
            }
            DrawTwoPointLine(drawingContext, _solidPen, horFirstPoint, horSecondPoint);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    var basePointText = DrawlineUtil.GetFormattedText(this._basePrice.ToString(legend), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    // The label starts 2 px right of the line's left end, at the line's own Y.
                    Point textPoint = new Point(horFirstPoint.X + 2, horSecondPoint.Y);
                    drawingContext.DrawText(basePointText, textPoint);
                }
            }
            Point horFirstPoint2 = new Point(horLeftX, _secondPoint.Y)
                , horSecondPoint2 = new Point(horRightX, _secondPoint.Y);
            DrawTwoPointLine(drawingContext, _solidPen, horFirstPoint2, horSecondPoint2);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    //绘制十字架对应价格的提示文本
                    var endPointText = DrawlineUtil.GetFormattedText(this._endPrice.ToString(legend), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point textPoint = new Point(horFirstPoint2.X + 2, horSecondPoint2.Y);
                    drawingContext.DrawText(endPointText, textPoint);
                }
            }
            // The rectangle spans from the base line's left end to the end line's right end, so it
            // covers the whole gap between the two prices, whichever one is higher.
            var endPricePoints = new Rect(horFirstPoint, horSecondPoint2);
            drawingContext.DrawRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold6, 0.15), null, endPricePoints);

            // The end-line entry seeds the band list, so the first band runs from the end line to
            // the nearest level.
            _linePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _secondPoint,
                Opacity = 0
            });
            // Order matters: level points and prices must be computed before AddLinePoint copies
            // them, and before the bands and dotted lines read FirstPoint.
            UpdateCheckedLineConfigPoint(plotArea);
            AddLinePoint();
            this.DrawBackground(drawingContext, horLeftX, horRightX);
            DrawLinearGradientBrush(drawingContext, horLeftX, horRightX);
            // Anchor numbers 1 and 2 are drawn only while key points are being set, 5 px left of
            // and 6 px below each anchor.
            if (SettingKeyPoints)
            {
                base.DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                base.DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point, true);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            MoveToHorizonTwoPoint(point, handleNumber);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The base class moves both anchors; prices and level positions are recalculated from
            // the new Y values on the next Draw.
            base.DragWholeDrawline(deltaX, deltaY);
            ChartFunction.GetMouseYbyYValue(_secondPoint.Y, out var endPrice);
            ChartFunction.GetMouseYbyYValue(_firstPoint.Y, out var basePrice);

        }

        /// <summary>
        /// 更新勾选线条的相关属性
        /// </summary>
        /// <param name="plotArea"></param>
        private void UpdateCheckedLineConfigPoint(Rect plotArea)
        {
            foreach (var line in LineConfigs)
            {
                // Null entries are skipped here and in DrawLinearGradientBrush.
                if (line == null)
                {
                    continue;
                }
                if (line.IsChecked)
                {
                    double price;
                    // Levels extend past the end price in the direction from base to end. With
                    // base 10, end 12, gap 2 and scale 0.5, the price is 13; with end 8 instead,
                    // it is 8 − 1 = 7. Equal prices take the else branch with a gap of 0, which
                    // puts every level on the end line.
                    if (_endPrice > _basePrice)
                    {
                        price = _diffPrice * line.Scale + _endPrice;
                    }
                    else
                    {
                        price = _endPrice - _diffPrice * line.Scale;
                    }
                    // The price is converted back to a screen Y. X is taken from the first anchor,
                    // so FirstPoint effectively carries only the level's height.
                    ChartFunction.GetMouseYbyYValue(price, out var mouseY);
                    var horLinePoionts = new Point(_firstPoint.X, mouseY);
                    line.FirstPoint = horLinePoionts;
                    line.Price = price;
                    // The Shareable test uses the segment from the first anchor to this level's
                    // point, not the full horizontal span.
                    if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, horLinePoionts))
                    {
                        this.Shareable = true;
                    }
                }
            }
        }

        /// <summary>
        /// 添加线点
        /// </summary>
        private void AddLinePoint()
        {
            foreach (var line in LineConfigs)
            {
                if (line.IsChecked)
                {
                    // Scale and Price are not copied, because the bands only use position, brush
                    // and opacity.
                    this._linePoints.Add(new LinePropertyConfig()
                    {
                        Index = line.Index,
                        Brushkey = line.Brushkey,
                        IsChecked = line.IsChecked,
                        FirstPoint = line.FirstPoint,
                        Opacity = line.Opacity
                    });
                }
            }
            // Entries are ordered from the end line outward. When the second anchor is lower on
            // screen, the levels lie further down, so the order is ascending Y; otherwise it is
            // descending. With positive scales, the end-line entry comes first.
            if (_secondPoint.Y > _firstPoint.Y)
            {
                _linePoints = _linePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                _linePoints = _linePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        /// <summary>
        /// 绘制背景矩形区域
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="leftX"></param>
        /// <param name="rightX"></param>
        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            // Each band spans the full horizontal reach between neighbouring entries and takes the
            // colour and opacity of the outer entry i; Rect accepts its two corners in either
            // vertical order.
            for (int i = 1; i < this._linePoints.Count; i++)
            {
                Rect rect = new Rect(new Point(leftX, this._linePoints[i - 1].FirstPoint.Y)
                    , new Point(rightX, this._linePoints[i].FirstPoint.Y));
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(this._linePoints[i].Brushkey, _linePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rect);
            }
        }

        /// <summary>
        /// 绘制水平线和比例线的百分比
        /// </summary>
        /// <param name="drawingContext">上下文</param>
        /// <param name="leftX"></param>
        /// <param name="rightX"></param>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, double leftX, double rightX)
        {
            foreach (var line in LineConfigs)
            {
                if (line == null)
                {
                    continue;
                }
                if (line.IsChecked)
                {
                    // The dotted level line is drawn at the Y stored by
                    // UpdateCheckedLineConfigPoint, with its label 2 px in from the left end.
                    var leftPoint = new Point(leftX, line.FirstPoint.Y);
                    var rightPoint = new Point(rightX, line.FirstPoint.Y);
                    Point newpoint = new Point(leftPoint.X + 2, rightPoint.Y);
                    drawingContext.DrawLine(_dotPen, leftPoint, rightPoint);
                    if (IsShowTextMark.HasValue)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // The scale is shown as a percentage with two decimals, so 0.618
                            // becomes 61.80%.
                            var lineMark = DrawlineUtil.GetFormattedText($"{line.Scale * 100:F2}%", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                            drawingContext.DrawText(lineMark, newpoint);
                        }
                    }
                }
            }
        }
    }
}
