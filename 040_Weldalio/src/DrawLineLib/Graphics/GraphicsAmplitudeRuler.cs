/*
 * Draws a ruler that shows the value change between two points. It has two horizontal lines at the
 * start and end Y, a vertical line with an arrow at their X midpoint, a value label on each
 * horizontal line, and a box with the difference and percent change. The horizontal lines span the
 * X range of the two points and can be extended to the left or right plot edge. Contains rebuilds
 * the same three lines for hit-testing, using the inherited start and end points and hit-test pen.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsAmplitudeRuler : TwoPointGraphicsBase
    {
        /// <summary>
        /// Both points start at (0,0).
        /// </summary>
        public GraphicsAmplitudeRuler() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// Hit-test geometries refreshed by each call to Contains: _g1 is the start-level line, _g2
        /// the end-level line and _g3 the vertical midline.
        /// </summary>
        private LineGeometry _g1 = new LineGeometry();
        private LineGeometry _g2 = new LineGeometry();
        private LineGeometry _g3 = new LineGeometry();
        public override int ID { get { return 88; } }

        public override string Name { get { return "幅度尺"; } }

        /// <summary>
        /// Takes line and background style plus the left and right extension flags from the shared
        /// defaults for this ruler.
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
        /// Converts the screen Y back to a chart value and formats it with the chart's digit
        /// format. The text is drawn 4 px right of and 20 px above the given point, which is the
        /// left end of a horizontal line.
        /// </summary>
        private void DrawPriceMark(DrawingContext drawingContext, Point point, Brush brush)
        {
            var value = ChartFunction.GetYValueByMouseY(point.Y);
            var formattedText = HelperFunctions.GetFormattedText(value.ToString(ChartFunction.GetDigit()), brush, Theme.Fonts[FontKeys.Smallest]);
            var needPoint = new Point(point.X + 4, point.Y - 20);
            drawingContext.DrawText(formattedText, needPoint);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            //先防止画线在坐标外时不画，此判断相当于外层判断可快速提升性能
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return;

            //再精确执行画线到坐标范围系算法准确点
            var plotRect = ChartFunction.GetPlotArea();

            // With only the left side extended, a ruler whose two points both lie left of the plot
            // is skipped; the right-only test mirrors this. With both sides extended, neither
            // early exit applies.
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotRect.Left && _lineEnd.X < plotRect.Left)
                return;
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotRect.Right && _lineEnd.X > plotRect.Right)
                return;

            Brush brush = GetBrush();
            Pen pen = GetPen();

            // Coincident points are pushed apart by writing the shifted end point back to its
            // field, so the change persists.
            if (_lineStart.X == _lineEnd.X && _lineStart.Y == _lineEnd.Y)
                _lineEnd = new Point(_lineStart.X + 1, _lineStart.Y + 1);

            // xMin and xMax order the two X values, so the lines span the same range whichever
            // point is further left; extension replaces one or both ends with a plot edge.
            double xMin = (_lineStart.X < _lineEnd.X ? _lineStart.X : _lineEnd.X);
            double xMax = (_lineStart.X < _lineEnd.X ? _lineEnd.X : _lineStart.X);

            if (IsExtendLeftLine)
            {
                xMin = plotRect.Left;
            }
            if (IsExtendRightLine)
            {
                xMax = plotRect.Right;
            }

            // The background fills the band between the start and end levels across the same X
            // span as the lines.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                var backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);                
                drawingContext.DrawRectangle(backgroundBrush, null, new Rect(new Point(xMin, _lineStart.Y), new Point(xMax, _lineEnd.Y)));
            }

            var pt1 = new Point(xMin, _lineStart.Y);
            var pt2 = new Point(xMax, _lineStart.Y);
            DrawTwoPointLine(drawingContext, pen, pt1, pt2);
            DrawPriceMark(drawingContext, pt1, brush);

            // The midline stands at the average X of the two points, ignoring extension, and runs
            // from the start level to the end level.
            var ptMid1 = new Point((_lineStart.X + _lineEnd.X) / 2, _lineStart.Y);
            var ptMid2 = new Point((_lineStart.X + _lineEnd.X) / 2, _lineEnd.Y);
            var midLinePen = GetPen();
            DrawTwoPointLine(drawingContext, midLinePen, ptMid1, ptMid2);

            pt1 = new Point(xMin, _lineEnd.Y);
            pt2 = new Point(xMax, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, pen, pt1, pt2);
            DrawPriceMark(drawingContext, pt1, brush);

            var valueStart = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            var valueEnd = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            var digit = ChartFunction.GetDigit();

            // Screen Y grows downward, so a smaller start Y means the end is lower. The arrow tip
            // then sits 1 px above the end line with its base 10 px higher, pointing down, and the
            // box goes 8 px below. The else branch, also taken when both Y values match, mirrors
            // this upward.
            if (_lineStart.Y < _lineEnd.Y)
            {
                var geometry = new StreamGeometry();
                using (var streamGC = geometry.Open())
                {
                    streamGC.BeginFigure(new Point(ptMid2.X, ptMid2.Y - 1), true, true);
                    streamGC.LineTo(new Point(ptMid2.X - 5, ptMid2.Y - 11), true, false);
                    streamGC.LineTo(new Point(ptMid2.X + 5, ptMid2.Y - 11), true, false);
                    streamGC.LineTo(new Point(ptMid2.X, ptMid2.Y - 1), true, false);
                    streamGC.Close();
                }

                drawingContext.DrawGeometry(brush, pen, geometry);

                // e.g. start 10 and end 12 give a difference of 2 and (12/10 - 1) * 100 = 20.00%.
                // A start value of 0 makes the double division give infinity or NaN.
                var amplitudeText = (valueEnd - valueStart).ToString(digit) + "(" + ((valueEnd / valueStart - 1) * 100).ToString("F2") + "%)";
                var amplitudeFormattedText = HelperFunctions.GetFormattedText(amplitudeText, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                var amplitudeTextOrigin = new Point(ptMid2.X - amplitudeFormattedText.Width / 2, ptMid2.Y + 8);
                // The rounded box pads the text by 3 px left and right, 1 px above and 3 px below,
                // and is filled with the line brush behind the text.
                var amplitudeTextBox = new Rect(new Point(amplitudeTextOrigin.X - 3, amplitudeTextOrigin.Y - 1), new Point(amplitudeTextOrigin.X + amplitudeFormattedText.Width + 3, amplitudeTextOrigin.Y + amplitudeFormattedText.Height + 3));
                drawingContext.DrawRoundedRectangle(brush, null, amplitudeTextBox, 2, 2);
                drawingContext.DrawText(amplitudeFormattedText, amplitudeTextOrigin);
            }
            else
            {
                var geometry = new StreamGeometry();
                using (var streamGC = geometry.Open())
                {
                    streamGC.BeginFigure(new Point(ptMid2.X, ptMid2.Y + 1), true, true);
                    streamGC.LineTo(new Point(ptMid2.X - 5, ptMid2.Y + 11), true, false);
                    streamGC.LineTo(new Point(ptMid2.X + 5, ptMid2.Y + 11), true, false);
                    streamGC.LineTo(new Point(ptMid2.X, ptMid2.Y + 1), true, false);
                    streamGC.Close();
                }
                drawingContext.DrawGeometry(brush, pen, geometry);

                var amplitudeText = (valueEnd - valueStart).ToString(digit) + "(" + ((valueEnd / valueStart - 1) * 100).ToString("F2") + "%)";
                var amplitudeFormattedText = HelperFunctions.GetFormattedText(amplitudeText, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                var amplitudeTextOrigin = new Point(ptMid2.X - amplitudeFormattedText.Width / 2, ptMid2.Y - amplitudeFormattedText.Height - 10);
                var amplitudeTextBox = new Rect(new Point(amplitudeTextOrigin.X - 3, amplitudeTextOrigin.Y - 1), new Point(amplitudeTextOrigin.X + amplitudeFormattedText.Width + 3, amplitudeTextOrigin.Y + amplitudeFormattedText.Height + 1));
                drawingContext.DrawRoundedRectangle(brush, null, amplitudeTextBox, 2, 2);
                drawingContext.DrawText(amplitudeFormattedText, amplitudeTextOrigin);
            }

            // While key points are being set, index 1 is drawn above the start point and index 2
            // below the end point.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 3), brush);
            }

            VertifyShareable(_lineStart, _lineEnd, true);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Only the three lines count as hits; the background, arrow and labels are never tested.
        /// The test goes on only when IsOutRange returns true for the point against the plot area.
        /// </summary>
        public override bool Contains(Point point)
        {
            var plotRect = ChartFunction.GetPlotArea();
            if (!IsOutRange(point, plotRect))
                return false;

            double xMin = _lineStart.X < _lineEnd.X ? _lineStart.X : _lineEnd.X;
            double xMax = _lineStart.X < _lineEnd.X ? _lineEnd.X : _lineStart.X;

            // Extension is applied the same way as in Draw, so the hit lines match the drawn
            // horizontal lines.
            if (IsExtendLeftLine)
                xMin = plotRect.Left;

            if (IsExtendRightLine)
                xMax = plotRect.Right;

            Point pt1 = new Point(xMin, _lineStart.Y);
            Point pt2 = new Point(xMax, _lineStart.Y);
            this._g1.StartPoint = pt1;
            this._g1.EndPoint = pt2;

            pt1 = new Point(xMin, _lineEnd.Y);
            pt2 = new Point(xMax, _lineEnd.Y);
            this._g2.StartPoint = pt1;
            this._g2.EndPoint = pt2;
            
            pt1 = new Point((_lineStart.X + _lineEnd.X) / 2, _lineStart.Y);
            pt2 = new Point((_lineStart.X + _lineEnd.X) / 2, _lineEnd.Y);
            this._g3.StartPoint = pt1;
            this._g3.EndPoint = pt2;

            return this._g1.StrokeContains(this._hitTestPen, point) ||
                   this._g2.StrokeContains(this._hitTestPen, point) ||
                   this._g3.StrokeContains(this._hitTestPen, point);
        }
    }
}
