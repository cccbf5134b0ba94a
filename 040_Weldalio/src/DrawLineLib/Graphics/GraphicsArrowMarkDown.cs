/*
 * Draws a single-point marker: a filled arrow pointing down whose tip is the placed point, with a
 * text box resting on top of its shaft. Draw hides the marker outside a window around the plot
 * area and draws the arrow. It then sizes the text box from FormattedText, records
 * TextTargetRectangle for hit testing, and draws the text. Contains reuses the arrow geometry and
 * that rectangle. _rectangleLocation carries the box position between draws and moves with
 * whole-shape drags.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Interfaces;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsArrowMarkDown : OnePointGraphicsBase, IGraphicsTextBase
    {
        public override int HandleCount { get { return 1; } }
        public override int ID { get; } = 40;//画线工具ID
        public override string Name { get; } = "下跌箭头";//画直线工具名称

        /// <summary>
        /// Top-left of the text box from the last Draw that had text or a prompt. It is also where
        /// the prompt text is built when the content is empty.
        /// </summary>
        private Point _rectangleLocation;

        public GraphicsArrowMarkDown() : this(string.Empty, default(Point)) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        public GraphicsArrowMarkDown(string text, Point point) : base(point)
        {
            TextContent = text;

            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity;
            // The arrow outline uses the background brush key, so the line colour starts out equal
            // to it.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {

                Rect plotArea = ChartFunction.GetPlotArea();
                // Visibility window: the tip must be below the plot top, and the tip Y minus 100
                // must be above the bottom. For example, with a bottom of 500, a tip Y of 590
                // still draws and 620 does not. X must be within 400 px of either side.
                if (_lineStart.Y <= plotArea.Top || _lineStart.Y - 100 >= plotArea.Bottom ||
                    _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
                {
                    return;
                }

                DrawArrow(drawingContext);

                // Empty text shows the double-click-to-enter-text prompt only while selected.
                // Otherwise the arrow alone is drawn and the empty text rectangle cannot be hit.
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (IsSelected)
                    {
                        CreateFormattedText("双击输入文字", _rectangleLocation);
                    }
                    else
                    {
                        Shareable = true;
                        TextTargetRectangle = Rect.Empty;
                        base.Draw(drawingContext);

                        return;
                    }
                }
                else
                {
                    CreateFormattedText(TextContent, _lineStart);
                }

                // The box is centred on the tip with 8 px padding on each side, and its bottom
                // lands at tip Y − 25, the top of the shaft. For a 40×14 text and tip (200,300),
                // the box is at (172,250) with size 56×25, and the text starts at (180,255).
                _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y - 25 - FormattedText.Height - 11);
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
                VertifyShareable(TextTargetRectangle);

                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, (int)EKeyPointIndex.One, 
                        new Point(_lineStart.X - 5, _lineStart.Y + 3), GetBrush());
                }

                base.Draw(drawingContext);
            }
            catch (Exception e)
            {
                ToolSet.Current.Logger?.Error("下跌箭头画线出错：" + e.ToString());
            }
        }

        public override bool Contains(Point point)
        {
            // A tip at the origin means the default constructor's unplaced point.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            Rect plotArea = ChartFunction.GetPlotArea();
            if (_lineStart.Y <= plotArea.Top || _lineStart.Y - 100 >= plotArea.Bottom ||
                    _lineStart.X + 400 <= plotArea.Left || _lineStart.X - 400 >= plotArea.Right)
            {
                return false;
            }

            // A hit is a point inside the filled arrow, within LineHitTestWidth absolute
            // tolerance, or inside the last text rectangle.
            return GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute) || TextTargetRectangle.Contains(point);
        }

        /// <summary>
        /// 整个动
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The box origin is shifted along with the point so the prompt position stays in step
            // during a drag.
            base.DragWholeDrawline(deltaX, deltaY);
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }

        private void DrawArrow(DrawingContext drawingContext)
        {
            // The arrow is filled and outlined with the same 1 px background brush and opacity.
            Pen pen = Weldalio.UI.Theme.Pens.MakePen(this.BackgroundBrushKey,  1, BackgroundOpacity);

            PathGeometry pathGeometry = GetPathGeometry();
            drawingContext.DrawGeometry(pen.Brush, pen, pathGeometry);
        }

        /// <summary>
        /// Closed outline with its tip at _lineStart. The head is 18 px wide and 11 px tall, and
        /// the shaft is 8 px wide and ends 25 px above the tip, so the arrow points down in screen
        /// coordinates.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _lineStart;
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 9, _lineStart.Y - 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y - 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y - 25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y - 25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y - 11), true));
            pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + 9, _lineStart.Y - 11), true));
            pathFigure.Segments.Add(new LineSegment(_lineStart, true));
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }
    }
}
