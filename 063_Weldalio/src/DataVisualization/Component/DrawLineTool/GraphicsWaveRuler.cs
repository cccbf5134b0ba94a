/*
 * Draws and hit-tests a three-point measuring tool on a chart: one leg from point one to point
 * two, another from point two to point three, and horizontal scale lines projected from point
 * three by multiples of the first leg's price change. Prices come from turning each point's screen
 * Y into a value through ChartFunction, and scale prices go back to screen Y the same way. Draw
 * and Contains apply the same horizontal visibility rules, driven by the two extension flags.
 * DrawLine shares a running extreme Y with Draw through a ref parameter, so the closing vertical
 * line reaches the farthest scale line drawn.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsWaveRuler : ThreePointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Starts with all three points at (0,0), which Contains treats as nothing to hit.
        /// </summary>
        public GraphicsWaveRuler() : this(new Point(), new Point(), new Point())
        {
        }

        public override int ID
        {
            get { return 89; }
        }

        public override string Name
        {
            get { return "波浪尺"; }
        }

        /// <summary>
        /// Copies every style and extension flag from the stored wave-ruler defaults, then hands
        /// the stored scale-line configs to SetDefaultValue together with a fresh WaveRuler
        /// instance.
        /// </summary>
        public GraphicsWaveRuler(Point first_point1, Point second_point1, Point third_point)
            : base(first_point1, second_point1, third_point)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LinePropertyConfigs, new WaveRuler());
        }

        /// <summary>
        ///在revert下，更改后的default值也会生效
        /// </summary>
        public void ResetDefaultValue()
        {
            // Takes the scale-line configs from a freshly initialized WaveRuler rather than the
            // stored defaults the constructor reads, and passes null where the constructor passes
            // a WaveRuler.
            WaveRuler tempWaveRuler = new WaveRuler();
            tempWaveRuler.InitLinePropertyConfigs();
            SetDefaultValue(tempWaveRuler.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // With both flags false, the tool is skipped only when all three points lie outside
            // the plot on the same side. For example, with Left at 50, X values of 10, 20 and 60
            // still draw because 60 is inside. With both flags true, no check is made at all.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //两者都不为true时，当3点都不再区域内时删除
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) ||
                    (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return;
                }
            }
            else if (IsExtendLeftLine && !IsExtendRightLine) //左true右false，在plotareaX坐标小于3个值的时候不绘制，否则绘制
            {
                if (_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
                {
                    return;
                }
            }
            else if (!IsExtendLeftLine && IsExtendRightLine)//反之
            {
                if (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
                {
                    return;
                }
            }

            // The pen is built once here and reused for both legs, every scale line and the
            // vertical connector.
            Brush drawBrush = GetBrush();
            Pen drawPen = Theme.Pens.CreateFrozenPen(drawBrush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));
            string digit = ChartFunction.GetDigit();
            DrawTwoPointLine(drawingContext, drawPen, _firstPoint, _secondPoint);
            double priceFirst = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText firstText = ChartHelpers.GetFormattedText(priceFirst.ToString(digit), drawBrush, Theme.Fonts[FontKeys.Smallest]);
                    // Price labels sit 5 px right of and 3 px above their point, since (-1) * 3 is
                    // just -3.
                    Point textFirstPoint = new Point(_firstPoint.X + 5, _firstPoint.Y + (-1) * 3);
                    drawingContext.DrawText(firstText, textFirstPoint);
                }
            }
            double priceSecond = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText secondText = ChartHelpers.GetFormattedText(priceSecond.ToString(digit), drawBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point textSecondPoint = new Point(_secondPoint.X + 5, _secondPoint.Y + (-1) * 3);
                    drawingContext.DrawText(secondText, textSecondPoint);
                }
            }
            // A third point of (-1,-1) marks it as not yet placed, so only the first leg and its
            // labels are drawn before the base drawing runs.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            DrawTwoPointLine(drawingContext, drawPen, _secondPoint, _thirdPoint);
            double priceC = ChartFunction.GetYValueByMouseY(_thirdPoint.Y);
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    // Shows the second leg as a percentage of the first: prices 100, 120 and 110
                    // give (110 - 120) / (120 - 100) * 100 = -50.00%. When the first two prices
                    // are equal, the double division yields an infinite or NaN value rather than
                    // throwing.
                    FormattedText priceCText = ChartHelpers.GetFormattedText(
                        (((priceC - priceSecond) / (priceSecond - priceFirst)) * 100).ToString("F2") + "%", drawBrush, Theme.Fonts[FontKeys.Smallest]);
                    // Right-aligns the ratio text so that it ends 3 px left of the third point.
                    Point priceCTextPoint = new Point(_thirdPoint.X - priceCText.Width - 3, _thirdPoint.Y);
                    drawingContext.DrawText(priceCText, priceCTextPoint);
                }
            }
            // lastY starts at the third point, so with no checked scale line the vertical
            // connector has zero length.
            double priceDiff = priceSecond - priceFirst;
            double lastY = _thirdPoint.Y;
            double lineWidth = 10;
            // The scale-0 line always sits at priceC, and passing priceDiff 0 means it never moves
            // lastY.
            DrawLine(drawingContext, drawPen, drawBrush, 0, priceC, 0, lineWidth, digit, true, plotArea, ref lastY);
            // Each checked config draws at priceC + Scale * priceDiff. For prices 100, 120 and 110
            // with a Scale of 0.5, that is 110 + 0.5 * 20 = 120.
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                DrawLine(drawingContext, drawPen, drawBrush, priceDiff, priceC, lineConfig.Scale, lineWidth, digit, lineConfig.IsChecked, plotArea, ref lastY);
            }
            // Joins the third point vertically to the farthest scale line, whose Y was recorded in
            // lastY.
            DrawTwoPointLine(drawingContext, drawPen, new Point(_thirdPoint.X, _thirdPoint.Y), new Point(_thirdPoint.X, lastY));

            if (SettingKeyPoints)
            {
                // Index labels sit 20 px left of and 30 px above each point, and appear only while
                // key points are being set.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 20, _firstPoint.Y - 30), drawBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 20, _secondPoint.Y - 30), drawBrush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 20, _thirdPoint.Y - 30), drawBrush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) counts as an unplaced or removed tool and is never hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            //两者都不为true时，当3点都不再区域内时删除
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Uses the same visibility rules as Draw, so a tool that is not drawn cannot be
            // selected.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) ||
                    (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return false;
                }
            }
            else if (IsExtendLeftLine && !IsExtendRightLine)   //左true右false，在plotareaX坐标小于3个值的时候不绘制，否则绘制
            {
                if (_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
                {
                    return false;
                }
            }
            else if (!IsExtendLeftLine && IsExtendRightLine)    //反之
            {
                if (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
                {
                    return false;
                }
            }

            // Only the two legs are hit-tested; the scale lines and the vertical connector are
            // not. The shared _lineGeometry is overwritten for each test.
            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            _lineGeometry.StartPoint = _secondPoint;
            _lineGeometry.EndPoint = _thirdPoint;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        /// <summary>
        /// Draws one horizontal scale line at priceC + scale * priceDiff when isChecked is true.
        /// Otherwise it does nothing and leaves lastY untouched.
        /// </summary>
        private void DrawLine(DrawingContext drawingContext, Pen pen, Brush brush, double priceDiff, double priceC, double scale, double lineWidth, string formatString, bool isChecked, Rect plotArea, ref double lastY)
        {
            if (isChecked)
            {
                double priceValue = scale * priceDiff + priceC;
                double mouseY;
                ChartFunction.GetMouseYbyYValue(priceValue, out mouseY);

                // Without extension, the line spans lineWidth (10 px from Draw) on either side of
                // the third point. Each flag pushes its end out to the plot edge instead.
                double leftLineX = _thirdPoint.X - lineWidth;
                double rightLineX = _thirdPoint.X + lineWidth;

                //延长修改左右坐标后绘制
                if (IsExtendLeftLine)
                {
                    leftLineX = plotArea.Left;
                }
                if (IsExtendRightLine)
                {
                    rightLineX = plotArea.Right;
                }

                DrawTwoPointLine(drawingContext, pen, new Point(leftLineX, mouseY), new Point(rightLineX, mouseY));

                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        // The label shows the scale as a percentage followed by the price; a scale
                        // of 0.618 gives "61.80%   " and then the price in the chart's digit
                        // format. It starts 12 px right of the third point, just past the
                        // unextended line end at 10 px.
                        FormattedText priceText = ChartHelpers.GetFormattedText((scale * 100).ToString("F2") + "%   " + priceValue.ToString(formatString), brush, Theme.Fonts[FontKeys.Smallest]);
                        Point priceTextPoint = new Point(_thirdPoint.X + 12, mouseY - 3);
                        drawingContext.DrawText(priceText, priceTextPoint);
                    }
                }

                //下跌放最低点
                if (priceDiff < 0)
                {
                    // WPF screen Y grows downward. A falling first leg therefore keeps the largest
                    // Y (the lowest line), and a rising one keeps the smallest Y (the highest
                    // line). A priceDiff of exactly 0 updates nothing.
                    if (lastY < mouseY)
                    {
                        lastY = mouseY;
                    }
                }
                else if (priceDiff > 0) //上涨放最高点
                {
                    if (lastY > mouseY)
                    {
                        lastY = mouseY;
                    }
                }
            }
        }
    }
}
