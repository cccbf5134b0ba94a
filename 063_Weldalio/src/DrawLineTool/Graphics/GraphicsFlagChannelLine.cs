using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.MixedBusiness.Util;
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    internal class GraphicsFlagChannelLine : GraphicsBase
    {
        public override int ID => 108;
        public override string Name => "旗形通道线";
        /// <summary>
        /// One handle per line point; GetHandle and GetHandleCursor both work with numbers 1 to 4.
        /// </summary>
        public override int HandleCount => 4;

        /// <summary>
        /// _linePoint1 to _linePoint4 are the user's points in placement order; _flagPoint1 to
        /// _flagPoint3 are the triangle corners written by Draw and read by Contains.
        /// </summary>
        private Point _linePoint1, _linePoint2, _linePoint3, _linePoint4, _flagPoint1, _flagPoint2, _flagPoint3;

        public GraphicsFlagChannelLine() : this(new Point(), new Point(), new Point(), new Point())
        { }

        /// <summary>
        /// Copies style and background settings from the shared FlagChannel defaults and builds a
        /// gray hit-test pen of LineHitTestWidth.
        /// </summary>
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
            // Clears the triangle corners on every draw so that, when Draw stops before building
            // the flag, Contains only sees the three triangle edges collapsed to the single point
            // (-1,-1) instead of a stale triangle.
            _flagPoint1.X = -1;
            _flagPoint1.Y = -1;
            _flagPoint2.X = -1;
            _flagPoint2.Y = -1;
            _flagPoint3.X = -1;
            _flagPoint3.Y = -1;
            var format = ChartFunction.GetDigit();

            // Nudges point 2 by (1,1) when it sits on point 1 so the first segment has a
            // direction; this writes the field, so the stored point itself moves.
            if (_linePoint1 == _linePoint2)
            {
                _linePoint2 = new Point(_linePoint1.X + 1, _linePoint1.Y + 1);
            }
            drawingContext.DrawLine(_normalPen, _linePoint1, _linePoint2);
            // With the third point unset, or equal to the first, only the first segment and its
            // two marks are shown.
            if (_linePoint3.X == -1 && _linePoint3.Y == -1 || _linePoint1 == _linePoint3)
            {
                if ((IsShowTextMark != null && IsShowTextMark.Value) || SettingKeyPoints)
                {
                    this.DrawTextMark(drawingContext, 1, _lineBrush, format, _linePoint1, _linePoint2);
                    this.DrawTextMark(drawingContext, 2, _lineBrush, format, _linePoint2, _linePoint1);
                }
                base.Draw(drawingContext);
                return;
            }
            drawingContext.DrawLine(_normalPen, _linePoint2, _linePoint3);
            // Three points placed: two segments and three marks, no flag yet.
            if (_linePoint4.X == -1 && _linePoint4.Y == -1)
            {
                if ((IsShowTextMark != null && IsShowTextMark.Value) || SettingKeyPoints)
                {
                    this.DrawTextMark(drawingContext, 1, _lineBrush, format, _linePoint1, _linePoint2);
                    this.DrawTextMark(drawingContext, 2, _lineBrush, format, _linePoint2, _linePoint3);
                    this.DrawTextMark(drawingContext, 3, _lineBrush, format, _linePoint3, _linePoint2);
                }
                base.Draw(drawingContext);
                return;
            }

            // All four points placed, so the third segment and all four marks are drawn before the
            // flag is attempted.
            drawingContext.DrawLine(_normalPen, _linePoint3, _linePoint4);
            if ((IsShowTextMark != null && IsShowTextMark.Value) || SettingKeyPoints)
            {
                this.DrawTextMark(drawingContext, 1, _lineBrush, format, _linePoint1, _linePoint2);
                this.DrawTextMark(drawingContext, 2, _lineBrush, format, _linePoint2, _linePoint3);
                this.DrawTextMark(drawingContext, 3, _lineBrush, format, _linePoint3, _linePoint4);
                this.DrawTextMark(drawingContext, 4, _lineBrush, format, _linePoint4, _linePoint3);
            }

            Point interactionPoint;
            if (!DrawlineUtil.TryGetTwoLineInteractionPoint(_linePoint1, _linePoint3, _linePoint2, _linePoint4, out interactionPoint))
            {
                base.Draw(drawingContext);
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point leftPoint, rightPoint;
            GetLeftRightPoint(out leftPoint, out rightPoint);
            // The apex is included in the horizontal cull, since the triangle can reach it even if
            // all four points are off screen.
            var pointList = new List<Point>() { _linePoint1, _linePoint2, _linePoint3, _linePoint4, interactionPoint };
            var minX = pointList.Min(x => x.X);
            if (pointList.Max(x => x.X) < plotArea.Left || minX > plotArea.Right)
            {
                // Leaves without calling base.Draw and without setting Shareable, and the flag
                // corners stay at (-1,-1).
                return;
            }

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(interactionPoint, true, true);
                _flagPoint1 = interactionPoint;
                // The triangle runs from the apex to the point farthest from it in X: rightmost
                // when the apex lies left of every point, otherwise leftmost. With points at X 10,
                // 20, 30, 40 and the apex at 60, the point at X 10 is used.
                if (interactionPoint.X < leftPoint.X)
                {
                    context.LineTo(rightPoint, true, false);
                    _flagPoint2 = rightPoint;
                    if (rightPoint == _linePoint1 || rightPoint == _linePoint3)
                    {
                        DrawlineUtil.TryGetTwoLineInteractionPoint(rightPoint, new Point(rightPoint.X, rightPoint.Y + 10), _linePoint2, _linePoint4, out Point fp3);
                        context.LineTo(fp3, true, false);
                        _flagPoint3 = fp3;
                    }
                    else
                    {
                        DrawlineUtil.TryGetTwoLineInteractionPoint(rightPoint, new Point(rightPoint.X, rightPoint.Y + 10), _linePoint1, _linePoint3, out Point fp3);
                        context.LineTo(fp3, true, false);
                        _flagPoint3 = fp3;
                    }
                }
                else
                {
                    context.LineTo(leftPoint, true, false);
                    _flagPoint2 = leftPoint;
                    if (leftPoint == _linePoint1 || leftPoint == _linePoint3)
                    {
                        DrawlineUtil.TryGetTwoLineInteractionPoint(leftPoint, new Point(leftPoint.X, leftPoint.Y + 10), _linePoint2, _linePoint4, out Point fp3);
                        context.LineTo(fp3, true, false);
                        _flagPoint3 = fp3;
                    }
                    else
                    {
                        DrawlineUtil.TryGetTwoLineInteractionPoint(leftPoint, new Point(leftPoint.X, leftPoint.Y + 10), _linePoint1, _linePoint3, out Point fp3);
                        context.LineTo(fp3, true, false);
                        _flagPoint3 = fp3;
                    }
                }
                context.Close();
                // Fills the triangle with the background brush only when BackgroundVisible; the
                // outline uses _dotPen either way.
                if (BackgroundVisible)
                {
                    drawingContext.DrawGeometry(_backgroundBrush, _dotPen, geometry);
                }
                else
                {
                    drawingContext.DrawGeometry(null, _dotPen, geometry);
                }
            }
            // Shareable is set only when the full shape with its flag has been drawn.
            Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A hit on any zigzag segment or any triangle edge counts; the triangle edges come
            // from the last Draw.
            return IsContainsPoint(point, _linePoint1, _linePoint2) || IsContainsPoint(point, _linePoint2, _linePoint3) || IsContainsPoint(point, _linePoint3, _linePoint4)
                || IsContainsPoint(point, _flagPoint1, _flagPoint2) || IsContainsPoint(point, _flagPoint2, _flagPoint3) || IsContainsPoint(point, _flagPoint3, _flagPoint1);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove decides from the X values alone; if it refuses, no point moves.
            var pointList = new List<double>() { _linePoint1.X, _linePoint2.X, _linePoint3.X, _linePoint4.X };
            if (!CanMove(pointList, deltaX, true))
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

            // KeyPoints is rebuilt after the move so it matches the shifted points.
            ReloadKeyPointsList();
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Numbers other than 1 to 3 all map to point 4; the same AnchorPoint instance is
            // updated and returned on every call.
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _linePoint1;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _linePoint2;
            }
            else if (handleNumber == 3)
            {
                AnchorPoint.Point = _linePoint3;
            }
            else
            {
                AnchorPoint.Point = _linePoint4;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber >= 1 && handleNumber <= HandleCount)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point is adjusted by FixMousePoint before it is stored; its out value is
            // discarded.
            point = this.FixMousePoint(point, out _, true);
            if (handleNumber == 1)
            {
                _linePoint1 = point;
            }
            else if (handleNumber == 2)
            {
                _linePoint2 = point;
            }
            else if (handleNumber == 3)
            {
                _linePoint3 = point;
            }
            else
            {
                _linePoint4 = point;
            }
            ReloadKeyPointsList();
        }

        public override void ReloadKeyPointsList()
        {
            // KeyPoints always holds the four points in order 1 to 4, which ReSetKeyPoints relies
            // on when reading them back.
            KeyPoints.Clear();
            KeyPoints.Add(_linePoint1);
            KeyPoints.Add(_linePoint2);
            KeyPoints.Add(_linePoint3);
            KeyPoints.Add(_linePoint4);
        }

        public override bool ReSetKeyPoints()
        {
            // The KeyPoints count says how many points have been placed; those are copied in, and
            // the next point, if already set and IsCrossPeriodLine holds, is re-run through
            // FixMousePoint.
            if (KeyPoints.Count == 1)
            {
                _linePoint1 = KeyPoints[0];
                if (IsCrossPeriodLine && _linePoint2.X != -1 && _linePoint2.Y != -1)
                {
                    _linePoint2 = this.FixMousePoint(_linePoint2, out _, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                if (IsCrossPeriodLine && _linePoint3.X != -1 && _linePoint3.Y != -1)
                {
                    _linePoint3 = this.FixMousePoint(_linePoint3, out _, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 3)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                if (IsCrossPeriodLine && _linePoint4.X != -1 && _linePoint4.Y != -1)
                {
                    _linePoint4 = this.FixMousePoint(_linePoint4, out _, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 4)
            {
                // With all four present, KeyPoints already holds them, so no rebuild is needed.
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                _linePoint4 = KeyPoints[3];
                return true;
            }
            // An empty list or more than four entries is reported as not handled.
            return false;
        }

        /// <summary>
        /// Finds the leftmost and rightmost of the four points by X. Comparisons are strict, so
        /// ties keep the earlier point, and the results are the stored points themselves, which
        /// lets Draw tell by equality which line a vertex lies on.
        /// </summary>
        private void GetLeftRightPoint(out Point left, out Point right)
        {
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
    }
}
