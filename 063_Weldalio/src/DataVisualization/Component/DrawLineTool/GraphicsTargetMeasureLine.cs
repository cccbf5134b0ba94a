/*
 * Draws two horizontal lines at the start and end prices, shades the band between them in gold,
 * and adds one dotted horizontal line for each checked scale. Each scaled line is projected beyond
 * the end price by that fraction of the start-to-end price difference, and neighbouring lines get
 * shaded bands. Draw converts screen Y to prices, UpdateCheckedLineConfigPoint turns each scale
 * into a price and back into a screen Y, and AddLinePoint builds the sorted _linePoints that
 * DrawBackground walks pairwise. This order is required: the price fields must be set before the
 * scaled points, and those before the list and the drawing.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsTargetMeasureLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int HandleCount { get { return 2; } }

        public GraphicsTargetMeasureLine() : this(new Point(), new Point()) { }

        public override int ID { get; } = 87;

        public override string Name { get; } = "度量目标线";

        /// <summary>
        /// Rebuilt on every Draw: the end-price line first, then each checked config, sorted so
        /// neighbours bound each band.
        /// </summary>
        private List<LinePropertyConfig> _linePoints = new List<LinePropertyConfig>();
        private double _basePrice;
        private double _endPrice;
        /// <summary>
        /// Filled in by Draw from the current screen positions; _diffPrice is always non-negative.
        /// </summary>
        private double _diffPrice;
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
            var svd = new TargetMeasureLine();
            svd.InitLinePropertyConfigs();
            SetDefaultValue(svd.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotRect = ChartFunction.PlotAreaData().GetPlotArea();
            // Skips drawing when the shape is out of view for the current extension mode. This
            // covers no extension with the fixed shape out of area, left-only extension with both
            // points left of the plot, and right-only extension with both points right of it.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return;

            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotRect.Left && _lineEnd.X < plotRect.Left)
                return;

            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotRect.Right && _lineEnd.X > plotRect.Right)
                return;

            string format = ChartFunction.GetDigit();
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            // Example: base 10 and end 12 give _diffPrice 2.
            _diffPrice = Math.Abs(_endPrice - _basePrice);

            var brush = GetBrush();
            var pen = Pens.CreateFrozenPen(brush, LineThickness, null);
            _linePoints.Clear();
       
           
            double startYNew, endYNew;
            // startYNew and endYNew are used as the left and right X coordinates of every
            // horizontal line in this tool.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotRect, out startYNew, out endYNew);
            Point updateLineStart = new Point(startYNew, _lineStart.Y);
            Point updateLineEnd = new Point(endYNew, _lineStart.Y);
            DrawTwoPointLine(drawingContext, pen, updateLineStart, updateLineEnd);
            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    // The price label sits 2px inside the left end of its line, in the same format
                    // as ChartFunction.GetDigit.
                    FormattedText formatT = ChartHelpers.GetFormattedText(_basePrice.ToString(format), brush, Theme.Fonts[FontKeys.Smallest]);
                    Point point = new Point(updateLineStart.X + 2, updateLineEnd.Y);
                    drawingContext.DrawText(formatT, point);
                }
            }

            Point updatedLineStart2 = new Point(startYNew, _lineEnd.Y);
            Point updatedLineEnd2 = new Point(endYNew, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, Pens.CreateFrozenPen(brush, LineThickness, null), updatedLineStart2, updatedLineEnd2);

            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText formatT2 = ChartHelpers.GetFormattedText(_endPrice.ToString(format), brush, Theme.Fonts[FontKeys.Smallest]);
                    Point point = new Point(updatedLineStart2.X + 2, updatedLineEnd2.Y);
                    drawingContext.DrawText(formatT2, point);
                }
            }


            // The gold shade spans from the start line's left end to the end line's right end,
            // covering the whole region between the two prices.
            Rect rectToBeShadowed = new Rect(updateLineStart, updatedLineEnd2);
            drawingContext.DrawRectangle(SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold6, 0.15), null, rectToBeShadowed);

            // Seeds the list with the end-price line so that the first scaled band starts there.
            _linePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineEnd,
                Opacity = 0
            });

            UpdateCheckedLineConfigPoint();

            AddLinePoint();

            DrawBackground(drawingContext, startYNew, endYNew);

            DrawLine(drawingContext, brush, startYNew, endYNew);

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
            base.DragWholeDrawline(deltaX, deltaY);
            double pointEndY;
            ChartFunction.GetMouseYbyYValue(_lineEnd.Y, out pointEndY);
            double pointBaseY;
            ChartFunction.GetMouseYbyYValue(_lineStart.Y, out pointBaseY);
        }

        /// <summary>
        /// Null and unchecked configs are skipped. A rising move (end price above base) projects
        /// upward to end + diff * Scale, and otherwise downward to end - diff * Scale. Example:
        /// base 10, end 12, Scale 0.5 gives 13. The price is stored on the config and converted to
        /// a screen Y at the start X, and only that Y is used afterwards.
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                    continue;

                double priceToBeFound;
                if (_endPrice > _basePrice)
                    priceToBeFound = (_diffPrice * item.Scale + _endPrice);
                else
                    priceToBeFound = (_endPrice - _diffPrice * item.Scale);

                double pointMouseY;
                ChartFunction.GetMouseYbyYValue(priceToBeFound, out pointMouseY);
                Point pointT = new Point(_lineStart.X, pointMouseY);

                item.FirstPoint = pointT;
                item.Price = priceToBeFound;
            }
        }

        /// <summary>
        /// Copies the checked configs after their points have been set, then orders by screen Y.
        /// The order is ascending when the end is below the start on screen and descending
        /// otherwise, so entries run outward from the end line in the projection direction.
        /// </summary>
        private void AddLinePoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    _linePoints.Add(new LinePropertyConfig()
                    {
                        Index = item.Index,
                        Brushkey = item.Brushkey,
                        IsChecked = item.IsChecked,
                        FirstPoint = item.FirstPoint,
                        Opacity = item.Opacity
                    });
                }
            }
            if (_lineEnd.Y > _lineStart.Y)
            {
                _linePoints = _linePoints.OrderBy<LinePropertyConfig, double>((x => x.FirstPoint.Y)).ToList();
            }
            else
            {
                _linePoints = _linePoints.OrderByDescending<LinePropertyConfig, double>((x => x.FirstPoint.Y)).ToList();
            }
        }

        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {

            for (int i = 1; i < _linePoints.Count; i++)
            {
                // Each band runs from the previous entry's Y to this entry's Y across the full
                // span, and is filled with this entry's brush and opacity.
                Rect rectToBeShadowed = new Rect(new Point(leftX, _linePoints[i - 1].FirstPoint.Y), new Point(rightX, _linePoints[i].FirstPoint.Y));
                Brush brush = SolidColorBrushes.MakeOpacityBrush(_linePoints[i].Brushkey, _linePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rectToBeShadowed);
            }

        }

        public void DrawLine(DrawingContext drawingContext, Brush brush, double leftX, double rightX)
        {
            // Scale lines use a dotted pen one unit thicker than the main lines.
            Pen dotPen = Pens.CreateFrozenPen(brush, LineThickness + 1, DashStyles.Dot);

            DrawLinearGradientBrush(drawingContext, dotPen, brush, leftX, rightX);

        }

        /// <summary>
        /// Draws each checked config's line across the span at its computed Y. When text marks are
        /// on, it adds the scale as a percentage, so 0.618 becomes "61.80%".
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, double leftX, double rightX)
        {
            foreach (var item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                    continue;

                Point point1 = new Point(leftX, item.FirstPoint.Y);
                Point point2 = new Point(rightX, item.FirstPoint.Y);
                var markPoint = new Point(point1.X + 2, point2.Y);
                drawingContext.DrawLine(dotPen, point1, point2);
                if (IsShowTextMark != null)
                {
                    if (IsShowTextMark.Value)
                    {
                        FormattedText formatT = ChartHelpers.GetFormattedText(((item.Scale * 100).ToString("F2") + "%"), brush, Theme.Fonts[FontKeys.Smallest]);
                        drawingContext.DrawText(formatT, markPoint);
                    }
                }
            }
        }
    }
}
