/*
 * Draws horizontal levels between a base price at the first point and the price at the second
 * point, one level per checked line config, placed at the base plus or minus the price gap times
 * its Scale. Each Draw converts the two points' Y to prices and rewrites FirstPoint and Price on
 * the checked LineConfigs. It also builds _goldLinePoints, a sorted copy with an extra base entry
 * that drives the coloured bands. The lines and labels are then drawn straight from LineConfigs
 * across the span given by GetHorizontalExtendPoint and the extend flags.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.MixedBusiness.Util;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 黄金分割线
    /// </summary>
    public class GraphicsGoldenSectionLine : GraphicsMultiScaleLinesBase
    {
        public GraphicsGoldenSectionLine()
            : this(new Point(), new Point())
        { }

        public override int ID { get; } = 23;
        public override string Name { get; } = "黄金分割线";

        /// <summary>
        /// _basePrice and _endPrice are the prices at the first and second points, and _diffPrice
        /// is their absolute gap; all are recomputed on every Draw.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;

        /// <summary>
        /// Rebuilt on every Draw; its entries are copies, so changing them does not touch
        /// LineConfigs.
        /// </summary>
        private List<LinePropertyConfig> _goldLinePoints = new List<LinePropertyConfig>();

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

        public override void ResetDefaultValue()
        {
            // Unlike the profit-loss tools, a reset keeps none of the current scales.
            var tool = new GoldenSectionLine();
            tool.InitLinePropertyConfigs();
            SetDefaultValue(tool.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Without extension the levels span only the two points, so the whole tool is skipped
            // when FixedGraphicsIsOutArea says they are out of view.
            if (!IsExtendLeftLine && !IsExtendRightLine && base.FixedGraphicsIsOutArea(this._firstPoint, this._secondPoint))
            {
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Extending only left from two points already left of the plot area can never reach
            // it; the next check is the mirror case for the right side.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
            {
                return;
            }

            // Prices are re-read from the current Y positions on every Draw.
            _endPrice = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);

            _goldLinePoints.Clear();
            // The base entry carries Index 0, an empty brush key and zero opacity; it only bounds
            // the first band and is not in LineConfigs.
            _goldLinePoints.Add(new LinePropertyConfig() { Index = 0, Brushkey = "", IsChecked = true, FirstPoint = _firstPoint, Opacity = 0 });
            // Must run before DrawLines, because it writes the FirstPoint and Price that the level
            // lines and labels read.
            this.UpdateCheckedLineConfigPoint();

            this.GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out double leftX, out double rightX);

            // WPF Y grows downward, so this skips drawing when every level lies at or above the
            // top edge or every one at or below the bottom edge.
            var minY = _goldLinePoints.Min(x => x.FirstPoint.Y);
            if (_goldLinePoints.Max(x => x.FirstPoint.Y) <= plotArea.Top || minY >= plotArea.Bottom)
            {
                return;
            }

            this.DrawLines(drawingContext, leftX, rightX);
            if (SettingKeyPoints)
            {
                this.DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);
                this.DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X + 5, _secondPoint.Y + 6), _lineBrush);
            }
            Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return this.IsMultiHorizonLineContains(point, false);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            this.MoveToHorizonTwoPoint(point, handleNumber);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The base moves the points; the prices are then refreshed to match.
            base.DragWholeDrawline(deltaX, deltaY);
            _endPrice = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
        }

        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    double price;
                    if (_endPrice > _basePrice)
                    {
                        // Levels run from the base toward the second point: base 10, end 12, Scale
                        // 0.618 gives 11.236; with end 8 it gives 8.764.
                        price = _diffPrice * item.Scale + _basePrice;
                    }
                    else
                    {
                        price = _basePrice - _diffPrice * item.Scale;
                    }

                    // The level's pixel Y comes back from the price, and the level sits at the
                    // first point's X.
                    ChartFunction.GetMouseYbyYValue(price, out double newY);
                    Point retPoint = new Point(_firstPoint.X, newY);
                    item.FirstPoint = retPoint;
                    item.Price = price;
                    _goldLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = item.FirstPoint, Opacity = item.Opacity });
                }
            }

            // Sorting by Y in the direction from the first point to the second keeps the list in
            // band order; with non-negative scales the base entry stays first.
            if (_secondPoint.Y > _firstPoint.Y)
            {
                _goldLinePoints = _goldLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                _goldLinePoints = _goldLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            // Each band spans two neighbouring entries and takes the brush and opacity of the
            // later one, so the base entry's own colour is never used while it sorts first.
            for (int i = 1; i < _goldLinePoints.Count; i++)
            {
                var baseRect = new Rect(new Point(leftX, _goldLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _goldLinePoints[i].FirstPoint.Y));
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_goldLinePoints[i].Brushkey, _goldLinePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, baseRect);
            }
        }

        private void DrawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            DrawBackground(drawingContext, leftX, rightX);

            // The base line is drawn solid and, when text marks are on, labelled base(price).
            var leftPoint = new Point(leftX, _firstPoint.Y);
            var rightPoint = new Point(rightX, _firstPoint.Y);
            DrawTwoPointLine(drawingContext, _normalPen, leftPoint, rightPoint);
            var format = ChartFunction.GetDigit();
            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    var text = DrawlineUtil.GetFormattedText($"base({_basePrice.ToString(format)})", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    var textPoint = new Point(leftPoint.X + 2, rightPoint.Y);
                    drawingContext.DrawText(text, textPoint);
                }
            }

            this.DrawLinearGradientBrush(drawingContext, format, leftX, rightX);
        }

        private void DrawLinearGradientBrush(DrawingContext drawingContext, string format, double leftX, double rightX)
        {
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    var leftPoint = new Point(leftX, item.FirstPoint.Y);
                    var rightPoint = new Point(rightX, item.FirstPoint.Y);
                    var textPoint = new Point(leftPoint.X + 2, rightPoint.Y);

                    // Only a Scale of exactly 1 gets the solid pen; every other level is dotted.
                    if (item.Scale == 1)
                    {
                        drawingContext.DrawLine(_normalPen, leftPoint, rightPoint);
                    }
                    else
                    {
                        drawingContext.DrawLine(_dotPen, leftPoint, rightPoint);
                    }
                    if (IsShowTextMark != null)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // The label shows the scale to three decimals and the price in the
                            // chart's digit format, e.g. 0.618(11.24).
                            var text = DrawlineUtil.GetFormattedText($"{item.Scale.ToString("F3")}({item.Price.ToString(format)})", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                            drawingContext.DrawText(text, textPoint);
                        }
                    }
                }
            }
        }
    }
}
