/*
 * Draws a flag channel from up to four anchor points joined as a polyline 1-2-3-4. Once all four
 * are placed, it adds a pennant triangle where the line through points 1 and 3 meets the line
 * through points 2 and 4. Unplaced anchors hold (-1,-1), and Draw stops after the segments that
 * exist, labelling only those points. Draw also records the triangle's corners in fields that
 * Contains reads, so pennant hit testing follows the last render. Handle moves, whole drags and
 * key point resets all write the four points and rebuild KeyPoints from them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    internal class GraphicsFlagChannelLine : GraphicsBase
    {
        /// <summary>
        ///     线段起始点
        /// </summary>
        private Point _linePoint1;

        /// <summary>
        ///     线段终结点
        /// </summary>
        private Point _linePoint2;

        /// <summary>
        ///     线段起始点
        /// </summary>
        private Point _linePoint3;

        /// <summary>
        ///     线段终结点
        /// </summary>
        private Point _linePoint4;

        /// <summary>
        /// Corners of the pennant triangle: the intersection of the two lines, the extreme anchor
        /// on the far side, and the point straight above or below that anchor on the other line.
        /// Draw resets them to (-1,-1) each time and fills them only when it builds the triangle.
        /// </summary>
        private Point _flagPoint1;

        private Point _flagPoint2;

        private Point _flagPoint3;

        /// <summary>
        ///     Pen used for hit testing.
        /// </summary>
        protected Pen _hitTestPen;

        public GraphicsFlagChannelLine()
            : this(new Point(), new Point(), new Point(), new Point())
        {
        }

        public override int ID => 108;
        public override string Name => "旗形通道线";

        public override int HandleCount => 4;

        public GraphicsFlagChannelLine(Point point1, Point point2, Point point3, Point point4)
        {
            _linePoint1 = point1;
            _linePoint2 = point2;
            _linePoint3 = point3;
            _linePoint4 = point4;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.IsShowTextMark;
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Clearing the pennant corners first stops Contains from hitting a triangle left over
            // from an earlier render when this pass draws none.
            _flagPoint1.X = -1;
            _flagPoint1.Y = -1;
            _flagPoint2.X = -1;
            _flagPoint2.Y = -1;
            _flagPoint3.X = -1;
            _flagPoint3.Y = -1;
            string digit = ChartFunction.GetDigit();
            Brush brush = GetBrush();
            Pen pen = GetPen();

            // Coincident first points are separated by one pixel on each axis. This rewrites the
            // stored point, not just the drawn one.
            if (_linePoint1 == _linePoint2)
            {
                _linePoint2 = new Point(_linePoint1.X + 1, _linePoint1.Y + 1);
            }

            drawingContext.DrawLine(pen, _linePoint1, _linePoint2);

            // If point 3 is still unset, or sits on point 1, only the first segment is drawn and
            // labelled.
            if (_linePoint3.X == -1 && _linePoint3.Y == -1 || _linePoint1 == _linePoint3)
            {
                if (IsShowTextMark.HasValue && IsShowTextMark.Value || SettingKeyPoints)
                {
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint1);
                }

                base.Draw(drawingContext);
                return;
            }

            drawingContext.DrawLine(pen, _linePoint2, _linePoint3);

            if (_linePoint4.X == -1 && _linePoint4.Y == -1)
            {
                if (IsShowTextMark.HasValue && IsShowTextMark.Value || SettingKeyPoints)
                {
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                    DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint2);
                }

                base.Draw(drawingContext);
                return;
            }

            drawingContext.DrawLine(pen, _linePoint3, _linePoint4);

            if (IsShowTextMark.HasValue && IsShowTextMark.Value || SettingKeyPoints)
            {
                DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint4);
                DrawTextMark(drawingContext, 4, brush, digit, _linePoint4, _linePoint3);
            }


            // The pennant outline always uses a dotted pen in the line color. The fill brush
            // applies only when BackgroundVisible is set.
            Pen bgLinePen = GetPen(LineBrushKey, LineThickness, DashStyles.Dot);
            Brush bgBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);

            // The pennant apex is where the line through points 1 and 3 meets the line through
            // points 2 and 4. When the helper returns false, no pennant is drawn.
            if (!DrawlineUtil.GetTwoLineInteractionPoint(_linePoint1, _linePoint3, _linePoint2, _linePoint4,
                out Point intersection))
            {
                base.Draw(drawingContext);
                return;
            }

            var plotArea = ChartFunction.GetPlotArea();

            // Left and right are the anchors with the smallest and largest X.
            GetLeftRightPoint(out var leftPoint, out var rightPoint);
            if (intersection.X < leftPoint.X && intersection.X > plotArea.Right)
            {
                return;
            }

            if (intersection.X > rightPoint.X && intersection.X < plotArea.Left)
            {
                return;
            }

            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                sgc.BeginFigure(intersection, true, true);
                _flagPoint1 = intersection;

                // An apex left of every anchor makes the rightmost anchor the far corner. In every
                // other case the leftmost anchor is used.
                if (intersection.X < leftPoint.X)
                {
                    sgc.LineTo(rightPoint, true, false);
                    _flagPoint2 = rightPoint;
                    // The third corner lies on the vertical through the far corner; the helper
                    // gets a second point 10 pixels lower to define it. That corner is where this
                    // vertical meets the other channel line: the 2-4 line if the far corner is
                    // point 1 or 3, otherwise the 1-3 line.
                    if (rightPoint == _linePoint1 || rightPoint == _linePoint3)
                    {
                        DrawlineUtil.GetTwoLineInteractionPoint(rightPoint, new Point(rightPoint.X, rightPoint.Y + 10),
                            _linePoint2, _linePoint4, out var point);
                        sgc.LineTo(point, true, false);
                        _flagPoint3 = point;
                    }
                    else
                    {
                        DrawlineUtil.GetTwoLineInteractionPoint(rightPoint, new Point(rightPoint.X, rightPoint.Y + 10),
                            _linePoint1, _linePoint3, out var point);
                        sgc.LineTo(point, true, false);
                        _flagPoint3 = point;
                    }
                }
                else
                {
                    sgc.LineTo(leftPoint, true, false);
                    _flagPoint2 = leftPoint;
                    if (leftPoint == _linePoint1 || leftPoint == _linePoint3)
                    {
                        DrawlineUtil.GetTwoLineInteractionPoint(leftPoint, new Point(leftPoint.X, leftPoint.Y + 10),
                            _linePoint2, _linePoint4, out var point);
                        sgc.LineTo(point, true, false);
                        _flagPoint3 = point;
                    }
                    else
                    {
                        DrawlineUtil.GetTwoLineInteractionPoint(leftPoint, new Point(leftPoint.X, leftPoint.Y + 10),
                            _linePoint1, _linePoint3, out var point);
                        sgc.LineTo(point, true, false);
                        _flagPoint3 = point;
                    }
                }

                sgc.Close();
                if (BackgroundVisible)
                {
                    drawingContext.DrawGeometry(bgBrush, bgLinePen, streamGeometry);
                }
                else
                {
                    drawingContext.DrawGeometry(null, bgLinePen, streamGeometry);
                }
            }

            // Shareable is set only when a pennant has been built.
            Shareable = true;

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // Pennant edges are tested too; while the pennant is unset its corners are all
            // (-1,-1), which gives zero-length segments. The third segment is not drawn while
            // point 4 is still unset at (-1,-1).
            return IsContain(point, _linePoint1, _linePoint2) || IsContain(point, _linePoint2, _linePoint3) ||
                   (!(_linePoint4.X == -1 && _linePoint4.Y == -1) && IsContain(point, _linePoint3, _linePoint4)) ||
                   IsContain(point, _flagPoint1, _flagPoint2) ||
                   IsContain(point, _flagPoint2, _flagPoint3) ||
                   IsContain(point, _flagPoint3, _flagPoint1);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove judges only the X values against deltaX. When it refuses, no point moves,
            // which keeps the four points together.
            if (!CanMove(new List<double> {_linePoint1.X, _linePoint2.X, _linePoint3.X, _linePoint4.X}, deltaX, true))
            {
                return;
            }

            _linePoint1.X += deltaX;
            _linePoint1.Y += deltaY;
            _linePoint2.X += deltaX;
            _linePoint2.Y += deltaY;
            _linePoint3.X += deltaX;
            _linePoint3.Y += deltaY;
            _linePoint4.X += deltaX;
            _linePoint4.Y += deltaY;

            // KeyPoints is rebuilt after each geometry change so that it mirrors the four fields.
            ReloadKeyPointsList();
        }


        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any handle number other than 1, 2 or 3 selects point 4.
            if (handleNumber == 1) AnchorPoint.Point = _linePoint1;

            else if (handleNumber == 2) AnchorPoint.Point = _linePoint2;

            else if (handleNumber == 3) AnchorPoint.Point = _linePoint3;

            else
                AnchorPoint.Point = _linePoint4;

            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All four handles share one diagonal resize cursor; other numbers get the default.
            if (handleNumber >= 1 && handleNumber <= 4)
                return Cursors.SizeNWSE;
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Points pass through FixMousePoint with true before they are stored. As in GetHandle,
            // any number other than 1 to 3 writes point 4.
            if (handleNumber == 1)
                _linePoint1 = FixMousePoint(point, true);
            else if (handleNumber == 2)
                _linePoint2 = FixMousePoint(point, true);
            else if (handleNumber == 3)
                _linePoint3 = FixMousePoint(point, true);
            else
                _linePoint4 = FixMousePoint(point, true);
            ReloadKeyPointsList();
        }

        public override void ReloadKeyPointsList()
        {
            // Always holds four entries in anchor order, unset (-1,-1) points included, so index i
            // matches point i+1.
            KeyPoints.Clear();
            KeyPoints.Add(_linePoint1);
            KeyPoints.Add(_linePoint2);
            KeyPoints.Add(_linePoint3);
            KeyPoints.Add(_linePoint4);
        }

        public override bool ReSetKeyPoints()
        {
            // A KeyPoints list of N entries, N from 1 to 3, replaces the first N anchors. If
            // IsCrossPeriodLine is on and the next anchor is set, that anchor goes through
            // FixMousePoint again, and the list is rebuilt to four entries. Example: two entries
            // replace points 1 and 2 and may re-fix point 3.
            if (this.KeyPoints.Count == 1)
            {
                _linePoint1 = this.KeyPoints[0];
                // Here a point counts as set only when neither coordinate equals -1.
                if (IsCrossPeriodLine && _linePoint2.X != -1 && _linePoint2.Y != -1)
                {
                    _linePoint2 = FixMousePoint(_linePoint2, true);
                }
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 2)
            {
                _linePoint1 = this.KeyPoints[0];
                _linePoint2 = this.KeyPoints[1];
                if (IsCrossPeriodLine && _linePoint3.X != -1 && _linePoint3.Y != -1)
                {
                    _linePoint3 = FixMousePoint(_linePoint3, true);
                }
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 3)
            {
                _linePoint1 = this.KeyPoints[0];
                _linePoint2 = this.KeyPoints[1];
                _linePoint3 = this.KeyPoints[2];
                if (IsCrossPeriodLine && _linePoint4.X != -1 && _linePoint4.Y != -1)
                {
                    _linePoint4 = FixMousePoint(_linePoint4, true);
                }
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 4)
            {
                // A full list is copied as is and needs no rebuild. Any other count changes
                // nothing and returns false.
                _linePoint1 = this.KeyPoints[0];
                _linePoint2 = this.KeyPoints[1];
                _linePoint3 = this.KeyPoints[2];
                _linePoint4 = this.KeyPoints[3];
                return true;
            }

            return false;
        }

        private void GetLeftRightPoint(out Point left, out Point right)
        {
            // Both start at point 1 and the comparisons are strict, so among equal X values the
            // earliest point wins.
            left = _linePoint1;
            right = _linePoint1;
            if (_linePoint2.X < left.X)
            {
                left = _linePoint2;
            }

            if (_linePoint3.X < left.X)
            {
                left = _linePoint3;
            }

            if (_linePoint4.X < left.X)
            {
                left = _linePoint4;
            }

            if (_linePoint2.X > right.X)
            {
                right = _linePoint2;
            }

            if (_linePoint3.X > right.X)
            {
                right = _linePoint3;
            }

            if (_linePoint4.X > right.X)
            {
                right = _linePoint4;
            }
        }

        /// <summary>
        /// One geometry is reused for every segment test, with its endpoints rewritten on each
        /// call.
        /// </summary>
        private LineGeometry _g = new LineGeometry();

        private bool IsContain(Point point, Point point1, Point point2)
        {
            _g.StartPoint = point1;
            _g.EndPoint = point2;
            // A point counts as contained when it falls within the stroke of _hitTestPen along the
            // segment.
            return _g.StrokeContains(_hitTestPen, point);
        }
    }
}
