/*
 * Draws a callout, which is a text box with rounded corners joined by a pointer to a lead point,
 * and answers hit tests for it. Draw lays out the text at the second point. It then paints the
 * box-and-pointer outline through DrawBackground, followed by the text, the optional key point
 * labels and whatever the base class draws. DrawBackground and Contains choose a shape with the
 * same test. When the lead point lies inside TextTargetRectangle they use only the rounded
 * rectangle; otherwise they use the outline from GetPathGeometry, which merges the pointer into
 * one side or corner of the box. Styling starts from the shared callout defaults when an instance
 * is created.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// A two-point graphic whose first point (_lineStart) is the pointer tip and whose second point
    /// (_lineEnd) anchors the text; both come from the base class.
    /// </summary>
    public class GraphicsCallout : TwoPointGraphicsBase, IGraphicsTextBase
    {
        /// <summary>
        /// Corner radius for the rounded box and its arcs. GetPathGeometry also uses it as half the
        /// width of the pointer's base when the pointer attaches mid-side, so changing it alters
        /// both.
        /// </summary>
        private int _radius = 6;

        /// <summary>
        /// Creates an empty callout with both points at (0,0); Contains reports no hit while the
        /// lead point is still at the origin.
        /// </summary>
        public GraphicsCallout() : this(string.Empty, new Point(), new Point())
        {
        }

        public override int ID { get; } = 68;
        public override string Name { get; } = "注释";

        /// <summary>
        /// leadPoint and rectPoint go to the base in that order, so the lead point becomes
        /// _lineStart and the text anchor becomes _lineEnd.
        /// </summary>
        public GraphicsCallout(string text, Point leadPoint, Point rectPoint) : base(leadPoint, rectPoint)
        {
            TextContent = text;
            // Each style property below is read from the shared callout defaults at construction,
            // so a new callout starts with whatever defaults are current. Border settings map onto
            // the base line properties LineBrushKey, LineOpacity, LineThickness and DashLineType.
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundVisible;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderDashType;
            BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderVisible;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
        }

        /// <summary>
        /// Renders in layers: outline and fill, then text, then key point labels, then the base
        /// drawing, so each later layer paints over the earlier ones.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            // Any exception during rendering is logged through the tool set logger, if one is
            // present, and is not rethrown, so the caller continues even if this callout is drawn
            // partly or not at all.
            try
            {
                // The callout is skipped only when both points are outside the plot area; one
                // visible point is enough to draw all of it.
                if (!InPlotArea(_lineStart) && !InPlotArea(_lineEnd))
                {
                    return;
                }
                Shareable = true;
                Pen pen = GetPen();
                // A null brush means no fill. DrawBackground then draws the outline only, or
                // nothing when the border is also hidden and the callout is not selected.
                Brush backgoundBrush = null;
                if (BackgroundVisible)
                {
                    backgoundBrush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                }
                // Text layout must run before DrawBackground and DrawText, which read
                // TextTargetRectangle, FormattedText and TextLocation for the current text and
                // anchor.
                CreateFormattedText(TextContent, _lineEnd);
                DrawBackground(drawingContext, backgoundBrush, pen);
                drawingContext.DrawText(FormattedText, TextLocation);
                // Labels 1 and 2 are offset from their points: 10 left and 6 below the lead point,
                // and 10 left and 30 above the text anchor. For example, a lead point at (100, 50)
                // gets its label at (90, 56).
                if (SettingKeyPoints)
                {
                    GraphicsBase.DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 10, _lineStart.Y + 6), GetBrush());
                    GraphicsBase.DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 10, _lineEnd.Y - 30), GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("注释画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Hit test that mirrors the shape DrawBackground draws, after two early rejections.
        /// </summary>
        public override bool Contains(Point point)
        {
            // Same visibility rule as Draw, so a callout that is not drawn is never hit.
            if (!InPlotArea(_lineStart) && !InPlotArea(_lineEnd))
            {
                return false;
            }
            // A lead point at the origin, as left by the parameterless constructor, is treated as
            // not placed and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            // Edges count as inside, matching the test in DrawBackground; keep the two in step or
            // clicks will not match what is drawn. Only the plain rectangle is tested here, so the
            // areas outside the rounded corners still register hits.
            if ((_lineStart.X >= TextTargetRectangle.Left) &&
                (_lineStart.Y >= TextTargetRectangle.Top) &&
                (_lineStart.X <= TextTargetRectangle.Right) &&
                (_lineStart.Y <= TextTargetRectangle.Bottom))
            {
                //起始点在文本区域内 
                return TextTargetRectangle.Contains(point);
            }
            // Tests the filled outline, pointer wedge included, passing LineHitTestWidth as an
            // absolute tolerance.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the box outline and fill. The pen is used only when the border is visible or the
        /// callout is selected, so a selected callout shows an outline even when its border is
        /// hidden.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, Brush backgoundBrush, Pen pen)
        {
            // When the lead point is inside or on the edge of the text rectangle, no pointer is
            // drawn and a plain rounded rectangle with corner radius _radius is used instead.
            if ((_lineStart.X >= TextTargetRectangle.Left) &&
                (_lineStart.Y >= TextTargetRectangle.Top) &&
                (_lineStart.X <= TextTargetRectangle.Right) &&
                (_lineStart.Y <= TextTargetRectangle.Bottom))
            {
                //起始点在文本区域内 
                drawingContext.DrawRoundedRectangle(backgoundBrush, (BorderVisible || IsSelected) ? pen : null, TextTargetRectangle, _radius, _radius);
                Shareable = true; //解决有背景颜色时，复制粘贴注释画线只复制右侧矩形框的问题
                return;
            }
            // The lead point is outside the rectangle, so the combined box-and-pointer figure is
            // drawn.
            PathGeometry path = GetPathGeometry();
            if (BorderVisible || IsSelected)
            {
                drawingContext.DrawGeometry(backgoundBrush, pen, path);
            }
            else
            {
                // With no border, no selection and no background there is nothing to draw.
                if (backgoundBrush != null)
                {
                    drawingContext.DrawGeometry(backgoundBrush, null, path);
                }
            }
        }

        /// <summary>
        /// Builds one figure that starts at the lead point, runs clockwise on screen around the
        /// rounded box and returns to the lead point. The branch depends on where the lead point
        /// sits relative to TextTargetRectangle. Beyond a corner, the pointer replaces that corner;
        /// beside the middle part of an edge, a wedge 2 × _radius wide opens at that edge's centre.
        /// Branches are tested in order, so a boundary value goes to the first one that matches.
        /// Callers reach this only when the lead point is outside the rectangle.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            PathFigure figure = new PathFigure();
            // The figure is not marked closed; the last segment returns to this point explicitly,
            // and filling still covers the whole outline.
            figure.StartPoint = _lineStart;
            if (_lineStart.X <= TextTargetRectangle.Left && _lineStart.Y <= TextTargetRectangle.Top)
            {
                // Above and left of the box, the pointer replaces the top-left corner. For a box
                // from (100, 50) to (200, 90) and a lead point at (40, 20), the path runs from
                // (40, 20) to (106, 50), along the top and around three rounded corners, up the
                // left side to (100, 56) and back to (40, 20).
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
            }
            else if (_lineStart.X <= TextTargetRectangle.Left && _lineStart.Y > TextTargetRectangle.Top && _lineStart.Y < TextTargetRectangle.Bottom)
            {
                // Left of the box and strictly between top and bottom, a wedge opens at the middle
                // of the left side. With Top 50 and Height 40 the middle is 70, so the wedge base
                // spans y 64 to 76. The path goes from (Left, 64) up and around the box and back
                // down to (Left, 76).
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + (TextTargetRectangle.Height / 2) - _radius), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + (TextTargetRectangle.Height / 2) + _radius), true));
            }
            else if (_lineStart.X <= TextTargetRectangle.Left && _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Below and left, with X at or left of Left and Y at or below Bottom, the pointer
                // replaces the bottom-left corner. The path climbs the left side first and ends on
                // the bottom edge at Left + _radius.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
            }
            else if (_lineStart.X > TextTargetRectangle.Left && _lineStart.X < TextTargetRectangle.Right && _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Below the box with X strictly within its width, the wedge sits at the middle of
                // the bottom edge, running from centre minus _radius around to centre plus
                // _radius. A lead point with X equal to Left has already gone to the bottom-left
                // branch.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + (TextTargetRectangle.Width / 2) - _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + (TextTargetRectangle.Width / 2) + _radius, TextTargetRectangle.Bottom), true));
            }
            else if (_lineStart.X >= TextTargetRectangle.Right && _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Below and right, the pointer replaces the bottom-right corner. The path heads
                // left along the bottom first and ends coming down the right side at Bottom -
                // _radius.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
            }
            else if (_lineStart.X >= TextTargetRectangle.Right && _lineStart.Y > TextTargetRectangle.Top && _lineStart.Y < TextTargetRectangle.Bottom)
            {
                // Right of the box and strictly between top and bottom, the wedge sits at the
                // middle of the right side. The path enters just below the centre and leaves just
                // above it.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + (TextTargetRectangle.Height / 2) + _radius), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + (TextTargetRectangle.Height / 2) - _radius), true));
            }
            else if (_lineStart.X > TextTargetRectangle.Right && _lineStart.Y <= TextTargetRectangle.Top)
            {
                // Above and right, with X strictly beyond Right, the pointer replaces the
                // top-right corner. A point with X exactly equal to Right and Y at or above Top
                // fails this test and falls to the top-middle branch.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
            }
            else if (_lineStart.X > TextTargetRectangle.Left && _lineStart.X <= TextTargetRectangle.Right && _lineStart.Y <= TextTargetRectangle.Top)
            {
                // Above the box with X greater than Left and at most Right, the wedge sits at the
                // middle of the top edge. The path enters right of centre and leaves left of
                // centre.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + (TextTargetRectangle.Width / 2) + _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + (TextTargetRectangle.Width / 2) - _radius, TextTargetRectangle.Top), true));
            }
            // Brings the pointer back to the lead point. If no branch above matched, this line
            // alone makes the figure a zero-length segment from the lead point to itself.
            figure.Segments.Add(new LineSegment(_lineStart, true));
            PathGeometry path = new PathGeometry();
            path.Figures.Add(figure);
            return path;
        }
    }
}
