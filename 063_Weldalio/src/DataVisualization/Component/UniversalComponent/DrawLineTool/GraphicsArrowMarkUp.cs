/*
 * Draws an upward-pointing filled arrow whose tip sits on a single anchor point, with an optional
 * text box hung below its shaft. Draw and Contains apply the same plot-area visibility test,
 * mirrored from the down arrow. Draw recomputes the text rectangle that Contains later uses for
 * hit testing, so hits follow the most recently drawn layout. GetPathGeometry supplies the arrow
 * outline for both painting and hit testing.
 */
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    internal class GraphicsArrowMarkUp : OnePointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Top-left corner of the text box; recomputed by each Draw that lays out text, and shifted
        /// by DragWholeDrawline in between.
        /// </summary>
        private Point _rectangleLocation;
        public override int HandleCount { get { return 1; } }

        public GraphicsArrowMarkUp()
            : this(string.Empty, new Point())
        {
        }
        public override int ID { get; } = 21;
        public override string Name { get; } = "上涨箭头";

        public GraphicsArrowMarkUp(string text, Point point)
            : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity;
            // The outline colour key comes from the background default, so line and fill start
            // with the same colour.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                // Skips drawing when the anchor is more than 100 above the plot top, at or below
                // the bottom, or over 400 beyond either side; the slack keeps the arrow and
                // centred text, which reach below and sideways from the tip, visible near the
                // edges.
                if (_lineStart.Y + 100 <= plotArea.Top || _lineStart.Y >= plotArea.Bottom || _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
                {
                    return;
                }

                DrawArrow(drawingContext);
                // With no text, a selected mark formats a placeholder string; an unselected one
                // draws only the arrow and returns early.
                if (string.IsNullOrEmpty(TextContent))
                {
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
                    CreateFormattedText(TextContent, _rectangleLocation);
                }

                // The box is 16 wider and 11 taller than the text, and its top rests on the shaft
                // end 25 below the tip: text 40 by 14 at anchor (100,200) gives a box at (72,225),
                // 56 by 25, with the text drawn at (80,230).
                _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y + 25);
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                VertifyShareable(TextTargetRectangle);

                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                if(SettingKeyPoints)
                {
                    // The key-point index goes just above the tip, on the side away from the text.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), this.GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Any exception while drawing is logged and not rethrown.
                Logger.Error("上涨箭头画线出错：" + ex.ToString(), true);
            }
        }

        public override bool Contains(Point point)
        {
            // (0,0) is the point the parameterless constructor supplies, treated as an unplaced
            // mark that is never hit.
            if(_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.Y + 100 <= plotArea.Top || _lineStart.Y >= plotArea.Bottom || _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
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
            // minus 9, 11 below the tip, and a shaft 8 wide running from 11 to 25 below.
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _lineStart;
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 9, _lineStart.Y + 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 25), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 25), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 11), true)));
            pathFigure.Segments.Add((new LineSegment(new Point(_lineStart.X - 9, _lineStart.Y + 11), true)));
            pathFigure.Segments.Add((new LineSegment(_lineStart, true)));

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }
    }
}
