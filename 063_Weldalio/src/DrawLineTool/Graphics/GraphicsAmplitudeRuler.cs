/*
 * Draws a ruler between two chart points as two horizontal lines at the points' Y levels, joined
 * by a dotted vertical connector at their midpoint X, with an arrowhead at the second point's
 * level and a label giving the value difference and the percentage change. The horizontal span
 * runs from the smaller to the larger X of the two points, and left or right extension widens it
 * to the plot area's edge. The constructor reads style and extension defaults from the shared
 * default-property store. Contains rebuilds the same extent and tests the same three segments that
 * Draw draws, so a click selects exactly what is visible.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsAmplitudeRuler : GraphicsCommon
    {
        /// <summary>
        /// The parameterless form delegates with two default points, so the same defaults are
        /// applied through the main constructor.
        /// </summary>
        public GraphicsAmplitudeRuler()
            : this(new Point(), new Point())
        { }

        public override int ID { get; } = 88;

        public override string Name { get; } = "幅度尺";

        /// <summary>
        /// Each style and extension default is read once here from the AmplitudeRuler entry of the
        /// shared defaults.
        /// </summary>
        public GraphicsAmplitudeRuler(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundVisible;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendRightLine;
        }

        /// <summary>
        /// 开始绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // With no extension, the ruler is skipped when the base class reports the fixed
            // graphic outside the area. With either extension on, the lines can still reach into
            // the plot, so this check is bypassed.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                return;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Extending left from two points that both lie left of the plot gives a span that ends
            // before the plot begins, so nothing would show. The next check is the mirror case for
            // the right edge.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
                return;

            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
                return;

            // Coincident points are nudged one pixel right and down so the ruler has non-zero
            // size, e.g. both points at (100,200) make the second (101,201). The nudge is written
            // back to _secondPoint and persists.
            if (_firstPoint.X == _secondPoint.X && _firstPoint.Y == _secondPoint.Y)
                _secondPoint = new Point(_firstPoint.X + 1, _firstPoint.Y + 1);
            // leftPoint and rightPoint are X coordinates only. Extension replaces them with the
            // plot edges.
            var leftPoint = _firstPoint.X < _secondPoint.X ? _firstPoint.X : _secondPoint.X;
            var rightPoint = _firstPoint.X < _secondPoint.X ? _secondPoint.X : _firstPoint.X;
            if (IsExtendLeftLine)
                leftPoint = plotArea.Left;
            if (IsExtendRightLine)
                rightPoint = plotArea.Right;

            //绘制背景
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                var background = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                // The WPF Rect built from two corners normalises their order, so the background
                // fills the band between the two Y levels whichever point is higher.
                drawingContext.DrawRectangle(background, null, new Rect(new Point(leftPoint, _firstPoint.Y), new Point(rightPoint, _secondPoint.Y)));
            }

            //开始绘制
            var start = new Point(leftPoint, _firstPoint.Y);
            var end = new Point(rightPoint, _firstPoint.Y);
            DrawTwoPointLine(drawingContext, _normalPen, start, end);
            // The connector's X comes from the raw points, not the extended span, so it stays
            // centred between the handles. For example, X values of 100 and 300 put it at 200 even
            // when the lines extend to the plot edge.
            var startAIndex = new Point((_firstPoint.X + _secondPoint.X) / 2, _firstPoint.Y);
            var endAIndex = new Point((_firstPoint.X + _secondPoint.X) / 2, _secondPoint.Y);

            DrawTwoPointLine(drawingContext, _dotPen, startAIndex, endAIndex);
            start = new Point(leftPoint, _secondPoint.Y);
            end = new Point(rightPoint, _secondPoint.Y);
            DrawTwoPointLine(drawingContext, _normalPen, start, end);

            //箭头绘制
            var aIndex = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            var bIndex = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            var digit = ChartFunction.GetDigit();
            // Screen Y grows downward, so this branch is the case where the second point lies
            // below the first. The arrowhead tip sits 1 px above the lower line, its 10 px wide
            // base is 10 px higher, and the label is placed 8 px below the line.
            if (_firstPoint.Y < _secondPoint.Y)
            {
                var tri = new StreamGeometry();
                using (var sgtri = tri.Open())
                {
                    sgtri.BeginFigure(new Point(endAIndex.X, endAIndex.Y - 1), true, true);
                    sgtri.LineTo(new Point(endAIndex.X - 5, endAIndex.Y - 11), true, false);
                    sgtri.LineTo(new Point(endAIndex.X + 5, endAIndex.Y - 11), true, false);
                    sgtri.LineTo(new Point(endAIndex.X, endAIndex.Y - 1), true, false);
                    sgtri.Close();
                }
                drawingContext.DrawGeometry(_lineBrush, _normalPen, tri);

                var aIndexString = $"{(bIndex - aIndex).ToString(digit)}({((bIndex / aIndex - 1) * 100).ToString("F2")}%)";
                var ft = DrawlineUtil.GetFormattedText(aIndexString, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                var textStart = new Point(endAIndex.X - ft.Width / 2, endAIndex.Y + 8);
                var rect = new Rect(new Point(textStart.X - 3, textStart.Y - 1), new Point(textStart.X + ft.Width + 3, textStart.Y + ft.Height + 3));
                drawingContext.DrawRoundedRectangle(_lineBrush, null, rect, 2, 2);
                drawingContext.DrawText(ft, textStart);
            }
            else
            {
                // The second point is above (or level with) the first, so the arrow points up: the
                // tip sits 1 px below the line, the base is 10 px lower, and the label box sits 10
                // px above the line.
                var tri = new StreamGeometry();
                using (var sgtri = tri.Open())
                {
                    sgtri.BeginFigure(new Point(endAIndex.X, endAIndex.Y + 1), true, true);
                    sgtri.LineTo(new Point(endAIndex.X - 5, endAIndex.Y + 11), true, false);
                    sgtri.LineTo(new Point(endAIndex.X + 5, endAIndex.Y + 11), true, false);
                    sgtri.LineTo(new Point(endAIndex.X, endAIndex.Y + 1), true, false);
                    sgtri.Close();
                }
                drawingContext.DrawGeometry(_lineBrush, _normalPen, tri);

                var aIndexString = $"{(bIndex - aIndex).ToString(digit)}({((bIndex / aIndex - 1) * 100).ToString("F2")}%)";
                var ft = DrawlineUtil.GetFormattedText(aIndexString, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                var textStart = new Point(endAIndex.X - ft.Width / 2, endAIndex.Y - ft.Height - 10);
                var rect = new Rect(new Point(textStart.X - 3, textStart.Y - 1), new Point(textStart.X + ft.Width + 3, textStart.Y + ft.Height + 1));
                drawingContext.DrawRoundedRectangle(_lineBrush, null, rect, 2, 2);
                drawingContext.DrawText(ft, textStart);
            }

            // Index marks 1 and 2 are drawn only while key points are being set, offset to sit
            // above the first point and below the second.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 3), _lineBrush);
            }

            Shareable = true;
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 是否包含区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // Only points for which IsOutRange returns true go on to the segment tests.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (!IsOutRange(point, plotArea))
                return false;

            // The span is recomputed exactly as in Draw so the hit-test matches the drawn lines.
            // The tests cover the first horizontal line, then the second, then the midpoint
            // connector.
            var leftPoint = _firstPoint.X < _secondPoint.X ? _firstPoint.X : _secondPoint.X;
            var rightPoint = _firstPoint.X < _secondPoint.X ? _secondPoint.X : _firstPoint.X;
            if (IsExtendLeftLine)
                leftPoint = plotArea.Left;
            if (IsExtendRightLine)
                rightPoint = plotArea.Right;

            if (IsContainsPoint(point, new Point(leftPoint, _firstPoint.Y), new Point(rightPoint, _firstPoint.Y)))
                return true;
            if (IsContainsPoint(point, new Point(leftPoint, _secondPoint.Y), new Point(rightPoint, _secondPoint.Y)))
                return true;
            if (IsContainsPoint(point, new Point((_firstPoint.X + _secondPoint.X) / 2, _firstPoint.Y), new Point((_firstPoint.X + _secondPoint.X) / 2, _secondPoint.Y)))
                return true;
            return false;
        }
    }
}
