/*
 * Draws a fixed-size downward arrow whose tip sits on one anchor point, with an optional text
 * label in a box directly above it. Draw fills the arrow outline, lays out the label and stores
 * the label rectangle that Contains later tests, so text hit testing relies on an earlier Draw.
 * Draw and Contains both skip the marker when its anchor lies outside the plot area widened by the
 * same margins. Drawing errors are logged, not thrown.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsArrowMarkDown : OnePointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Top-left corner of the label box. It is recomputed on each Draw that shows text and
        /// shifted with the marker when dragged.
        /// </summary>
        private Point _rectangleLocation;

        public override int HandleCount => 1;

        public override int ID => 40;

        public override string Name => "下跌箭头";

        public GraphicsArrowMarkDown()
            : this(string.Empty, default(Point))
        {
        }

        public GraphicsArrowMarkDown(string text, Point point)
            : base(point)
        {
            this.TextContent = text;
            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity;
            // The line brush key is set from the default background key, the same key used to fill
            // the arrow.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                var plotRect = ChartFunction.PlotAreaData().GetPlotArea();
                // Skipped when the anchor is at or above the plot top, at least 100 below the
                // bottom, or at least 400 beyond the left or right edge.
                if (this._lineStart.Y <= plotRect.Top || this._lineStart.Y - 100 >= plotRect.Bottom || this._lineStart.X + 400 <= plotRect.Left
                    || this._lineStart.X - 400 >= plotRect.Right)
                {
                    return;
                }
                this.DrawArrow(drawingContext);
                // With no text, a selected marker lays out the placeholder prompt. An unselected
                // one draws only the arrow and returns, leaving TextTargetRectangle at its last
                // value.
                if (string.IsNullOrEmpty(this.TextContent))
                {
                    if (IsSelected)
                    {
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
                    CreateFormattedText(this.TextContent, _lineStart);
                }

                // The box is centred on the anchor with 8 of padding each side, and its bottom
                // meets the top of the arrow shaft at anchor Y - 25. For a 40×16 label at (200,
                // 300) the corner is (172, 248), the size is 56×27, the bottom edge is 275 and the
                // text is drawn at (180, 253).
                this._rectangleLocation = new Point(this._lineStart.X - this.FormattedText.Width / 2.0 - 8.0,
                    this._lineStart.Y - 25.0 - this.FormattedText.Height - 11.0);
                this.TextTargetRectangle = new Rect(this._rectangleLocation, new Size(this.FormattedText.Width + 16.0,
                    this.FormattedText.Height + 11.0));
                TextLocation = new Point(this._rectangleLocation.X + 8.0, this._rectangleLocation.Y + 5.0);
                drawingContext.DrawText(this.FormattedText, TextLocation);
                if (SettingKeyPoints)
                {
                    this.DrawKeyPointIndex(drawingContext, 1, new Point(this._lineStart.X - 5.0, this._lineStart.Y + 3.0), this.GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"下跌箭头画线出错：{ex}");
            }
        }

        public override bool Contains(Point point)
        {
            // An anchor at (0, 0), the default from the parameterless constructor, is treated as
            // not placed and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            var plotRect = ChartFunction.PlotAreaData().GetPlotArea();
            if (this._lineStart.Y <= plotRect.Top || this._lineStart.Y - 100 >= plotRect.Bottom || this._lineStart.X + 400 <= plotRect.Left
                   || this._lineStart.X - 400 >= plotRect.Right)
            {
                return false;
            }
            // The arrow outline is hit within LineHitTestWidth of tolerance; otherwise the label
            // box from the last Draw is tested.
            if (this.GetPathGeometry().FillContains(point, this.LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            return this.TextTargetRectangle.Contains(point);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // Keeps the stored label corner in step with the moved anchor until Draw recomputes
            // it.
            this._rectangleLocation.X += deltaX;
            this._rectangleLocation.Y += deltaY;
        }

        private void DrawArrow(DrawingContext drawingContext)
        {
            Brush backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(this.BackgroundBrushKey, BackgroundOpacity);
            var pen = Theme.Pens.CreateFrozenPen(backgroundBrush, 1.0, null);
            var geometry = this.GetPathGeometry();
            drawingContext.DrawGeometry(backgroundBrush, pen, geometry);
        }
        /// <summary>
        /// Closed outline with its tip at the anchor. The head is 18 wide and 11 tall, then a shaft
        /// 8 wide rises to 25 above the anchor before returning to the tip.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _lineStart;
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X - 9.0, this._lineStart.Y - 11.0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X - 4.0, this._lineStart.Y - 11.0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X - 4.0, this._lineStart.Y - 25.0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X + 4.0, this._lineStart.Y - 25.0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X + 4.0, this._lineStart.Y - 11.0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X + 9.0, this._lineStart.Y - 11.0), true));
            pathFigure.Segments.Add(new LineSegment(_lineStart, true));

            return new PathGeometry { Figures = { pathFigure } };
        }
    }
}
