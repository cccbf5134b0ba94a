/*
 * Draws a three-point wave ruler: the first→second leg sets a price move, and from the third point
 * horizontal scale lines are placed at thirdValue + scale × (secondValue − firstValue). A base
 * line at thirdValue is always drawn, plus one line for each checked entry in LineConfigs. A
 * vertical connector runs from the third point to the farthest checked line in the direction of
 * the move. The extension flags stretch the horizontal lines to the plot edges. A third point of
 * (-1,-1) means it is not placed yet, and only the first leg and its labels are drawn.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsWaveRuler : ThreePointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public GraphicsWaveRuler()
            : this(new Point(), new Point(), new Point())
        {
        }

        public override int ID { get; } = 89;

        public override string Name { get; } = "波浪尺";

        public GraphicsWaveRuler(Point first_point, Point second_point, Point third_point)
            : base(first_point, second_point, third_point)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LinePropertyConfigs, new WaveRuler());
        }

        /// <summary>
        /// Builds a fresh WaveRuler, runs InitLinePropertyConfigs on it, and passes those configs
        /// with a null second argument to SetDefaultValue. The constructor instead passes the
        /// stored defaults and a new WaveRuler.
        /// </summary>
        public void ResetDefaultValue()
        {
            var waveRuler = new WaveRuler();
            waveRuler.InitLinePropertyConfigs();
            SetDefaultValue(waveRuler.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.GetPlotArea();
            // Visibility is judged only on X: without extensions the ruler is skipped when all
            // three points lie on the same side outside the plot area.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) ||
                    (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return;
                }
            }

            // Extended only left, the ruler is skipped when all three points lie left of the plot
            // area; the next check is the same for the right side.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return;
            }

            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return;
            }

            var brush = GetBrush();
            var pen = this.GetPen();
            var format = ChartFunction.GetDigit();
            DrawTwoPointLine(drawingContext, pen, _firstPoint, _secondPoint);
            VertifyShareable(_firstPoint, _secondPoint, false);
            #region drawFirstMark
            // Each anchor's price comes from converting its screen Y with GetYValueByMouseY, and
            // the labels use the chart's digit format.
            var firstValue = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            if (IsShowTextMark == true)
            {
                var text = HelperFunctions.GetFormattedText(firstValue.ToString(format), brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                var textPoint = new Point(_firstPoint.X + 5, _firstPoint.Y - 3);
                drawingContext.DrawText(text, textPoint);
            }
            #endregion

            var secondValue = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            if (IsShowTextMark == true)
            {
                #region drawSecondMark
                var text = HelperFunctions.GetFormattedText(secondValue.ToString(format), brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                var textPoint = new Point(_secondPoint.X + 5, _secondPoint.Y - 3);
                drawingContext.DrawText(text, textPoint);
                #endregion
            }

            // With the third point unplaced, base.Draw still runs before returning.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            DrawTwoPointLine(drawingContext, pen, _secondPoint, _thirdPoint);
            VertifyShareable(_secondPoint, _thirdPoint, true);
            #region drawThirdMark
            var thirdValue = ChartFunction.GetYValueByMouseY(_thirdPoint.Y);
            // The ratio label is placed to the left of the third point, using its measured width
            // plus 3 px.
            if (IsShowTextMark == true && secondValue != firstValue)
            {
                // Shows the 2→3 move as a percentage of the 1→2 move; e.g. firstValue=10, secondValue=20, thirdValue=15
                // gives -50.00%. Equal firstValue and secondValue leave the ratio undefined, so no label is drawn.
                var ratioText = HelperFunctions.GetFormattedText(((thirdValue - secondValue) / (secondValue - firstValue) * 100).ToString("F2") + "%", brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                var ratioTextPoint = new Point(_thirdPoint.X - ratioText.Width - 3, _thirdPoint.Y);
                drawingContext.DrawText(ratioText, ratioTextPoint);
            }
            #endregion

            // lastY starts at the third point's screen Y and is passed by ref, so each checked
            // scale line can move the connector's far end.
            var valueDiff = secondValue - firstValue;
            var baseLineYValue = _thirdPoint.Y;
            // Each scale line spans 10 px either side of the third point's X unless an extension
            // flag stretches it to the plot edge.
            var lineWidth = 10d;
            // 画基准线
            DrawLine(drawingContext, pen, brush, 0, thirdValue, 0, lineWidth, format, true, plotArea, ref baseLineYValue);
            // 画内部线
            foreach (var line in LineConfigs)
            {
                // Unchecked configs draw nothing and leave lastY unchanged.
                DrawLine(drawingContext, pen, brush, valueDiff, thirdValue, line.Scale, lineWidth, format, line.IsChecked, plotArea, ref baseLineYValue);
            }

            // The connector runs from the third point to the farthest checked line found by
            // DrawLine.
            DrawTwoPointLine(drawingContext, pen, new Point(_thirdPoint.X, _thirdPoint.Y),
                new Point(_thirdPoint.X, baseLineYValue));
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 20, _firstPoint.Y - 30), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 20, _secondPoint.Y - 30), brush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 20, _thirdPoint.Y - 30), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) never hits.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            var plotArea = ChartFunction.GetPlotArea();
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) ||
                    (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return false;
                }
            }

            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return false;
            }

            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return false;
            }

            // Hit testing covers only the two legs through the shared _lineGeometry; the scale
            // lines and connector never count as hits.
            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // With the third point unplaced, only the first leg can hit.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                return false;
            }

            _lineGeometry.StartPoint = _secondPoint;
            _lineGeometry.EndPoint = _thirdPoint;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        /// <summary>
        /// Computes the line's price as y = scale × priceDiff + priceC; first 10, second 20, third
        /// 15 and scale 0.618 give 21.18, labelled "61.80%" followed by 21.18 in the chart format.
        /// The price is converted back to screen Y, and the line is drawn and labelled at that
        /// height.
        /// </summary>
        private void DrawLine(DrawingContext drawingContext, Pen pen, Brush brush, double priceDiff, double priceC,
            double scale, double lineWidth, string formatString, bool isChecked, Rect plotArea, ref double lastY)
        {
            if (isChecked)
            {
                var y = scale * priceDiff + priceC;
                var chartY = ChartFunction.GetMouseYbyYValue(y);
                var left = _thirdPoint.X - lineWidth;
                var right = _thirdPoint.X + lineWidth;
                if (IsExtendLeftLine)
                {
                    left = plotArea.Left;
                }

                if (IsExtendRightLine)
                {
                    right = plotArea.Right;
                }

                DrawTwoPointLine(drawingContext, pen, new Point(left, chartY), new Point(right, chartY));
                VertifyShareable(new Point(left, chartY), new Point(right, chartY), false);
                if (IsShowTextMark == true)
                {
                    //  <数值标注>  （|直线水平值|）
                    var text = HelperFunctions.GetFormattedText((scale * 100).ToString("F2") + "%   " + y.ToString(formatString), brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                    var textPoint = new Point(_thirdPoint.X + 12, chartY - 3);
                    drawingContext.DrawText(text, textPoint);
                }

                // For a falling move (priceDiff < 0), lastY keeps the largest screen Y; for a
                // rising move, it keeps the smallest. The base line passes priceDiff 0, so it
                // never changes lastY.
                if (priceDiff < 0 && lastY < chartY)
                {
                    lastY = chartY;
                }

                if (priceDiff > 0 && lastY > chartY)
                {
                    lastY = chartY;
                }
            }
        }
    }
}
