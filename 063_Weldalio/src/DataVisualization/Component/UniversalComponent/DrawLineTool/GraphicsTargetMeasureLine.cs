/*
 * Draws a target-measure tool made of two horizontal lines at the start and end prices, a tinted
 * band between them, and a dotted projection line for each checked scale config beyond the end
 * line. Draw recomputes the two prices from their screen Y values on every pass.
 * UpdateCheckedLineConfigPoint then positions and prices each projection, and AddLinePoint
 * collects the projections with the end line in order outward from it. DrawBackground fills the
 * bands between neighbours, and all lines span the leftX to rightX range from
 * GetHorizontalExtendPoint.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 度量目标线
    /// </summary>
    internal class GraphicsTargetMeasureLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Price at the start line, read from its screen Y by Draw and DragWholeDrawline.
        /// </summary>
        private double _basePrice;

        private double _endPrice;

        /// <summary>
        /// Absolute price distance between the two lines. Only Draw updates it.
        /// </summary>
        private double _diffPrice;

        /// <summary>
        /// Gets the number of handles.
        /// </summary>
        public override int HandleCount
        {
            get { return 2; }
        }

        public GraphicsTargetMeasureLine()
            : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// The end line plus one entry per checked config, ordered outward from the end line and
        /// rebuilt on every Draw.
        /// </summary>
        private List<LinePropertyConfig> _linePoints = new List<LinePropertyConfig>();

        public override int ID { get; } = (int)DrawLineSet.TargetMeasureLine;

        public override string Name { get; } = DrawLineName.TargetMeasureLine;

        public GraphicsTargetMeasureLine(Point basePoint, Point secondPoint)
            : base(basePoint, secondPoint)
        {
            // Copies this tool's stored default appearance, extension flags and scale configs.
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
            TargetMeasureLine panel = new TargetMeasureLine();
            panel.InitLinePropertyConfigs();
            SetDefaultValue(panel.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();
            // The outside-area test applies only when neither side is extended. With both sides
            // extended, nothing here skips drawing.
            if (IsExtendLeftLine == false && IsExtendRightLine == false && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            //向左延伸
            if (IsExtendLeftLine == true && IsExtendRightLine == false)
            {
                // With only the left extension, the tool is skipped when both points lie left of
                // the plot, since the lines then run further away from it.
                if (_lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
                {
                    return;
                }
            }
            //向右延伸
            if (IsExtendLeftLine == false && IsExtendRightLine == true)
            {
                if (_lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
                {
                    return;
                }
            }

            var digit = ChartFunction.GetDigit();
            _endPrice = this.ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = this.ChartFunction.GetYValueByMouseY(_lineStart.Y);
            // Projections scale by this absolute distance, and UpdateCheckedLineConfigPoint takes
            // the direction from comparing the two prices.
            _diffPrice = Math.Abs(_endPrice - _basePrice);
            var brush = GetBrush();
            var pen = this.GetPen();
            _linePoints.Clear();

            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out var leftX, out var rightX);
            var ldot = new Point(leftX, _lineStart.Y);
            var rdot = new Point(rightX, _lineStart.Y);
            DrawTwoPointLine(drawingContext, pen, ldot, rdot);
            // Only the start line is passed to VertifyShareable here; the projections are passed
            // in UpdateCheckedLineConfigPoint.
            VertifyShareable(ldot, rdot, true);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    var formattedText = ChartHelpers.GetFormattedText(_basePrice.ToString(digit) ?? "",
                        brush,
                        Theme.Fonts[FontKeys.Smallest]);
                    var V = new Point(ldot.X + 2, rdot.Y);
                    drawingContext.DrawText(formattedText, V);
                }
            }
            var ldot2 = new Point(leftX, _lineEnd.Y);
            var rdot2 = new Point(rightX, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, this.GetPen(), ldot2, rdot2);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    var formattedText = ChartHelpers.GetFormattedText(_endPrice.ToString(digit) ?? "",
                        brush,
                        Theme.Fonts[FontKeys.Smallest]);
                    var V = new Point(ldot2.X + 2, rdot2.Y);
                    drawingContext.DrawText(formattedText, V);
                }
            }
            // The rectangle runs from the start line's left end to the end line's right end,
            // covering the band between the two lines.
            var tempRect = new Rect(ldot, rdot2);
            drawingContext.DrawRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold6, 0.15), null, tempRect);

            // The end line heads _linePoints so the first filled band starts at it. Its own brush
            // and opacity are never used, because DrawBackground reads brushes from index 1 up.
            _linePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineEnd,
                Opacity = 0
            });

            // Configs must get their new FirstPoint before AddLinePoint copies them, so this order
            // matters.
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

        /// <summary>
        /// 拖动整个度量线，刷新price
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Refreshes both prices after the move. The price difference is left for the next Draw
            // to recompute.
            base.DragWholeDrawline(deltaX, deltaY);
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
        }

        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point, true);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            MoveToHorizonTwoPoint(point, handleNumber);
        }

        /// <summary>
        /// Projects each checked config beyond the end line by its scale times the start-to-end
        /// distance, both on screen and in price. For example, start Y 300, end Y 200 and scale 0.5
        /// give Y 150. With base price 10 and end price 12, the price is 2 * 0.5 + 12 = 13. When
        /// the end price is lower, the scaled difference is subtracted instead.
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.IsChecked == false)
                {
                    continue;
                }
                double price;
                if (_endPrice > _basePrice)
                {
                    price = _diffPrice * item.Scale + _endPrice;
                }
                else
                {
                    price = _endPrice - _diffPrice * item.Scale;
                }
                var orgDiffPrice = _lineEnd.Y - _lineStart.Y;
                // The point keeps the start X; the drawing code reads only its Y.
                var point = new Point(_lineStart.X, _lineEnd.Y + orgDiffPrice * item.Scale);
                item.FirstPoint = point;
                item.Price = price;
                VertifyShareable(_lineStart, point, false);
            }
        }

        /// <summary>
        /// Copies the checked configs after the end line, then sorts by Y. For non-negative scales,
        /// this makes the list run from the end line outward in the direction of the projections.
        /// </summary>
        private void AddLinePoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked == false)
                {
                    continue;
                }
                _linePoints.Add(new LinePropertyConfig()
                {
                    Index = item.Index,
                    Brushkey = item.Brushkey,
                    IsChecked = item.IsChecked,
                    FirstPoint = item.FirstPoint,
                    Opacity = item.Opacity
                });
            }

            if (_lineEnd.Y > _lineStart.Y) //向上画
            {
                _linePoints = _linePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else //向下画
            {
                _linePoints = _linePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        /// <summary>
        /// Fills the strip between each pair of neighbouring lines, from leftX to rightX, with the
        /// outer line's brush and opacity.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            for (var i = 1; i < _linePoints.Count; i++)
            {
                var rectangle = new Rect(new Point(leftX,
                    _linePoints[i - 1].FirstPoint.Y), new Point(rightX, _linePoints[i].FirstPoint.Y));
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_linePoints[i].Brushkey,
                    _linePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rectangle);
            }
        }

        /// <summary>
        /// 绘制渐变线
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="brush"></param>
        public void DrawLine(DrawingContext drawingContext, Brush brush, double leftX, double rightX)
        {
            // Each checked config is drawn as a dotted line one unit thicker than the tool's line
            // thickness.
            var dotPen = Theme.Pens.MakePen(LineBrushKey, LineThickness + 1,
                DashStyles.Dot);
            DrawLinearGradientBrush(drawingContext, dotPen, brush, leftX, rightX);
        }

        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, double leftX, double rightX)
        {
            foreach (var item in LineConfigs)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.IsChecked == false)
                {
                    continue;
                }
                var leftPoint = new Point(leftX, item.FirstPoint.Y);
                var rightPoint = new Point(rightX, item.FirstPoint.Y);
                var vectorPoint = new Point(leftPoint.X + 2, rightPoint.Y);

                drawingContext.DrawLine(dotPen, leftPoint, rightPoint);
                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        // The scale is shown as a percentage, so 0.618 becomes 61.80%.
                        var formattedText = ChartHelpers.GetFormattedText((item.Scale * 100).ToString("F2") + "%",
                            brush, Theme.Fonts[FontKeys.Smallest]);
                        drawingContext.DrawText(formattedText, vectorPoint);
                    }
                }
            }
        }
    }
}
