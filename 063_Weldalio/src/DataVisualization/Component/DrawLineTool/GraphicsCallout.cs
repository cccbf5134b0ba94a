/*
 * Draws a chart callout: a text box anchored at an end point, joined to a lead point by a pointed
 * wedge so the box reads like a speech bubble. The constructor copies the shared callout style
 * defaults. Draw then lays out the text at _lineEnd, paints the background and outline through
 * DrawBackground, draws the text and, while key points are being set, their index labels. Contains
 * hit-tests the same shape: a plain rounded rectangle when the lead point lies inside the text
 * rectangle, otherwise the outline from GetPathGeometry. Three handles move the lead point, move
 * the text anchor, or widen the text box.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Weldalio.UI.Theme;
using Weldalio.Util;

#endregion

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Two-point drawing tool whose first point (_lineStart) is the pointer tip and whose second
    /// point (_lineEnd) positions the text. The shape that is drawn and hit-tested is rebuilt from
    /// TextTargetRectangle and these two points each time it is needed, so no geometry is stored on
    /// the instance.
    /// </summary>
    internal class GraphicsCallout : TwoPointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Corner radius in pixels for the rounded rectangle and for every arc in the outline. In
        /// the side-middle cases it is also half the width of the pointer's base, so with 6 the
        /// wedge meets the edge over 12 pixels.
        /// </summary>
        private int _radius = 6;

        // Construct a callout with a specified text string and line start and end points.
        public GraphicsCallout() : this(string.Empty, new Point(), new Point())
        {
        }

        public override int ID { get; } = 68;
        public override string Name { get; } = "注释";

        /// <summary>
        /// Handle numbering shared by GetHandle, GetHandleCursor and MoveHandleTo: 1 is the lead
        /// point, 2 is the text anchor, and 3 is the width grip on the right edge of the text box.
        /// </summary>
        public override int HandleCount => 3;

		/// <summary>
		/// Builds a callout with leadPoint as the pointer tip and rectPoint as the text anchor,
		/// then takes its text, background and border styling from the current callout defaults
		/// held by NewLinePropertyManger.
		/// </summary>
		public GraphicsCallout(string text, Point leadPoint, Point rectPoint) : base(leadPoint, rectPoint)
        {
            TextContent = text;

			this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontBrushKey;
			this.TextFontFamilyName =NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontFamilyName;
			this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextBold;
			this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontSize;
			this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextUnderline;

			// Background defaults. Draw builds a brush from BackgroundBrushKey and
			// BackgroundOpacity only when BackgroundVisible is true; otherwise the background
			// brush stays null.
			this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundBrushKey;
			this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundOpacity;
			this.BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundVisible;

			// Border defaults go into the inherited line settings (LineBrushKey, LineOpacity,
			// LineThickness, DashLineType) plus BorderVisible. DrawBackground strokes the pointer
			// shape only when BorderVisible is set or the callout is selected.
			this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
			this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderOpacity;
			this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderThickness;
			this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderDashType;
			this.BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderVisible;

			this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
		}

		/// <summary>
		/// Renders the callout in this order: text layout, background and outline, text, optional
		/// key-point labels, and the base class's drawing last so it lies on top. Any exception is
		/// caught and logged, so a failure leaves this callout partly or wholly undrawn without
		/// reaching the caller.
		/// </summary>
		public override void Draw(DrawingContext drawingContext)
        {
		    try
		    {
		        // The whole callout is skipped only when both the pointer tip and the text anchor
		        // lie outside the plot area; if either is inside, drawing continues.
		        if (!InPlotArea(_lineStart) && !InPlotArea(_lineEnd))
		        {
		            return;
		        }
		        Pen pen = GetPen();
                Brush backgroundBrush = null;
                // A null brush means no fill. DrawBackground then strokes the outline only, or,
                // for the pointer shape with the border hidden and the callout not selected, draws
                // nothing.
                if (BackgroundVisible)
                {
                    backgroundBrush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                }


                // Called with the current TextContent and _lineEnd before the steps that read
                // TextTargetRectangle, FormattedText and TextLocation, so it has to stay first
                // when Draw is reordered.
                CreateFormattedText(TextContent, _lineEnd);

                // The background is painted before the text so that the fill does not cover the
                // glyphs.
                DrawBackground(drawingContext, backgroundBrush, pen);

                drawingContext.DrawText(FormattedText, TextLocation);

                // While key points are being placed, index 1 is drawn 10 px left of and 6 px below
                // the tip, and index 2 is drawn 10 px left of and 30 px above the text anchor. For
                // example, a tip at (200, 100) gets its label at (190, 106).
                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 10, _lineStart.Y + 6), GetBrush());
                    DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 10, _lineEnd.Y - 30), GetBrush());
                }

                base.Draw(drawingContext);
            }
		    catch (Exception e)
		    {
		        // The log message carries the full exception text, and the method returns normally
		        // afterwards.
		        LogHelper.Quote.LogError("注释画线出错：" + e.ToString());
		    }
		}

		/// <summary>
		/// Hit test that mirrors DrawBackground. When the tip lies inside the rounded text
		/// rectangle, only that rectangle is tested; otherwise the filled wedge-and-box outline
		/// from GetPathGeometry is tested, with LineHitTestWidth passed as the absolute tolerance.
		/// It reads TextTargetRectangle as it stands and does not recompute the text layout.
		/// </summary>
		public override bool Contains(Point point)
        {
            // Same early exit as Draw: a callout that is not drawn cannot be hit.
            if (!InPlotArea(_lineStart) && !InPlotArea(_lineEnd))
            {
                return false;
            }
            // A tip at exactly (0, 0) counts as unplaced. The parameterless constructor leaves the
            // tip there, so such a callout is not hit until its lead point moves.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            // Inclusive bounds, matching DrawBackground: a tip lying on the rectangle's edge
            // counts as inside, and the result then depends only on the rectangle, with no
            // pointer.
            if (_lineStart.X >= TextTargetRectangle.Left && _lineStart.Y >= TextTargetRectangle.Top &&
                _lineStart.X <= TextTargetRectangle.Right && _lineStart.Y <= TextTargetRectangle.Bottom)
            {
                return TextTargetRectangle.Contains(point);
            }
            // The path encloses both the wedge and the box, so a point inside either one counts as
            // a hit.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// The two points get a diagonal resize cursor. The width grip gets a horizontal one
		/// because handle 3 changes only the text box width. Any other number gets the default
		/// cursor.
		/// </summary>
		public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNWSE;
                case 3:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

		/// <summary>
		/// Fills AnchorPoint for the requested handle and returns it. Handles 1 and 2 are marked as
		/// key points and the width grip is not. Any number other than 1 or 2 is treated as the
		/// grip.
		/// </summary>
		public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _lineStart;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _lineEnd;
                AnchorPoint.IsKeyPoint = true;
            }
            else
            {
                // The grip sits on the right edge of the text rectangle, half the rectangle height
                // below _lineEnd.Y. For example, X 100, width 80, _lineEnd.Y 50 and height 40 give
                // (180, 70).
                AnchorPoint.Point = new Point(TextTargetRectangle.X + TextTargetRectangle.Width,
                    _lineEnd.Y + TextTargetRectangle.Height / 2);
                AnchorPoint.IsKeyPoint = false;

            }

            return AnchorPoint;
        }

		/// <summary>
		/// Moving handle 1 or 2 passes the point through FixMousePoint, stores it, refreshes the
		/// key point list and returns. Any other handle number resizes the text box.
		/// </summary>
		public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {
                point = FixMousePoint(point, true);
                this._lineStart = point;
                ReloadKeyPointsList();
                return;
            }
            if (handleNumber == 2)
            {
                point = FixMousePoint(point, true);
                this._lineEnd = point;
                ReloadKeyPointsList();
                return;
            }
            // Width changes apply only while ChartFunction.CurrentState is Idle; in any other
            // state, dragging the grip leaves the callout unchanged.
            if (ChartFunction.CurrentState == DrawingScaleState.Idle)
            {
                // Width is the horizontal distance from the text anchor to the dragged point,
                // clamped to at least 20 pixels. With _lineEnd.X = 100, dragging to 250 gives 150,
                // while dragging to 110, or to 60 (a negative distance), gives 20.
                TextRectPixLength = point.X - _lineEnd.X;
                if (TextRectPixLength <= 20)
                {
                    TextRectPixLength = 20;
                }
                TextMaxLength = 1;
            }
        }
        #region 追加的方法

        /// <summary>
        /// Paints the callout shape. A tip inside or on the text rectangle gives a rounded
        /// rectangle stroked with the pen whatever BorderVisible says. Otherwise the wedge-and-box
        /// path is stroked only when BorderVisible or IsSelected is true, and is filled alone when
        /// a brush exists.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, Brush backgoundBrush, Pen pen)
        {
            // Same inclusive test as Contains; keep the two in step so that drawing and
            // hit-testing agree.
            if (_lineStart.X >= TextTargetRectangle.Left && _lineStart.Y >= TextTargetRectangle.Top &&
                  _lineStart.X <= TextTargetRectangle.Right && _lineStart.Y <= TextTargetRectangle.Bottom)
            {
                drawingContext.DrawRoundedRectangle(backgoundBrush, pen, this.TextTargetRectangle, _radius, _radius);
                return;
            }

            PathGeometry path = GetPathGeometry();
            // Selection strokes the outline even when BorderVisible is false.
            if (BorderVisible || IsSelected)
            {
                drawingContext.DrawGeometry(backgoundBrush, pen, path);
            }
            else
            {
                // With no brush and no stroke wanted there is nothing to draw, so the call is
                // skipped.
                if (backgoundBrush != null)
                {
                    drawingContext.DrawGeometry(backgoundBrush, null, path);
                }
            }
        }


        /// <summary>
        /// Builds one figure that starts and ends at the tip: a line to the rectangle, the
        /// rectangle's perimeter traced clockwise with arcs of radius _radius, then a line back.
        /// Eight regions around TextTargetRectangle, tested in order, decide where the wedge joins.
        /// A corner region drops that corner's arc, and a side region splits that edge around its
        /// midpoint with a 2 × _radius gap. A tip inside the rectangle matches no branch and yields
        /// a line from the tip to itself, which is why callers test that case first.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            PathFigure pathFigure = new PathFigure
            {
                StartPoint = this._lineStart
            };

            // Top-left corner region (tip at or left of Left, at or above Top). The top-left arc
            // is replaced by the wedge, which meets the box at (Left + r, Top) and (Left, Top +
            // r).
            if (_lineStart.X <= TextTargetRectangle.Left &&
                _lineStart.Y <= TextTargetRectangle.Top)
            {
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                    true));

                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                    true));

                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                    true));

            }
            else if (_lineStart.X <= TextTargetRectangle.Left &&
                     _lineStart.Y > TextTargetRectangle.Top &&
                     _lineStart.Y < TextTargetRectangle.Bottom)
            {
                // Left-middle region: the wedge meets the left edge at midY − r and midY + r. With
                // Top 50, Height 40 and r 6 these are 64 and 76; the path climbs from 64 to the
                // top-left arc, goes round the box, and comes back down to 76.
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius),
                    true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                     new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                     new Size(_radius, _radius),
                     0,
                     false,
                     SweepDirection.Clockwise,
                     true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 + _radius),
                  true));
            }
            else if (_lineStart.X <= TextTargetRectangle.Left &&
                     _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Bottom-left corner region: the path starts up the left edge at Bottom − r and
                // ends on the bottom edge at Left + r, leaving out the bottom-left arc.
                pathFigure.Segments.Add(new LineSegment(
                       new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                       true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                     new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                     new Size(_radius, _radius),
                     0,
                     false,
                     SweepDirection.Clockwise,
                     true));
                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                  true));
            }
            else if (_lineStart.X > TextTargetRectangle.Left &&
                     _lineStart.X < TextTargetRectangle.Right &&
                     _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Bottom-middle region (tip strictly between Left and Right, at or below Bottom).
                // The bottom edge is split at midX − r and midX + r, and the path runs left first
                // so that it stays clockwise.
                pathFigure.Segments.Add(new LineSegment(
                       new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Bottom),
                       true));
                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                     new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                     new Size(_radius, _radius),
                     0,
                     false,
                     SweepDirection.Clockwise,
                     true));
                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Bottom),
                  true));
            }
            else if (_lineStart.X >= TextTargetRectangle.Right &&
                     _lineStart.Y >= TextTargetRectangle.Bottom)
            {
                // Bottom-right corner region, also reached when the tip's X equals Right, because
                // the bottom-middle test uses strict bounds. The bottom-right arc is left out.
                pathFigure.Segments.Add(new LineSegment(
                       new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                       true));
                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                     new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                     new Size(_radius, _radius),
                     0,
                     false,
                     SweepDirection.Clockwise,
                     true));
                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                   true));
            }
            else if (_lineStart.X >= TextTargetRectangle.Right &&
                     _lineStart.Y > TextTargetRectangle.Top &&
                     _lineStart.Y < TextTargetRectangle.Bottom)
            {
                // Right-middle region, the mirror of the left-middle case: the path leaves the
                // right edge at midY + r and returns to it at midY − r.
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 + _radius),
                    true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));
                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius),
                  true));
            }
            else if (_lineStart.X > TextTargetRectangle.Right &&
                     _lineStart.Y <= TextTargetRectangle.Top)
            {
                // Top-right corner region, which needs X strictly greater than Right. A tip
                // exactly at X = Right above the box falls through to the top-middle branch
                // instead.
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                   new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                   true));
                pathFigure.Segments.Add(new ArcSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                  new Size(_radius, _radius),
                  0,
                  false,
                  SweepDirection.Clockwise,
                  true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                    true));
            }
            else if (_lineStart.X > TextTargetRectangle.Left &&
                     _lineStart.X <= TextTargetRectangle.Right &&
                     _lineStart.Y <= TextTargetRectangle.Top)
            {
                // Top-middle region: the top edge is split at midX + r and midX − r, and the path
                // heads right first.
                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Top),
                    true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top),
                    true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                  new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius),
                  true));
                pathFigure.Segments.Add(new ArcSegment(
                    new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top),
                    new Size(_radius, _radius),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));

                pathFigure.Segments.Add(new LineSegment(
                    new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Top),
                    true));
            }
            // This final segment back to the tip completes the wedge, so the figure's start point
            // and end point coincide.
            pathFigure.Segments.Add(new LineSegment(this._lineStart, true));

            // A new geometry is built on every call from the current points and rectangle, so a
            // moved handle shows up in the next Draw or Contains without any invalidation step.
            PathGeometry path = new PathGeometry
            {
                Figures = { pathFigure }
            };

            return path;
        }


        #endregion
    }

}
