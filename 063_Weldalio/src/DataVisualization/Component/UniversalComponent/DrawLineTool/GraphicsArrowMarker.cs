/*
 * Draws a trend arrow between two points as one filled outline: the tip sits on the end point, two
 * barbs flare back from it, and the body tapers to a point at the start point, with four corners
 * rounded. GetPathGeometry sizes the head from the distance between the points and finds the barbs
 * and the notches where head meets body through the GetPoint helpers. It rounds corners through
 * GetAngleRoundPoints, which reads the _radius field that GetPathGeometry sets first. Draw paints
 * the outline and an optional text box beside the start point; Contains rebuilds the same outline
 * for hit testing.
 */
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    internal class GraphicsArrowMarker : TwoPointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// Top-left of the text box, recomputed whenever Draw lays out text.
        /// </summary>
        private Point _rectangleLocation;
        /// <summary>
        /// Corner radius read by GetAngleRoundPoints and by the arc segments; GetPathGeometry
        /// resets it to 1, 2 or 3 from the arrow length on every call.
        /// </summary>
        private double _radius = 2;
        public override int HandleCount { get { return 2; } }
        public GraphicsArrowMarker()
            : this(string.Empty, new Point(), new Point())
        {
        }
        public override int ID { get; } = 103;
        public override string Name { get; } = "趋势箭头";


        public GraphicsArrowMarker(string text, Point start, Point end)
            : base(start, end)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                // HalfGraphicsIsOutArea judges visibility from both points; when it reports out of
                // area, nothing is drawn.
                if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
                {
                    return;
                }

                // Marked shareable unconditionally, before any text is laid out.
                Shareable = true;
                DrawArrow(drawingContext);
                // With no text, a selected arrow formats a placeholder string; an unselected one
                // draws only the outline and returns early.
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (this.IsSelected)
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
                    CreateFormattedText(TextContent, _rectangleLocation);
                }

                // The text goes on the side of the start away from the end. When the end is higher
                // (smaller Y), the box top sits 3 below the start; otherwise its bottom sits 3
                // above. Text 40 by 14 at start (100,200) gives (72,203) or (72,172), 56 by 25.
                if (_lineStart.Y > _lineEnd.Y)
                {
                    _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y + 3);
                }
                else
                {
                    _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y - 3 - FormattedText.Height - 11);
                }
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);
                if (this.SettingKeyPoints)
                {
                    // Index 1 is placed on the opposite side of the start from the text box; index
                    // 2 always sits just below the end point.
                    if (_lineStart.Y > _lineEnd.Y)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), GetBrush());
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), GetBrush());
                    }
                    DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Any exception while drawing is logged and not rethrown.
                Logger.Error("趋势箭头画线出错：" + ex.ToString(), true);
            }
        }

        public override bool Contains(Point point)
        {
            // (0,0) is the start the parameterless constructor supplies, treated as unplaced and
            // never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }
            // The outline is tested first, with LineHitTestWidth as an absolute tolerance, then
            // the text box left by the last Draw.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            return TextTargetRectangle.Contains(point);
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
            PathFigure pathFigure = new PathFigure();


            // Pixel distance between the two points; it drives the head size and the corner
            // radius.
            double len = Math.Sqrt((_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y) + (_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X));
            // Barb length from the tip as a quadratic in len: len 200 gives about 65, len 400
            // about 114.
            double parType = -0.0003323 * len * len + 0.444 * len - 10.5;
            // The formula passes 130 near len 515 and drops back under it near len 820. Over 900,
            // or above 130, it is capped at 130 with radius 3. Under 80 it is fixed at 22, close
            // to the formula's 22.9 there, with radius 1. Lengths of about 820 to 900 keep the
            // formula value with radius 2.
            if (len > 900 || parType > 130)
            {
                parType = 130;
                _radius = 3;
            }
            else if (len < 80)
            {
                parType = 22;
                _radius = 1;
            }
            else
            {
                _radius = 2;
            }


            // A third of the barb length: the step from each barb inward to the notch where head
            // meets body.
            double k = parType / 3;
            double angle = 0;

            // Order matters: GetPoint1 writes angle, and GetPoint2 must read it before GetPoint4
            // overwrites it for GetPoint3.
            Point p1 = GetPoint1(parType, ref angle);
            Point roundp1, roundp2;
            // The figure starts just off the tip toward barb p1; roundp2 stops _radius short of p1
            // so an arc can turn that corner.
            GetAngleRoundPoints(_lineEnd, p1, out roundp1, out roundp2);
            pathFigure.StartPoint = roundp1;
            pathFigure.Segments.Add(new LineSegment(roundp2, true));//弧开始点
            Point p2 = GetPoint2(p1, k, angle);
            Point roundp5, roundp6;
            GetAngleRoundPoints(p1, p2, out roundp5, out roundp6);
            // Rounds the p1 corner onto the p1-to-p2 edge; the notch p2 itself stays sharp.
            pathFigure.Segments.Add((new ArcSegment(roundp5, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true)));//圆弧线段一开始，结束

            pathFigure.Segments.Add((new LineSegment(p2, true)));
            Point roundp9, roundp10;
            // Runs down the body edge to just short of the start; the next arc rounds the tail
            // point onto the start-to-p3 edge.
            GetAngleRoundPoints(p2, _lineStart, out roundp9, out roundp10);
            pathFigure.Segments.Add((new LineSegment(roundp10, true)));//线段二结束

            Point p4 = GetPoint4(parType, ref angle);
            Point p3 = GetPoint3(p4, k, angle);
            Point roundp3, roundp4;
            GetAngleRoundPoints(_lineStart, p3, out roundp3, out roundp4);
            pathFigure.Segments.Add((new ArcSegment(roundp3, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true)));//圆弧线段二开始，结束

            pathFigure.Segments.Add((new LineSegment(p3, true)));//线段三结束
            Point roundp11, roundp12;
            // From notch p3 the edge runs out to barb p4 and is rounded there. It then returns
            // toward the tip, and the last arc closes the figure at roundp1.
            GetAngleRoundPoints(p3, p4, out roundp11, out roundp12);
            pathFigure.Segments.Add((new LineSegment(roundp12, true)));//线段四开始

            Point roundp7, roundp8;
            GetAngleRoundPoints(p4, _lineEnd, out roundp7, out roundp8);
            pathFigure.Segments.Add((new ArcSegment(roundp7, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true)));//圆弧线段三开始，结束
            pathFigure.Segments.Add((new LineSegment(roundp8, true)));//线段四结束
            pathFigure.Segments.Add((new ArcSegment(roundp1, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true)));//圆弧线段四结束

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }

        private Point GetPoint1(double r, ref double angle)
        {
            // Example: end up and right of start at 45 degrees, with r 100. angle is 15, so p1
            // lies about 25.9 left of and 96.6 below the end.
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k = (_lineEnd.X - _lineStart.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Sin(ang) * r;
                double y = _lineEnd.Y + Math.Cos(ang) * r;

                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Cos(ang) * r;
                double y = _lineEnd.Y - Math.Sin(ang) * r;

                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double k = (_lineStart.X - _lineEnd.X) / (_lineEnd.Y - _lineStart.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Sin(ang) * r;
                double y = _lineEnd.Y - Math.Cos(ang) * r;

                return new Point(x, y);
            }
            else
            {
                // The remaining cases: end up-left, straight up or straight left of start.
                // Straight up divides a positive number by zero, which yields infinity and an
                // arctangent of 90 degrees.
                double k = (_lineStart.Y - _lineEnd.Y) / (_lineStart.X - _lineEnd.X);

                angle = Math.Atan(k) / Math.PI * 180 - 30; 
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Cos(ang) * r;
                double y = _lineEnd.Y + Math.Sin(ang) * r;

                return new Point(x, y);
            }
        }

        /// <summary>
        /// Steps k from barb p1 toward the shaft to the notch p2, turning the angle from GetPoint1
        /// by 53 or 37 degrees, which sum to 90, depending on quadrant. In the 45-degree example (r
        /// 100, k about 33.3), p2 lands about 38.4 left of and 65.7 below the end. That is 19 from
        /// the shaft axis, against 50 for p1.
        /// </summary>
        private Point GetPoint2(Point point, double r, double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double ang = (angle + 53) * Math.PI / 180;
                double x = point.X - Math.Cos(ang) * r;
                double y = point.Y - Math.Sin(ang) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Cos(ang) * r;
                double y = point.Y - Math.Sin(ang) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Sin(ang) * r;
                double y = point.Y + Math.Cos(ang) * r;
                return new Point(x, y);
            }
            else
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Cos(ang) * r;
                double y = point.Y + Math.Sin(ang) * r;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// Counterpart of GetPoint2 on the other side: it steps k from barb p4 to notch p3, using
        /// the angle written by GetPoint4. In the 45-degree example, p3 lands about 65.7 left of
        /// and 38.4 below the end.
        /// </summary>
        private Point GetPoint3(Point point, double r, double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double ang = (angle + 53) * Math.PI / 180;
                double x = point.X + Math.Sin(ang) * r;
                double y = point.Y + Math.Cos(ang) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Sin(ang) * r;
                double y = point.Y + Math.Cos(ang) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Cos(ang) * r;
                double y = point.Y - Math.Sin(ang) * r;
                return new Point(x, y);
            }
            else
            {
                double ang = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Sin(ang) * r;
                double y = point.Y - Math.Cos(ang) * r;
                return new Point(x, y);
            }
        }


        /// <summary>
        /// Returns the second barb p4, r from the end and 30 degrees off the shaft on the side
        /// opposite p1. The arctangent is taken against the other axis, so the rotation runs the
        /// other way, and angle is overwritten for GetPoint3. In the 45-degree example, p4 lies
        /// about 96.6 left of and 25.9 below the end.
        /// </summary>
        private Point GetPoint4(double r, ref double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k = (_lineStart.Y - _lineEnd.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;  
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Cos(ang) * r;
                double y = _lineEnd.Y + Math.Sin(ang) * r;

                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                // This quadrant turns the slope angle into its complement before subtracting 30.
                angle = 90 - Math.Atan(k) / Math.PI * 180 - 30; 
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Sin(ang) * r;
                double y = _lineEnd.Y - Math.Cos(ang) * r;

                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double k = (_lineEnd.Y - _lineStart.Y) / (_lineStart.X - _lineEnd.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Cos(ang) * r;
                double y = _lineEnd.Y - Math.Sin(ang) * r;

                return new Point(x, y);
            }
            else
            {
                double k = (_lineStart.X - _lineEnd.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30; 
                double ang = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Sin(ang) * r;
                double y = _lineEnd.Y + Math.Cos(ang) * r;

                return new Point(x, y);
            }
        }
        /// <summary>
        /// Returns the points _radius inside each end of the segment: round1 near point1, round2
        /// near point2. len is the squared length, so the square-root terms equal |dx| and |dy|
        /// times _radius over the length, and the signs come from comparing coordinates. Example:
        /// (0,0) to (30,40) with radius 2 gives offsets 1.2 and 1.6, so round1 is (1.2,1.6) and
        /// round2 is (28.8,38.4).
        /// </summary>
        private void GetAngleRoundPoints(Point point1, Point point2, out Point round1, out Point round2)
        {

            double len = (point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y);
            if (point2.X > point1.X)
            {
                double x = Math.Sqrt(((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius) / len);
                double y =Math.Sqrt( ((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius) / len);

                double x1r = point1.X + x;
                double x2r = point2.X - x;
                if (point2.Y > point1.Y)
                {
                    double y1r = point1.Y + y;
                    round1 = new Point(x1r, y1r);
                    double y2r = point2.Y - y;
                    round2 = new Point(x2r, y2r);
                }
                else
                {
                    double y1r = point1.Y - y;
                    round1 = new Point(x1r, y1r);
                    double y2r = point2.Y + y;
                    round2 = new Point(x2r, y2r);
                }
            }
            else if(point2.X == point1.X)
            {
                if (point2.Y > point1.Y)
                {
                    round1 = new Point(point1.X, point1.Y + _radius);
                    round2 = new Point(point2.X, point2.Y - _radius);
                }
                else
                {
                    round1 = new Point(point1.X, point1.Y - _radius);
                    round2 = new Point(point2.X, point2.Y + _radius);
                }
            }
            else
            {
                // Leftward segment: the x offsets reverse sign, and the y handling matches the
                // rightward branch.
                double x = Math.Sqrt(((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius) / len);
                double y = Math.Sqrt(((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius) / len);
                double x1r = point1.X - x;
                double x2r = point2.X + x;
                if (point2.Y > point1.Y)
                {
                    double y1r = point1.Y + y;
                    round1 = new Point(x1r, y1r);
                    double y2r = point2.Y - y;
                    round2 = new Point(x2r, y2r);
                }
                else
                {
                    double y1r = point1.Y - y;
                    round1 = new Point(x1r, y1r);
                    double y2r = point2.Y + y;
                    round2 = new Point(x2r, y2r);
                }
            }
        }
    }
}
