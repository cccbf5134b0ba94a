/*
 * Draws a three-point wave ruler: a leg from the first point to the second and a leg from the
 * second to the third. At the third point's X it draws short horizontal scale lines at price C
 * plus scale times (B minus A), where A, B and C are the prices at the three points' Y. Each line
 * is labelled with its percentage and price, and the third point gets the ratio (C−B)/(B−A). A
 * vertical line joins C to the scale line that DrawLine reports through lastY. A third point at
 * (−1,−1) stops drawing after the first leg. Contains repeats the horizontal visibility checks and
 * tests only the two legs.
 */
using System;
using System.Windows;
using Weldalio.Core;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using GalvoLin;
using System.ComponentModel.DataAnnotations;
namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 波浪尺
    /// </summary>
    [Serializable]
    public class GraphicsWaveRuler : GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// All three points start at (0,0); only (−1,−1) marks the third point as unset, and
        /// Contains treats a first point at (0,0) as unplaced.
        /// </summary>
        public GraphicsWaveRuler() : this(new Point(), new Point(), new Point()) { }

        #region override members
        public override int ID { get; } = 89;
        public override string Name { get; } = "波浪尺";
        #endregion

        #region public methods
        public GraphicsWaveRuler(Point first_point1, Point second_point1, Point third_point) : base(first_point1, second_point1, third_point)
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
        /// Rebuilds the scale lines from a freshly initialised WaveRuler's configs, whereas the
        /// constructor reads the shared WaveRuler defaults.
        /// </summary>
        public override void ResetDefaultValue()
        {
            WaveRuler waveRuler = new WaveRuler();
            waveRuler.InitLinePropertyConfigs();
            SetDefaultValue(waveRuler.LinePropertyConfigs, null);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Visibility is judged on X only. Without extensions the ruler is skipped when all
            // three points lie left of the plot or all lie right of it. A left-only extension
            // still skips when all are left, and a right-only extension when all are right. With
            // both extensions the ruler is never skipped here.
            if (IsExtendLeftLine == false && IsExtendRightLine == false)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
                    || (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return;
                }
            }
            //如果线段向左延长线段不在左方不显示
            if (IsExtendLeftLine && (IsExtendRightLine == false) && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return;
            }

            //如果线段向右延长线段不在右方不显示
            if (IsExtendLeftLine == false && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return;
            }
            // The chart's digit format string is used for every price label.
            string formatString = this.ChartFunction.GetDigit();

            //根据点绘制曲线
            this.DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, _secondPoint);
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, _secondPoint) == true)
            {
                Shareable = true;
            }

            // Prices come from each point's screen Y; IsShowTextMark must be both set and true for
            // labels to draw.
            double priceA = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            if (IsShowTextMark.HasValue == true)
            {
                if (IsShowTextMark.Value == true)
                {
                    var formattedText = DrawlineUtil.GetFormattedText(priceA.ToString(formatString), _lineBrush,
                    Fonts[FontKeys.Smallest]);
                    Point start = new Point(_firstPoint.X + 5, _firstPoint.Y - 3);
                    drawingContext.DrawText(formattedText, start); //开始的数值
                }

            }

            double priceB = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            if (IsShowTextMark.HasValue == true)
            {
                if (IsShowTextMark.Value == true)
                {
                    var formattedText = DrawlineUtil.GetFormattedText(priceB.ToString(formatString), _lineBrush,
                    Fonts[FontKeys.Smallest]);
                    Point start = new Point(_secondPoint.X + 5, _secondPoint.Y - 3);
                    drawingContext.DrawText(formattedText, start); //第二个点的数值
                }
            }

            //只有起始点和结束点，没有第三个点时，线条绘制不应该有刻度和具体数值。
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                // base.Draw is still called on this early exit.
                base.Draw(drawingContext);
                return;
            }
            this.DrawTwoPointLine(drawingContext, _normalPen, _secondPoint, _thirdPoint);

            //确定波浪尺能显示的区域，不在该区域的绘图将不会绘制。
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _secondPoint, _thirdPoint) == true)
            {
                Shareable = true;
            }

            double priceC = ChartFunction.GetYValueByMouseY(_thirdPoint.Y);
            if (IsShowTextMark.HasValue == true)
            {
                if (IsShowTextMark.Value == true)
                {
                    // E.g. A = 10, B = 20, C = 15 gives (15 − 20) / (20 − 10) × 100 = −50.00%,
                    // placed just left of the third point.
                    var formattedText = DrawlineUtil.GetFormattedText((((priceC - priceB) / (priceB - priceA)) * 100).ToString("F2") + "%", _lineBrush,
                        Fonts[FontKeys.Smallest]);
                    Point start = new Point(_thirdPoint.X - formattedText.Width - 3, _thirdPoint.Y);
                    drawingContext.DrawText(formattedText, start); //波段比率
                }
            }

            // priceDiff is the first leg's price change; lastY starts at the third point, and
            // lineWidth is the half-length of each unextended scale line.
            double priceDiff = priceB - priceA;
            double lastY = _thirdPoint.Y;
            int lineWidth = 10;

            // The zero line always draws at price C; with priceDiff 0 it never moves lastY.
            DrawLine(drawingContext, 0, priceC, 0, lineWidth, formatString, true, plotArea, ref lastY); //0线

            foreach (var lineConfig in LineConfigs)
            {
                // Each config gives a line at Scale × priceDiff + priceC; unchecked ones are
                // skipped entirely.
                DrawLine(drawingContext, priceDiff, priceC, lineConfig.Scale, lineWidth, formatString, lineConfig.IsChecked, plotArea, ref lastY);
            }


            // Runs from the third point to lastY, as left by the DrawLine calls above.
            DrawTwoPointLine(drawingContext, _normalPen, new Point(_thirdPoint.X, _thirdPoint.Y), new Point(_thirdPoint.X, lastY)); //多线段之间的中间线

            //是否显示关键点
            if (SettingKeyPoints == true)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 20, _firstPoint.Y - 30), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 20, _secondPoint.Y - 30), _lineBrush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 20, _thirdPoint.Y - 30), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Only the two legs are hit-tested, and the second only once the third point is set; scale
        /// lines and labels are not.
        /// </summary>
        public override bool Contains(Point point)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendLeftLine == false && IsExtendRightLine == false)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
                    || (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return false;
                }
            }
            //如果线段向左延长线段不在左方不显示
            if (IsExtendLeftLine && (IsExtendRightLine == false) && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return false;
            }

            //如果线段向右延长线段不在右方不显示
            if (IsExtendLeftLine == false && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return false;
            }

            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;

            if (IsContainsPoint(point, _firstPoint, _secondPoint))
            {
                return true;
            }
            if (!(_thirdPoint.X == -1 && _thirdPoint.Y == -1) && IsContainsPoint(point, _secondPoint, _thirdPoint))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Draws one scale line when isChecked and moves lastY toward it; e.g. A = 10, B = 20, C =
        /// 15 and scale 0.618 give priceD = 0.618 × 10 + 15 = 21.18, labelled 61.80% and the price.
        /// </summary>
        private void DrawLine(DrawingContext drawingContext, double priceDiff, double priceC, double scale,
            double lineWidth, string formatString, bool isChecked, Rect plotArea, ref double lastY)
        {
            if (isChecked)
            {
                double priceD = scale * priceDiff + priceC; //当前线条的Y值
                double posy;
                ChartFunction.GetMouseYbyYValue(priceD, out posy); //当前Y值对应的绘图区域对应位置Y

                // The line spans lineWidth on each side of the third point's X, or runs to the
                // plot edge on an extended side.
                double left_bottom = _thirdPoint.X - lineWidth;
                double right_top = _thirdPoint.X + lineWidth;
                if (IsExtendLeftLine)
                {
                    left_bottom = plotArea.Left;
                }
                if (IsExtendRightLine)
                {
                    right_top = plotArea.Right;
                }
                //确定波浪尺能显示的区域，不在该区域的绘图将不会绘制。
                if (Shareable == false && DrawlineUtil.IsLineCrossPlotArea(plotArea, new Point(left_bottom, posy), new Point(right_top, posy)) == true)
                {
                    Shareable = true;
                }
                DrawTwoPointLine(drawingContext, _normalPen, new Point(left_bottom, posy), new Point(right_top, posy));

                if (IsShowTextMark.HasValue == true)
                {
                    if (IsShowTextMark.Value == true)
                    {
                        var formattedText = DrawlineUtil.GetFormattedText((scale * 100).ToString("F2") + "%   " + priceD.ToString(formatString), _lineBrush,
                            Fonts[FontKeys.Smallest]);
                        // The label starts 12 px right of the third point's X, just past the
                        // unextended line end.
                        Point start = new Point(_thirdPoint.X + 12, posy - 3);
                        drawingContext.DrawText(formattedText, start);
                    }
                }

                // lastY keeps the largest posy when the first leg fell in price (priceDiff < 0)
                // and the smallest when it rose. The connector therefore ends at the most extreme
                // line in the direction priceDiff selects.
                if (priceDiff < 0 && lastY < posy)
                {
                    lastY = posy;
                }
                if (priceDiff > 0 && lastY > posy)
                {
                    lastY = posy;
                }
            }

        }
        #endregion
    }
}
