/*
 * Draws an upward arrow marker at one point on the chart, with an optional text box beneath it,
 * and hit-tests it. Draw builds the arrow from GetPathGeometry, then sizes the text box from the
 * formatted text and stores it in TextTargetRectangle, which Contains later uses for hits on the
 * text. Draw and Contains both skip markers whose region lies outside the plot area, and
 * DragWholeDrawline shifts the cached text box corner along with the base drag.
 */
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 上涨标记
    /// </summary>
    class GraphicsArrowMarkUp : OnePointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Top-left corner of the text box, recomputed in each Draw that shows text.
        /// </summary>
        private Point _rectangleLocation;
        public override int ID { get; } = 21;
        public override string Name { get; } = "上涨箭头";

        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }

        public GraphicsArrowMarkUp()
            : this(string.Empty, new Point())
        {
        }

        public GraphicsArrowMarkUp(string text, Point point)
            : base(point)
        {
            // Text style, background and line brush all come from the ArrowMarkUp defaults, and
            // LineBrushKey copies the background brush key rather than reading a separate line
            // setting.
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
        }

        /// <summary>
        /// 绘画向上箭头
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                // Culls against a band 100 px below the tip and 400 px either side of it; e.g.
                // with the plot top at 50, a tip at Y = -60 gives -60 + 100 = 40 <= 50, so nothing
                // is drawn.
                if (_lineStart.Y + 100 <= plotArea.Top || _lineStart.Y >= plotArea.Bottom || _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right) return;
                DrawArrow(drawingContext);

                // With no text and no selection, only the arrow and the base drawing appear, and
                // TextTargetRectangle keeps its previous value.
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (IsSelected)
                    {
                        // A selected marker with no text shows a placeholder prompt, so there is
                        // something to double-click.
                        CreateFormattedText("双击输入文字", _rectangleLocation);
                    }
                    else
                    {
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                {
                    CreateFormattedText(TextContent, _rectangleLocation);
                }

                // Centres the box under the arrow's tail, 25 px below the tip, with 8 px side
                // padding; e.g. text 60 wide with the tip at (200, 100) gives the corner (162,
                // 125).
                _rectangleLocation = new Point(_lineStart.X - this.FormattedText.Width / 2 - 8, _lineStart.Y + 25);
                // The box is 16 px wider and 11 px taller than the text: 8 px on each side, 5 px
                // above and 6 px below.
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);


                // Key-point mode labels the single handle as index 1, 20 px above the tip.
                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), GetBrush());
                }

                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError("上涨箭头画线出错：" + ex.ToString());
            }
        }

        public override bool Contains(System.Windows.Point point)
        {
            // A tip at (0, 0) counts as not yet placed, so it is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0) return false;
            Rect clientRect = ChartFunction.PlotAreaData().GetPlotArea();
            // Uses the same culling as Draw, so a marker that is not drawn cannot be hit.
            if (_lineStart.Y + 100 <= clientRect.Top || _lineStart.Y >= clientRect.Bottom || _lineStart.X + 400 <= clientRect.Left || _lineStart.X - 400 >= clientRect.Right) return false;
            // The arrow is hit through its filled shape, widened by LineHitTestWidth in absolute
            // units; otherwise only the text box counts.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute)) return true;
            return TextTargetRectangle.Contains(point);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // Moves the cached corner by the same delta, so the box stays with the dragged marker
            // until the next Draw recomputes it.
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }

        private void DrawArrow(DrawingContext drawingContext)
        {
            // The fill and the 1 px outline share the background brush at its opacity.
            Brush brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            Pen pen = Weldalio.UI.Theme.Pens.CreateFrozenPen(brush, 1, null);

            PathGeometry geometry = GetPathGeometry();
            drawingContext.DrawGeometry(brush, pen, geometry);
        }

        private PathGeometry GetPathGeometry()
        {
            // Closed outline: the tip at _lineStart, a head 18 px wide reaching 11 px below, then
            // a shaft 8 px wide ending 25 px below, and back to the tip.
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _lineStart;
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 9, _lineStart.Y + 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 9, _lineStart.Y + 11), true));
            pathFigure.Segments.Add(new LineSegment(_lineStart, true));
            PathGeometry pathGeometry = new PathGeometry() { Figures = { pathFigure } };
            return pathGeometry;
        }
    }
}
