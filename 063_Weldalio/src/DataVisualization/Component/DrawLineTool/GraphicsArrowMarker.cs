/*
 * Draws a filled trend arrow from a start point to an end point, with a pointed tail at the start,
 * a head at the end whose barbs lie 30° off the line, rounded corners, and an optional text label
 * by the start. GetPathGeometry sizes the head from the segment length, sets the shared corner
 * radius, and builds the outline from corner points found by GetPoint1 to GetPoint4 and trimmed by
 * GetAngleRoundPoints. Draw fills that outline, places the label above or below the start
 * depending on the arrow's direction and stores the label rectangle. Contains tests the outline
 * and that stored rectangle. Drawing errors are logged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsArrowMarker : TwoPointGraphicsBase, GraphicsTextBase
    {
        private Point _rectangleLocation;

        /// <summary>
        /// Corner rounding radius shared by the arc segments and GetAngleRoundPoints.
        /// GetPathGeometry resets it to 1, 2 or 3 on every call before any corner is trimmed, so
        /// Contains also resets it.
        /// </summary>
        private double _radius = 2;

        public override int HandleCount => 2;

        public override int ID => 103;

        public override string Name => "趋势箭头";

        public GraphicsArrowMarker()
            : this(string.Empty, default(Point), default(Point))
        {
        }

        public GraphicsArrowMarker(string text, Point start, Point end)
            : base(start, end)
        {
            this.TextContent = text;
            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity;
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                // Contains uses the same check, so an arrow skipped here cannot be hit.
                if (HalfGraphicsIsOutArea(this._lineStart, this._lineEnd))
                {
                    return;
                }
                this.DrawArrow(drawingContext);
                // With no text, a selected arrow lays out the placeholder prompt. An unselected
                // one stops after the outline and keeps the old label rectangle for hit testing.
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
                    CreateFormattedText(this.TextContent, _rectangleLocation);
                }
                // Screen y grows downward, so start.Y > end.Y means the arrow points up. Then the
                // label goes below the start with its top 3 under it; otherwise it goes above with
                // its bottom 3 over the start.
                if (_lineStart.Y > _lineEnd.Y)
                {
                    _rectangleLocation = new Point(this._lineStart.X - this.FormattedText.Width / 2.0 - 8.0,
                    this._lineStart.Y + 3.0);
                }
                else
                {
                    _rectangleLocation = new Point(this._lineStart.X - this.FormattedText.Width / 2.0 - 8.0,
                this._lineStart.Y - 3.0 - this.FormattedText.Height - 11.0);
                }
                // The box is the text size plus 16 wide and 11 tall, and the text is inset 8 from
                // the left and 5 from the top.
                TextTargetRectangle = new Rect(this._rectangleLocation, new Size(this.FormattedText.Width + 16.0,
                this.FormattedText.Height + 11.0));
                TextLocation = new Point(this._rectangleLocation.X + 8.0, this._rectangleLocation.Y + 5.0);
                drawingContext.DrawText(this.FormattedText, TextLocation);
                if (this.SettingKeyPoints)
                {
                    // Key point 1 goes on the side away from the label: above the start for an
                    // upward arrow, below it otherwise.
                    if (_lineStart.Y > _lineEnd.Y)
                    {
                        this.DrawKeyPointIndex(drawingContext, 1, new Point(this._lineStart.X - 5.0, this._lineStart.Y - 20.0), this.GetBrush());
                    }
                    else
                    {
                        this.DrawKeyPointIndex(drawingContext, 1, new Point(this._lineStart.X - 5.0, this._lineStart.Y + 6.0), this.GetBrush());
                    }
                    this.DrawKeyPointIndex(drawingContext, 2, new Point(this._lineEnd.X - 5.0, this._lineEnd.Y + 6.0), this.GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"趋势箭头画线出错：{ex}");
            }
        }

        public override bool Contains(Point point)
        {
            // An unplaced arrow, with its start at the default (0, 0), is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            if (HalfGraphicsIsOutArea(this._lineStart, this._lineEnd))
            {
                return false;
            }
            if (this.GetPathGeometry().FillContains(point, this.LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            return this.TextTargetRectangle.Contains(point);
        }

        private void DrawArrow(DrawingContext drawingContext)
        {
            Brush backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(this.BackgroundBrushKey, BackgroundOpacity);
            var pen = Theme.Pens.CreateFrozenPen(backgroundBrush, 1.0, null);
            var geometry = this.GetPathGeometry();
            drawingContext.DrawGeometry(backgroundBrush, pen, geometry);
        }
        private PathGeometry GetPathGeometry()
        {
            PathFigure pathFigure = new PathFigure();
            // lineWidht is the start-to-end length. v, a quadratic in it, is the head size: the
            // distance from the tip to each barb corner.
            double lineWidht = Math.Sqrt((_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y) + (_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X));
            // For length 300 this gives -0.0003323·90000 + 0.444·300 - 10.5 ≈ 92.8, so r ≈ 30.9
            // and the radius is 2. At length 80 the curve gives about 22.9, close to the fixed 22
            // used below 80.
            double v = -0.0003323 * lineWidht * lineWidht + 0.444 * lineWidht - 10.5;
            // The quadratic passes 130 near length 515, before its peak near 668, so the cap of
            // 130 with radius 3 starts well below 900.
            if (lineWidht > 900 || v > 130)
            {
                v = 130;
                _radius = 3;
            }
            else if (lineWidht < 80)
            {
                v = 22;
                _radius = 1;
            }
            else
            {
                _radius = 2;
            }
            // r, a third of the head size, is how far each barb corner steps inward to where head
            // meets shaft.
            double r = v / 3;
            double angle = 0.0;
            // GetPoint1 writes the tilt it used into angle, which GetPoint2 needs. GetPoint4
            // overwrites it before GetPoint3, so these calls must stay in this order.
            var point1 = GetPoint1(v, ref angle);
            // Each edge is trimmed by _radius at both ends, and arcs between the trimmed ends
            // round the corners. p1 and p2 trim the edge from tip to point1.
            GetAngleRoundPoints(_lineEnd, point1, out var p1, out var p2);
            pathFigure.StartPoint = p1;
            pathFigure.Segments.Add(new LineSegment(p2, true));
            //p3
            var point2 = GetPoint2(point1, r, angle);
            GetAngleRoundPoints(point1, point2, out var p3, out var p4);
            // Rounds the corner at point1, then runs to point2, where head meets shaft; that
            // corner stays sharp.
            pathFigure.Segments.Add(new ArcSegment(p3, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(point2, true));
            //p5
            GetAngleRoundPoints(point2, _lineStart, out var p5, out var p6);
            // The tail edge runs from point2 to just short of the start.
            pathFigure.Segments.Add(new LineSegment(p6, true));

            // point4 and point3 mirror point1 and point2 on the other side of the line.
            var point4 = GetPoint4(v, ref angle);
            var point3 = GetPoint3(point4, r, angle);
            GetAngleRoundPoints(_lineStart, point3, out var p7, out var p8);
            // Rounds the pointed tail at the start, then runs up the other side to point3.
            pathFigure.Segments.Add(new ArcSegment(p7, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(point3, true));
            GetAngleRoundPoints(point3, point4, out var p9, out var p10);
            pathFigure.Segments.Add(new LineSegment(p10, true));
            GetAngleRoundPoints(point4, _lineEnd, out var p11, out var p12);
            // Rounds the corner at point4, then the tip at the end, closing the figure back at p1.
            pathFigure.Segments.Add(new ArcSegment(p11, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(p12, true));
            pathFigure.Segments.Add(new ArcSegment(p1, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            return new PathGeometry { Figures = { pathFigure } };
        }

        /// <summary>
        /// 求Point1的坐标
        /// 可能出现 _lineEnd.x==_lineStart.x
        /// </summary>
        private Point GetPoint1(double r, ref double angle)
        {
            // There are four branches by the end's position relative to the start: up-right, right
            // (level or down), down-left or straight below, and all the rest. Each branch takes
            // the line's tilt against its own axis, subtracts 30°, and steps r back from the tip
            // along that tilted direction. Example: for a line going right and down at 45°, angle
            // = 15° and point1 = end - r·(cos 15°, sin 15°).
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k1 = (_lineEnd.X - _lineStart.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X - Math.Sin(angleArch) * r;
                var y = _lineEnd.Y + Math.Cos(angleArch) * r;
                return new Point(x, y);
            }
            if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k1 = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X - Math.Cos(angleArch) * r;
                var y = _lineEnd.Y - Math.Sin(angleArch) * r;
                return new Point(x, y);
            }
            if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double k1 = (_lineStart.X - _lineEnd.X) / (_lineEnd.Y - _lineStart.Y);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X + Math.Sin(angleArch) * r;
                var y = _lineEnd.Y - Math.Cos(angleArch) * r;
                return new Point(x, y);
            }
            else
            {
                double k1 = (_lineStart.Y - _lineEnd.Y) / (_lineStart.X - _lineEnd.X);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X + Math.Cos(angleArch) * r;
                var y = _lineEnd.Y + Math.Sin(angleArch) * r;
                return new Point(x, y);
            }
        }

        /// <summary>
        /// 求Point2的坐标
        /// 可能出现 _lineEnd.x==_lineStart.x
        /// </summary>
        private Point GetPoint2(Point point, double r, double angle)
        {
            // Steps r from point1 toward the shaft. The direction uses 37° less the tilt, or 53°
            // plus it in the up-right branch, where the tilt is measured from the vertical. Its
            // branches match GetPoint1 and need the angle that GetPoint1 left.
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                var angleArch1 = (53 + angle) * Math.PI / 180;
                var x1 = point.X - Math.Cos(angleArch1) * r;
                var y1 = point.Y - Math.Sin(angleArch1) * r;
                return new Point(x1, y1);
            }
            if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X + Math.Cos(angleArch1) * r;
                var y1 = point.Y - Math.Sin(angleArch1) * r;
                return new Point(x1, y1);
            }
            if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X + Math.Sin(angleArch1) * r;
                var y1 = point.Y + Math.Cos(angleArch1) * r;
                return new Point(x1, y1);
            }
            else
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X - Math.Cos(angleArch1) * r;
                var y1 = point.Y + Math.Sin(angleArch1) * r;
                return new Point(x1, y1);
            }
        }

        /// <summary>
        /// 求Point3的坐标
        /// 可能出现 _lineEnd.x==_lineStart.x
        /// </summary>
        private Point GetPoint3(Point point, double r, double angle)
        {
            // Mirror of GetPoint2 on the other side of the shaft, using the angle left by
            // GetPoint4.
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                var angleArch1 = (53 + angle) * Math.PI / 180;
                var x1 = point.X + Math.Sin(angleArch1) * r;
                var y1 = point.Y + Math.Cos(angleArch1) * r;
                return new Point(x1, y1);
            }
            if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X - Math.Sin(angleArch1) * r;
                var y1 = point.Y + Math.Cos(angleArch1) * r;
                return new Point(x1, y1);
            }
            if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X - Math.Cos(angleArch1) * r;
                var y1 = point.Y - Math.Sin(angleArch1) * r;
                return new Point(x1, y1);
            }
            else
            {
                var angleArch1 = (37 - angle) * Math.PI / 180;
                var x1 = point.X + Math.Sin(angleArch1) * r;
                var y1 = point.Y - Math.Cos(angleArch1) * r;
                return new Point(x1, y1);
            }
        }

        /// <summary>
        /// 求Point4的坐标
        /// 可能出现 _lineEnd.x==_lineStart.x
        /// </summary>
        private Point GetPoint4(double r, ref double angle)
        {
            // Same four branches as GetPoint1, turned the other way, giving the second barb corner
            // at distance r from the tip. Example: for a line going right and down at 45°, angle =
            // 90 - 45 - 30 = 15° and point4 = end - r·(sin 15°, cos 15°), a direction at 75°,
            // which is 30° past the line.
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k1 = (_lineStart.Y - _lineEnd.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X - Math.Cos(angleArch) * r;
                var y = _lineEnd.Y + Math.Sin(angleArch) * r;
                return new Point(x, y);
            }
            if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double k1 = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                angle = 90 - Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X - Math.Sin(angleArch) * r;
                var y = _lineEnd.Y - Math.Cos(angleArch) * r;
                return new Point(x, y);
            }
            if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double k1 = (_lineEnd.Y - _lineStart.Y) / (_lineStart.X - _lineEnd.X);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X + Math.Cos(angleArch) * r;
                var y = _lineEnd.Y - Math.Sin(angleArch) * r;
                return new Point(x, y);
            }
            else
            {
                double k1 = (_lineStart.X - _lineEnd.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(k1) / Math.PI * 180 - 30;
                var angleArch = angle * Math.PI / 180;
                var x = _lineEnd.X + Math.Sin(angleArch) * r;
                var y = _lineEnd.Y + Math.Cos(angleArch) * r;
                return new Point(x, y);
            }
        }

        /// <summary>
        /// 求两点间距离为r的两个点坐标
        /// </summary>
        private void GetAngleRoundPoints(Point point1, Point point2, out Point round1, out Point round2)
        {
            // l2 is the squared edge length. r1 and r2 split _radius into x and y parts in
            // proportion to the edge's run and rise, so each returned point lies _radius inside
            // the edge, one from each end. Example: (0,0) to (3,4) with radius 2 gives l2 = 25, r1
            // = 1.2, r2 = 1.6, round1 = (1.2, 1.6) and round2 = (1.8, 2.4).
            var l2 = Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2);
            // Signs follow the edge direction: round1 moves from point1 toward point2 and round2
            // moves from point2 back toward point1, in both x and y.
            if (point2.X > point1.X)
            {
                var r1 = Math.Sqrt(Math.Pow(point1.X - point2.X, 2) * _radius * _radius / l2);
                var r2 = Math.Sqrt(Math.Pow(point1.Y - point2.Y, 2) * _radius * _radius / l2);
                var x1 = point1.X + r1;
                var x2 = point2.X - r1;
                if (point2.Y > point1.Y)
                {
                    var y1 = point1.Y + r2;
                    round1 = new Point(x1, y1);
                    var y2 = point2.Y - r2;
                    round2 = new Point(x2, y2);
                }
                else
                {
                    var y1 = point1.Y - r2;
                    round1 = new Point(x1, y1);
                    var y2 = point2.Y + r2;
                    round2 = new Point(x2, y2);
                }
            }
            else
            {
                // A vertical edge moves only by ±_radius along y.
                if (point2.X == point1.X)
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
                    return;
                }
                var r1 = Math.Sqrt(Math.Pow(point1.X - point2.X, 2) * _radius * _radius / l2);
                var r2 = Math.Sqrt(Math.Pow(point1.Y - point2.Y, 2) * _radius * _radius / l2);
                var x1 = point1.X - r1;
                var x2 = point2.X + r1;
                if (point2.Y > point1.Y)
                {
                    var y1 = point1.Y + r2;
                    round1 = new Point(x1, y1);
                    var y2 = point2.Y - r2;
                    round2 = new Point(x2, y2);
                }
                else
                {
                    var y1 = point1.Y - r2;
                    round1 = new Point(x1, y1);
                    var y2 = point2.Y + r2;
                    round2 = new Point(x2, y2);
                }
            }
        }
    }
}
