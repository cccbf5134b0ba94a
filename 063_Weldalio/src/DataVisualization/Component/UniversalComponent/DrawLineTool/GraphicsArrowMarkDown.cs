/*
 * Draws a downward-pointing filled arrow whose tip sits on a single anchor point, with an optional
 * text box stacked above its shaft. Draw and Contains apply the same plot-area visibility test.
 * Draw also recomputes the text rectangle that Contains later uses for hit testing, so hits follow
 * the most recently drawn layout. GetPathGeometry supplies the arrow outline for both painting and
 * hit testing.
 */
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    internal class GraphicsArrowMarkDown : OnePointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Top-left corner of the text box; recomputed by each Draw that lays out text, and shifted
        /// by DragWholeDrawline in between.
        /// </summary>
        private Point _rectangleLocation;
        public override int HandleCount { get { return 1; } }

        public GraphicsArrowMarkDown()
            : this(string.Empty, new Point())
        {
        }
        public override int ID { get; } = 40;
        public override string Name { get; } = "下跌箭头";


        public GraphicsArrowMarkDown(string text, Point point)
            : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity;
            // The outline colour key comes from the background default, so line and fill start
            // with the same colour.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                // Skips drawing when the anchor is at or above the plot top, more than 100 below
                // the bottom, or over 400 beyond either side; the slack keeps the arrow and
                // centred text, which reach above and sideways from the tip, visible near the
                // edges.
                if (_lineStart.Y <= plotArea.Top || _lineStart.Y - 100 >= plotArea.Bottom || _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
                {
                    return;
                }

                DrawArrow(drawingContext);
                if (string.IsNullOrEmpty(TextContent))
                {
                    // With no text, a selected mark formats a placeholder string; an unselected
                    // one draws only the arrow and returns early.
                    if (this.IsSelected)
                    {
                        CreateFormattedText("双击输入文字", _rectangleLocation);
                    }
                    else
                    {
                        this.Shareable = true;
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                {
                    CreateFormattedText(TextContent, _lineStart);
                }

                // The box is 16 wider and 11 taller than the text, and its bottom rests on the
                // shaft end 25 above the tip: text 40 by 14 at anchor (100,200) gives a box at
                // (72,150), 56 by 25, ending at y 175, with the text drawn at (80,155).
                _rectangleLocation = new Point(_lineStart.X - FormattedText.Width/2 - 8, _lineStart.Y - 25 - FormattedText.Height - 11);
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                VertifyShareable(TextTargetRectangle);

                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                if(SettingKeyPoints)
                {
                    // The key-point index goes just below the tip, on the side away from the text.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 3), GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Any exception while drawing is logged and not rethrown.
                Logger.Error("下跌箭头画线出错：" + ex.ToString(), true);
            }
        }

        public override bool Contains(Point point)
        {
            // (0,0) is the point the parameterless constructor supplies, treated as an unplaced
            // mark that is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.Y <= plotArea.Top || _lineStart.Y - 100 >= plotArea.Bottom || _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
            {
                return false;
            }
            // The arrow outline is tested first, with LineHitTestWidth as an absolute tolerance,
            // then the text box left by the last Draw.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            return TextTargetRectangle.Contains(point);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // Keeps the cached box aligned with the moved anchor until the next Draw recomputes
            // it.
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }

        private void DrawArrow(DrawingContext drawingContext)
        {
            // Fill and stroke both use the background key and opacity, with a pen 1 wide.
            Pen pen = Pens.MakePen(BackgroundBrushKey, 1, BackgroundOpacity, null);
            PathGeometry pathG = GetPathGeometry();
            drawingContext.DrawGeometry(pen.Brush, pen, pathG);
        }

        private PathGeometry GetPathGeometry()
        {
            // Closed seven-point outline starting and ending at the tip: head corners at plus and
            // minus 9, 11 above the tip, and a shaft 8 wide running from 11 to 25 above.
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _lineStart;
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 9, _lineStart.Y - 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y - 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y - 25), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y - 25), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y - 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 9, _lineStart.Y - 11), true)));
            pathFigure.Segments.Add((new LineSegment(_lineStart, true)));

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }
    }
}
