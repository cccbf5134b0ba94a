/*
 * Draws a wave ruler from three points A, B and C. It draws legs A→B and B→C with price labels, a
 * retracement percentage at C, and horizontal level lines projected from C by multiples of the A→B
 * price move. Each level's price is priceC + scale × (priceB − priceA). The level at C itself is
 * drawn once C is placed, and then each LineConfigs entry is drawn when checked. DrawLine tracks
 * in lastY the level farthest in the A→B direction, and a vertical line joins C to it. Contains
 * tests only the two legs, and both methods use the same culling driven by the left and right
 * extension flags.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using IntPoint = System.Windows.Point;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 波浪尺
    /// </summary>
    public class GraphicsWaveRuler : ThreePointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// All three points start at the origin, and Contains treats a first point at (0,0) as
        /// unplaced.
        /// </summary>
        public GraphicsWaveRuler() : this(new IntPoint(), new IntPoint(), new IntPoint())
        {

        }
        public override int ID
        {
            get;
        } = 89;

        public override string Name
        {
            get;
        } = "波浪尺";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="first_point1"></param>
        /// <param name="second_point1"></param>
        /// <param name="third_point"></param>
        public GraphicsWaveRuler(IntPoint first_point1, IntPoint second_point1, IntPoint third_point)
            : base(first_point1, second_point1, third_point)
        {
            // Style values, the text mark flag and both horizontal extension flags are copied once
            // from the wave ruler defaults.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark;

            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine;

            // Level configurations are taken from the LinePropertyConfigs of the defaults through
            // SetDefaultValue, with a new WaveRuler item passed along.
            var item = new WaveRuler();
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.WaveRuler.LinePropertyConfigs, item);
        }

        /// <summary>
        /// Resets the levels to the LinePropertyConfigs of a newly initialised WaveRuler item
        /// instead of the shared defaults.
        /// </summary>
        public void ResetDefaultValue()
        {
            var item = new WaveRuler();
            item.InitLinePropertyConfigs();
            SetDefaultValue(item.LinePropertyConfigs);
        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Culling by X works in three cases. With no extension, the ruler is skipped when all
            // three points are left of the plot or all are right of it. With only the left
            // extension, it is skipped only when all three are left, because levels stretching
            // left from points right of the plot still cross it. Only the right extension is the
            // mirror case. With both extensions, nothing is culled here.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if ((_firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left) ||
                    (_firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right))
                {
                    return;
                }
            }
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left && _thirdPoint.X < plotArea.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right && _thirdPoint.X > plotArea.Right)
            {
                return;
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();

            // digit is the chart's price format string and is used for every price label.
            string digit = ChartFunction.GetDigit();
            DrawTwoPointLine(drawingContext, pen, _firstPoint, _secondPoint);
            VertifyShareable(_firstPoint, _secondPoint, false);

            //绘第一个点的价格
            double priceA = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            // IsShowTextMark is nullable, and labels appear only when it is true. The A and B
            // labels sit 5 px right of and 3 px above their points.
            if (IsShowTextMark.HasValue && IsShowTextMark.Value == true)
            {
                FormattedText formattedTextA = ChartHelpers.GetFormattedText(priceA.ToString(digit), brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                IntPoint pointA = new IntPoint(_firstPoint.X + 5, _firstPoint.Y - 3);
                drawingContext.DrawText(formattedTextA, pointA);
            }

            //绘制第二个点的价格
            double priceB = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            if (IsShowTextMark.HasValue && IsShowTextMark.Value == true)
            {
                FormattedText formattedTextB = ChartHelpers.GetFormattedText(priceB.ToString(digit), brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                IntPoint pointB = new IntPoint(_secondPoint.X + 5, _secondPoint.Y - 3);
                drawingContext.DrawText(formattedTextB, pointB);
            }

            //如果没有第三个点则直接返回
            if (_thirdPoint.X == -1.0 && _thirdPoint.Y == -1.0)
            {
                base.Draw(drawingContext);
                return;
            }
            DrawTwoPointLine(drawingContext, pen, _secondPoint, _thirdPoint);
            VertifyShareable(_secondPoint, _thirdPoint, true);

            //绘制第三个点的价格
            double priceC = ChartFunction.GetYValueByMouseY(_thirdPoint.Y);
            if (IsShowTextMark.HasValue && IsShowTextMark.Value == true && priceB != priceA)
            {
                // This label is the retrace of leg BC against leg AB. For example, A=10, B=20 and
                // C=15 give (15-20)/(20-10) = -50.00%. When A and B are at the same price, no
                // retrace label is drawn.
                FormattedText formattedTextC = ChartHelpers.GetFormattedText(((priceC - priceB) / (priceB - priceA) * 100).ToString("F2") + "%", brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                // The percentage label is right-aligned so that it ends 3 px left of C.
                IntPoint pointC = new IntPoint(_thirdPoint.X - formattedTextC.Width - 3, _thirdPoint.Y);
                drawingContext.DrawText(formattedTextC, pointC);
            }

            //绘制波浪线
            double priceDiff = priceB - priceA;
            double lastY = _thirdPoint.Y;//最底部的线不能超出第三个点

            const double LINE_WIDTH = 10;

            // The first call passes priceDiff 0, so it draws the level at price C and never moves
            // lastY. Configured scales follow. For example, with A=10, B=20, C=15 and scale 0.618,
            // the level price is 15 + 6.18 = 21.18.
            DrawLine(drawingContext, pen, brush, 0, priceC, 0, LINE_WIDTH, digit, true, plotArea, ref lastY);
            foreach (var item in LineConfigs)
            {
                DrawLine(drawingContext, pen, brush, priceDiff, priceC, item.Scale, LINE_WIDTH, digit, item.IsChecked, plotArea, ref lastY);
            }

            // This draws the vertical line from C to lastY. It has zero length when no checked
            // level moved lastY.
            DrawTwoPointLine(drawingContext, pen, new IntPoint(_thirdPoint.X, _thirdPoint.Y), new IntPoint(_thirdPoint.X, lastY));
            if (SettingKeyPoints)
            {
                // Key point indices 1 to 3 are drawn 20 px left of and 30 px above their points.
                DrawKeyPointIndex(drawingContext, 1, new IntPoint(_firstPoint.X - 20, _firstPoint.Y - 30), brush);
                DrawKeyPointIndex(drawingContext, 2, new IntPoint(_secondPoint.X - 20, _secondPoint.Y - 30), brush);
                DrawKeyPointIndex(drawingContext, 3, new IntPoint(_thirdPoint.X - 20, _thirdPoint.Y - 30), brush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 图形是否含有一个点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A first point at the origin is treated as unplaced.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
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

            // Only legs AB and BC are hit-tested, so level lines and labels cannot be clicked.
            // Without a third point only AB is tested.
            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            if (_thirdPoint.X == -1.0 && _thirdPoint.Y == -1.0)
            {
                return false;
            }
            _lineGeometry.StartPoint = _secondPoint;
            _lineGeometry.EndPoint = _thirdPoint;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        /// <summary>
        /// 绘制线
        /// </summary>
        /// <param name="priceDiff"></param>
        /// <param name="priceC"></param>
        /// <param name="scale"></param>
        /// <param name="lineWidth"></param>
        private void DrawLine(DrawingContext drawingContext, Pen pen, Brush brush, double priceDiff, double priceC, double scale, double lineWidth, string formatString, bool isChecked, Rect plotArea, ref double lastY)
        {
            // Unchecked levels draw nothing and leave lastY unchanged.
            if (isChecked == false)
            {
                return;
            }
            double price = scale * priceDiff + priceC;
            // GetMouseYbyYValue converts the level price to a screen Y.
            double y = ChartFunction.GetMouseYbyYValue(price);

            // By default a level is a 20 px segment centred on C's X, 10 px on each side. Each
            // extension flag stretches its side to the plot edge.
            double left = _thirdPoint.X - lineWidth;
            double right = _thirdPoint.X + lineWidth;
            if (IsExtendLeftLine)
            {
                left = plotArea.Left;
            }
            if (IsExtendRightLine)
            {
                right = plotArea.Right;
            }

            DrawTwoPointLine(drawingContext, pen, new IntPoint(left, y), new IntPoint(right, y));
            VertifyShareable(new IntPoint(left, y), new IntPoint(right, y), false);

            if (IsShowTextMark.HasValue && IsShowTextMark.Value == true)
            {
                // The label shows the scale as a percentage with two decimals followed by the
                // level price, and is drawn 12 px right of C. For example, scale 0.5 and price 20
                // give "50.00%   20" in the digit format.
                FormattedText formattedText = ChartHelpers.GetFormattedText((scale * 100).ToString("F2") + "%   " + price.ToString(formatString), brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                IntPoint point = new IntPoint(_thirdPoint.X + 12, y - 3);
                drawingContext.DrawText(formattedText, point);
            }

            // lastY keeps the level farthest in the A→B direction. When priceDiff is negative the
            // larger Y is kept, and when it is positive the smaller Y is kept. For example, with a
            // rising A→B, C at y 300, and levels at y 250 and 200, lastY ends at 200.
            if (priceDiff < 0 && lastY < y)
            {
                lastY = y;
            }
            if (priceDiff > 0 && lastY > y)
            {
                lastY = y;
            }
        }
    }
}
