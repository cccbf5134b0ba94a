/*
 * Draws a target measure: horizontal lines at the base and second points' prices with a faint gold
 * band between them. Dotted projection lines continue past the second point by each checked
 * config's fraction of the measured height, with price and percentage labels and coloured bands
 * between the projections. Draw recomputes the prices from the current Y positions, and
 * UpdateCheckedLineConfigPoint writes each checked config's Y and target price. AddLinePoint then
 * gathers those into _linePoints, ordered away from the end line, and DrawBackground and DrawLine
 * paint from them. Every line spans the same leftX to rightX range from GetHorizontalExtendPoint.
 */
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DrawLineLib.Graphics
{
    internal class GraphicsTargetMeasureLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Chart prices at the start and end points, recomputed from their Y positions on every
        /// Draw and after a whole-line drag; _diffPrice holds their absolute difference.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }
        public GraphicsTargetMeasureLine() : this(default, default)
        {
        }
        /// <summary>
        /// Rebuilt on each Draw: the end line plus a copy of each checked config's point, ordered
        /// outward from the end line for DrawBackground.
        /// </summary>
        private List<LinePropertyConfig> _linePoints = new List<LinePropertyConfig>();
        public override int ID =>
            87;
        public override string Name => "度量目标线";
        public GraphicsTargetMeasureLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs, new TargetMeasureLine());
        }
        public void ResetDefaultValue()
        {
            TargetMeasureLine targetMeasureLine = new TargetMeasureLine();
            
            targetMeasureLine.InitLinePropertyConfigs();
            SetDefaultValue(targetMeasureLine.LinePropertyConfigs, null);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.GetPlotArea();
            // Culling depends on extension. With neither side extended the usual out-of-area check
            // applies, and with only the left extended the drawing is skipped when both points are
            // left of the plot. With only the right extended it is skipped when both are right of
            // it, and with both extended it is always drawn.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return;
            }
            string priceFormatDigit = ChartFunction.GetDigit();
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            // Measured height in price; for example, base 10 and end 12 give 2.
            _diffPrice = Math.Abs(_endPrice - _basePrice);
            Brush brush = GetBrush();
            Pen pen = GetPen();
            _linePoints.Clear();
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out double leftX, out double rightX);
            Point baseLeft = new Point(leftX, _lineStart.Y);
            Point baseRight = new Point(rightX, _lineStart.Y);
            DrawTwoPointLine(drawingContext, pen, baseLeft, baseRight);
            VertifyShareable(baseLeft, baseRight, true);
            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    // Price labels sit 2 to the right of the line's left end, with the text's top
                    // on the line.
                    FormattedText basePriceText = HelperFunctions.GetFormattedText(_basePrice.ToString(priceFormatDigit) ?? "", brush, Theme.Fonts[FontKeys.Smallest]);
                    Point baseLabelOrigin = new Point(baseLeft.X + 2, baseRight.Y);
                    drawingContext.DrawText(basePriceText, baseLabelOrigin);
                }
            }
            Point endLeft = new Point(leftX, _lineEnd.Y);
            Point endRight = new Point(rightX, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, GetPen(), endLeft, endRight);
            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText endPriceText = HelperFunctions.GetFormattedText(_endPrice.ToString(priceFormatDigit) ?? "", brush, Theme.Fonts[FontKeys.Smallest]);
                    Point endLabelOrigin = new Point(endLeft.X + 2, endRight.Y);
                    drawingContext.DrawText(endPriceText, endLabelOrigin);
                }
            }
            // The gold band covers the measured range between the base and end lines at 0.15
            // opacity, beneath the projection bands drawn later.
            Rect rect = new Rect(baseLeft, endRight);
            drawingContext.DrawRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold6, 0.15), null, rect);
            // The end line seeds _linePoints with zero opacity, so it forms the inner edge of the
            // first band without a fill of its own.
            _linePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Brushkey = ""
                ,
                IsChecked = true,
                FirstPoint = _lineEnd,
                Opacity = 0
            });
            // Must run before AddLinePoint, which copies the FirstPoint values this writes.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            DrawBackground(drawingContext, leftX, rightX);
            DrawLine(drawingContext, brush, leftX, rightX);
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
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
            // Prices are refreshed right after the base class moves the points, so they match the
            // new positions before the next Draw.
            base.DragWholeDrawline(deltaX, deltaY);
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
        }
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                if (lineConfig != null && lineConfig.IsChecked)
                {
                    // The target continues in the direction of the move: base 10, end 12 and Scale
                    // 0.5 give 12 + 2 × 0.5 = 13, while base 12 and end 10 give 10 − 1 = 9.
                    double targetPrice = (!(_endPrice > _basePrice)) ? (_endPrice - _diffPrice * lineConfig.Scale) : (_diffPrice * lineConfig.Scale + _endPrice);
                    double startToEndHeight = _lineEnd.Y - _lineStart.Y;
                    // The Y mirrors the price rule on screen: start Y 300, end Y 200 and Scale 0.5
                    // give 200 + (−100 × 0.5) = 150, half the measured height past the end line.
                    Point point = new Point(_lineStart.X, _lineEnd.Y + (startToEndHeight * lineConfig.Scale));
                    lineConfig.FirstPoint = point;
                    lineConfig.Price = targetPrice;
                    VertifyShareable(_lineStart, point, false);
                }
            }
        }
        private void AddLinePoint()
        {
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                if (lineConfig.IsChecked)
                {
                    // The copy carries no Scale, only the point, brush and opacity that ordering
                    // and band fills need.
                    _linePoints.Add(new LinePropertyConfig()
                    {
                        Index = lineConfig.Index,
                        Brushkey = lineConfig.Brushkey,
                        IsChecked = lineConfig.IsChecked,
                        FirstPoint = lineConfig.FirstPoint,
                        Opacity = lineConfig.Opacity
                    });
                }
            }
            // When the end is below the start (larger Y), projections with non-negative scales lie
            // further down, so ascending Y starts at the end line; otherwise descending Y does.
            if (_lineEnd.Y > _lineStart.Y)
            {
                _linePoints = _linePoints.OrderBy((LinePropertyConfig x) => x.FirstPoint.Y).ToList();
            }
            else
            {
                _linePoints = _linePoints.OrderByDescending((LinePropertyConfig x) => x.FirstPoint.Y).ToList();
            }
        }
        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            for (int i = 1; i < _linePoints.Count; i++)
            {
                // Each band spans from the previous line to the current one and uses the current,
                // outer entry's brush and opacity.
                Rect rectangle = new Rect(new Point(leftX, _linePoints[i - 1].FirstPoint.Y), new Point(rightX, _linePoints[i].FirstPoint.Y));
                Brush brush = Theme.SolidColorBrushes.MakeOpacityBrush(_linePoints[i].Brushkey, _linePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rectangle);
            }
        }
        public void DrawLine(DrawingContext drawingContext, Brush brush, double leftX, double rightX)
        {
            // Projection lines use a dotted pen one unit thicker than LineThickness.
            Pen dotPen = Theme.Pens.MakePen(LineBrushKey, LineThickness + 1, DashStyles.Dot);
            DrawLinearGradientBrush(drawingContext, dotPen, brush, leftX, rightX);
        }
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, double leftX, double rightX)
        {
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                if (lineConfig != null && lineConfig.IsChecked)
                {
                    Point lineLeft = new Point(leftX, lineConfig.FirstPoint.Y);
                    Point lineRight = new Point(rightX, lineConfig.FirstPoint.Y);
                    Point labelOrigin = new Point(lineLeft.X + 2, lineRight.Y);
                    drawingContext.DrawLine(dotPen, lineLeft, lineRight);
                    if (IsShowTextMark != null)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // The label is the scale as a percentage with two decimals; for
                            // example, 0.618 becomes 61.80%.
                            FormattedText formattedText = HelperFunctions.GetFormattedText((lineConfig.Scale * 100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                            drawingContext.DrawText(formattedText, labelOrigin);
                        }
                    }
                }
            }
        }
    }
}
