/*
 * Draws a ruler that measures the vertical distance between two points on a chart. It draws a
 * horizontal line at each point's Y, a vertical connector with an arrowhead at the middle X, the Y
 * value above the left end of each line, and a label with the difference and the percentage
 * change. Draw first skips shapes that lie off the plot area. It then works out a horizontal
 * extent, which the extend flags can widen to the plot edges. Contains rebuilds the same three
 * segments from the current points and flags, so hit testing does not depend on an earlier Draw.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsAmplitudeRuler : TwoPointGraphicsBase
    {
        /// <summary>
        /// 惟一标识
        /// </summary>
        public override int ID { get; } = 88;

        /// <summary>
        /// 对象名称
        /// </summary>
        public override string Name { get; } = "幅度尺";


        /// <summary>
        /// Reused hit-test geometries for the start-Y line, the end-Y line and the vertical
        /// connector. Contains overwrites their endpoints on every call.
        /// </summary>
        private LineGeometry _g1 = new LineGeometry();
        private LineGeometry _g2 = new LineGeometry();
        private LineGeometry _g3 = new LineGeometry();

        /// <summary>
        /// Both points start at the origin, and the chained constructor still applies the default
        /// style.
        /// </summary>
        public GraphicsAmplitudeRuler() : this(new Point(), new Point())
        {

        }


        public GraphicsAmplitudeRuler(Point start, Point end) : base(start, end)
        {
            // Style and extension settings are copied from the shared AmplitudeRuler defaults when
            // the ruler is constructed.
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
        /// Converts the screen Y into a chart value, formats it with the chart's digit format, and
        /// draws it 4 px right of and 20 px above the point, so the text sits just above the line.
        /// </summary>
        private void DrawPriceMark(DrawingContext drawingContext, Point point, Brush brush)
        {
            double price = ChartFunction.GetYValueByMouseY(point.Y);
            FormattedText priceText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText(price.ToString(ChartFunction.GetDigit()), brush, Theme.Fonts[FontKeys.Smallest]);
            Point realPoint = new Point(point.X + 4, point.Y - 20);
            drawingContext.DrawText(priceText, realPoint);        
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // With neither side extended, the whole ruler is skipped when the base class reports
            // both points out of the area.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Extending left cannot bring the ruler into view when both points are already left of
            // the plot, so drawing stops.
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return;
            }

            // This is the mirror case: extending right does not help when both points are right of
            // the plot.
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return;
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();

            // Coincident points would give a zero-size ruler, so the stored end is nudged to start
            // + (1,1); for example, (100,50) and (100,50) become (100,50) and (101,51). The field
            // itself changes, not a local copy.
            if (_lineStart.X == _lineEnd.X && _lineStart.Y == _lineEnd.Y)
            {
                _lineEnd = new Point(_lineStart.X + 1, _lineStart.Y + 1);
            }

            // Taking the smaller and larger X makes the ruler independent of drag direction. The
            // extend flags then replace either bound with a plot edge.
            double leftX = _lineStart.X < _lineEnd.X ? _lineStart.X : _lineEnd.X;
            double rightX = _lineStart.X < _lineEnd.X ? _lineEnd.X : _lineStart.X;
            if (IsExtendLeftLine)
            {
                leftX = plotArea.Left;
            }
            if (IsExtendRightLine)
            {
                rightX = plotArea.Right;
            }

            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                Brush background = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                // Fills the band between the two Y values across the same horizontal extent as the
                // lines.
                drawingContext.DrawRectangle(background, null, new Rect(new Point(leftX, _lineStart.Y), new Point(rightX, _lineEnd.Y)));
            }

            Point start = new Point(leftX, _lineStart.Y);
            Point end = new Point(rightX, _lineStart.Y);
            DrawTwoPointLine(drawingContext, pen, start, end);

            DrawPriceMark(drawingContext, start, brush);


            // The connector uses the midpoint of the original X values, not of the extended
            // extent: X values 100 and 300 give 200 even when the lines run to the plot edges.
            Point midStart = new Point((_lineStart.X + _lineEnd.X) / 2, _lineStart.Y);
            Point midEnd = new Point((_lineStart.X + _lineEnd.X) / 2, _lineEnd.Y);
            Pen midPen = GetPen();
            DrawTwoPointLine(drawingContext, midPen, midStart, midEnd);

            start = new Point(leftX, _lineEnd.Y);
            end = new Point(rightX, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, pen, start, end);

            DrawPriceMark(drawingContext, start, brush);

            // Converts both screen Ys back to chart values for the change label.
            double lineStartValue = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            double lineEndValue = ChartFunction.GetYValueByMouseY(_lineEnd.Y);

            string digit = ChartFunction.GetDigit();
            // Screen Y grows downward, so this branch means the end line is below the start line.
            // The arrowhead points down, with its tip 1 px above the end line and its base 11 px
            // above it and 10 px wide. The label sits 8 px below the end line.
            if (_lineStart.Y < _lineEnd.Y)
            {
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext geometryContext = streamGeometry.Open())
                {
                    geometryContext.BeginFigure(new Point(midEnd.X, midEnd.Y - 1), true, true);
                    geometryContext.LineTo(new Point(midEnd.X - 5, midEnd.Y - 11), true, false);
                    geometryContext.LineTo(new Point(midEnd.X + 5, midEnd.Y - 11), true, false);
                    geometryContext.LineTo(new Point(midEnd.X, midEnd.Y - 1), true, false);
                    geometryContext.Close();
                }

                drawingContext.DrawGeometry(brush, pen, streamGeometry);

                // Shows the difference end − start in chart digits, then (end/start − 1)×100 with
                // two decimals; for example, start 10 and end 12 give 2 and 20.00%.
                FormattedText priceText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText((lineEndValue - lineStartValue).ToString(digit) + "(" + ((lineEndValue / lineStartValue - 1) * 100).ToString("F2") + "%)", Theme.Brushes[BrushKeys.F1],
            Theme.Fonts[FontKeys.Smallest]);
                Point realPoint = new Point(midEnd.X - priceText.Width / 2, midEnd.Y + 8);
                // The rounded box behind the text is padded 3 px on each side horizontally.
                Rect rect = new Rect(new Point(realPoint.X - 3, realPoint.Y - 1), new Point(realPoint.X + priceText.Width + 3, realPoint.Y + priceText.Height + 3));
                drawingContext.DrawRoundedRectangle(brush, null, rect, 2, 2);
                drawingContext.DrawText(priceText, realPoint);
            }
            else
            {
                // Here the end is level with or above the start. The arrowhead points up, with its
                // tip 1 px below the end line, and the label is raised by its own height plus 10
                // px.
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext geometryContext = streamGeometry.Open())
                {
                    geometryContext.BeginFigure(new Point(midEnd.X, midEnd.Y + 1), true, true);
                    geometryContext.LineTo(new Point(midEnd.X - 5, midEnd.Y + 11), true, false);
                    geometryContext.LineTo(new Point(midEnd.X + 5, midEnd.Y + 11), true, false);
                    geometryContext.LineTo(new Point(midEnd.X, midEnd.Y + 1), true, false);
                    geometryContext.Close();
                }

                drawingContext.DrawGeometry(brush, pen, streamGeometry);

                FormattedText priceText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText((lineEndValue - lineStartValue).ToString(digit) + "(" + ((lineEndValue / lineStartValue - 1) * 100).ToString("F2") + "%)", Theme.Brushes[BrushKeys.F1],
                Theme.Fonts[FontKeys.Smallest]);
                Point realPoint = new Point(midEnd.X - priceText.Width / 2, midEnd.Y - priceText.Height - 10);
                Rect rect = new Rect(new Point(realPoint.X - 3, realPoint.Y - 1), new Point(realPoint.X + priceText.Width + 3, realPoint.Y + priceText.Height + 1));
                drawingContext.DrawRoundedRectangle(brush, null, rect, 2, 2);
                drawingContext.DrawText(priceText, realPoint);
            }

            if (SettingKeyPoints)
            {
                // Index markers are placed above the start point and below the end point.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 3), brush);
            }

            VertifyShareable(_lineStart, _lineEnd, true);

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // Returns false unless the base class's IsOutRange reports true for this point and
            // plot area.
            if (!IsOutRange(point, plotArea))
            {
                return false;
            }

            double leftX = _lineStart.X < _lineEnd.X ? _lineStart.X : _lineEnd.X;
            double rightX = _lineStart.X < _lineEnd.X ? _lineEnd.X : _lineStart.X;
            if (IsExtendLeftLine)
            {
                leftX = plotArea.Left;
            }
            if (IsExtendRightLine)
            {
                rightX = plotArea.Right;
            }

            Point start = new Point(leftX, _lineStart.Y);
            Point end = new Point(rightX, _lineStart.Y);
            _g1.StartPoint = start;
            _g1.EndPoint = end;

            start = new Point(leftX, _lineEnd.Y);
            end = new Point(rightX, _lineEnd.Y);
            _g2.StartPoint = start;
            _g2.EndPoint = end;

            start = new Point((_lineStart.X + _lineEnd.X) / 2, _lineStart.Y);
            end = new Point((_lineStart.X + _lineEnd.X) / 2, _lineEnd.Y);
            _g3.StartPoint = start;
            _g3.EndPoint = end;

            // Any of the three segments counts as a hit within the base class's hit-test pen
            // width.
            return _g1.StrokeContains(_hitTestPen, point) || _g2.StrokeContains(_hitTestPen, point) || _g3.StrokeContains(_hitTestPen, point);
        }


    }
}
