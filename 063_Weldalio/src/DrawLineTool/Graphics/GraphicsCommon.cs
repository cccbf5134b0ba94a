/*
 * Shared base for drawing tools defined by one, two or three points. It holds them in _firstPoint,
 * _secondPoint and _thirdPoint and copies the first _handleCount of them into KeyPoints.
 * DrawLineSegment and IsLineSegementContain apply the same extension flags, one to render the line
 * and one to build hit-test geometry. The arrow, index-label and spacing helpers work on the first
 * two points. Each method that changes a point ends with ReloadKeyPointsList, so KeyPoints keeps
 * in step with the fields.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public abstract class GraphicsCommon : GraphicsBase
    {
        protected Point _firstPoint;
        protected Point _secondPoint;
        protected Point _thirdPoint;
        /// <summary>
        /// Set only by the constructor that runs; it fixes how many points KeyPoints holds and what
        /// HandleCount reports.
        /// </summary>
        protected int _handleCount;

        public GraphicsCommon(Point first)
        {
            _handleCount = 1;
            _firstPoint = first;
            ReloadKeyPointsList();
        }

        public GraphicsCommon(Point first, Point secondend)
        {
            _handleCount = 2;
            _firstPoint = first;
            _secondPoint = secondend;
            ReloadKeyPointsList();
        }

        public GraphicsCommon(Point first, Point second, Point third)
        {
            _handleCount = 3;
            _firstPoint = first;
            _secondPoint = second;
            _thirdPoint = third;
            ReloadKeyPointsList();
        }

        public override int HandleCount
        {
            get
            {
                return _handleCount;
            }
        }

        /// <summary>
        /// CanMove checks only the X values of the first _handleCount points, and with any other
        /// count no check is made. All three fields then shift, including ones beyond _handleCount.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            if (_handleCount == 1)
            {
                if (!CanMove(new List<double> { _firstPoint.X }, deltaX, true))
                {
                    return;
                }
            }
            else if (_handleCount == 2)
            {
                if (!CanMove(new List<double> { _firstPoint.X, _secondPoint.X }, deltaX, true))
                {
                    return;
                }
            }
            else if (_handleCount == 3)
            {
                if (!CanMove(new List<double> { _firstPoint.X, _secondPoint.X, _thirdPoint.X }, deltaX, true))
                {
                    return;
                }
            }

            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            _secondPoint.Y += deltaY;
            _thirdPoint.X += deltaX;
            _thirdPoint.Y += deltaY;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// Any number other than 1 or 2 returns the third point, even when _handleCount is smaller.
        /// The shared AnchorPoint instance is overwritten on each call.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _secondPoint;
            }
            else
            {
                AnchorPoint.Point = _thirdPoint;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber >= 1 && handleNumber <= 3)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// The position first passes through FixMousePoint. Handle numbers other than 1 or 2 write
        /// the third point.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, out _, true);
            if (handleNumber == 1)
            {
                _firstPoint = point;
            }
            else if (handleNumber == 2)
            {
                _secondPoint = point;
            }
            else
            {
                _thirdPoint = point;
            }

            ReloadKeyPointsList();
        }

        /// <summary>
        /// KeyPoints is rebuilt from scratch, and a _handleCount outside 1 to 3 leaves it empty.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            if (_handleCount == 1)
            {
                KeyPoints.Add(_firstPoint);
            }
            else if (_handleCount == 2)
            {
                KeyPoints.Add(_firstPoint);
                KeyPoints.Add(_secondPoint);
            }
            else if (_handleCount == 3)
            {
                KeyPoints.Add(_firstPoint);
                KeyPoints.Add(_secondPoint);
                KeyPoints.Add(_thirdPoint);
            }
        }

        /// <summary>
        /// Reads KeyPoints back into the fields; counts other than 1 to 3 return false. When fewer
        /// points arrive than the shape has, the later points keep their values. On a cross-period
        /// line, the next unsupplied point is re-run through FixMousePoint, unless its X or Y is
        /// -1, before KeyPoints is reloaded. Three points are copied without a reload.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _firstPoint = KeyPoints[0];
                if (_handleCount > 1)
                {
                    if (IsCrossPeriodLine && _secondPoint.X != -1 && _secondPoint.Y != -1)
                    {
                        _secondPoint = FixMousePoint(_secondPoint, out _, true);
                    }
                    ReloadKeyPointsList();
                }
                return true;
            }
            if (KeyPoints.Count == 2)
            {
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];
                if (_handleCount > 2)
                {
                    if (IsCrossPeriodLine && _thirdPoint.X != -1 && _thirdPoint.Y != -1)
                    {
                        _thirdPoint = FixMousePoint(_thirdPoint, out _, true);
                    }
                    ReloadKeyPointsList();
                }
                return true;
            }
            if (KeyPoints.Count == 3)
            {
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];
                _thirdPoint = KeyPoints[2];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when lineStart already lies at or past the plot edge it is moving away
        /// from, so the ray toward lineEnd cannot enter the area. Each axis is checked separately,
        /// and equal X or equal Y is treated as moving left or up. Example: with Right at 400, a
        /// start X of 500 and an end X of 600 returns true.
        /// </summary>
        public bool HalfGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            if (lineStart.X < lineEnd.X)
            {
                if (lineStart.X >= plotArea.Right)
                {
                    return true;
                }
            }
            else if (lineStart.X <= plotArea.Left)
            {
                return true;
            }

            if (lineStart.Y < lineEnd.Y)
            {
                if (lineStart.Y >= plotArea.Bottom)
                {
                    return true;
                }
            }
            else if (lineStart.Y <= plotArea.Top)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Only X is considered. The result is true when the segment's whole X range lies left of
        /// the plot area or right of it, whatever its Y. Example: with the area spanning 0 to 400,
        /// X values 450 and 500 return true, and 350 and 500 return false.
        /// </summary>
        public bool FixedGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            if (lineStart.X > lineEnd.X)
            {
                if (lineEnd.X > plotArea.Right || lineStart.X < plotArea.Left)
                {
                    return true;
                }
            }
            else if (lineEnd.X < plotArea.Left || lineStart.X > plotArea.Right)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// First sorts the two X values into leftX and rightX. Extending left pins leftX to the
        /// area's left edge and caps rightX at the right edge; extending right does the mirror
        /// image; both together span the full width. Example: area 0 to 400 with X values 300 and
        /// 100, extending right only, gives leftX 100 and rightX 400.
        /// </summary>
        public void GetHorizontalExtendPoint(Point lineStart, Point lineEnd, Rect plotArea, out double leftX, out double rightX)
        {
            leftX = lineStart.X;
            rightX = lineEnd.X;

            if (lineEnd.X < lineStart.X)
            {
                rightX = lineStart.X;
                leftX = lineEnd.X;
            }

            if (IsExtendLeftLine)
            {
                leftX = plotArea.Left;
                rightX = rightX > plotArea.Right ? plotArea.Right : rightX;
            }

            if (IsExtendRightLine)
            {
                rightX = plotArea.Right;
                leftX = leftX < plotArea.Left ? plotArea.Left : leftX;
            }

        }

        /// <summary>
        /// While Shift alone is held, the dragged point snaps level or upright relative to the
        /// other point. If the absolute slope is above 1 it takes the other point's X; otherwise it
        /// takes its Y. Example: other point (100,100), mouse at (110,150), slope 5, result
        /// (100,150). Equal X yields an infinite slope and snaps upright, while coinciding points
        /// yield NaN, which compares false and snaps level. Handle numbers other than 1 move the
        /// second point.
        /// </summary>
        public void EnableShiftMoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, out _, true);
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (handleNumber == 1)
                {
                    if (Math.Abs((point.Y - _secondPoint.Y) / (point.X - _secondPoint.X)) > 1)
                    {
                        point.X = _secondPoint.X;
                    }
                    else
                    {
                        point.Y = _secondPoint.Y;
                    }
                    _firstPoint = point;
                }
                else
                {
                    if (Math.Abs((point.Y - _firstPoint.Y) / (point.X - _firstPoint.X)) > 1)
                    {
                        point.X = _firstPoint.X;
                    }
                    else
                    {
                        point.Y = _firstPoint.Y;
                    }
                    _secondPoint = point;
                }
            }
            else
            {
                if (handleNumber == 1)
                {
                    _firstPoint = point;
                }
                else
                {
                    _secondPoint = point;
                }
            }

            ReloadKeyPointsList();
        }

        /// <summary>
        /// With no extension flag set, a segment whose X range is wholly outside the plot area is
        /// not drawn. Otherwise the plain segment is drawn and marked shareable.
        /// </summary>
        public void DrawLineSegment(DrawingContext drawingContext)
        {
            if (!IsExtendLeftLine && !IsExtendRightLine && !IsExtendStart && !IsExtendEnd && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }

            // realLineStart and realLineEnd start as the two points and are filled in by
            // GetSeglineByTwoPoints. The branches below use them in place of the original ends on
            // whichever side is extended.
            if (IsExtendLeftLine || IsExtendRightLine || IsExtendStart || IsExtendEnd)
            {
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                Point lineStart = _firstPoint;
                Point lineEnd = _secondPoint;
                Point realLineStart = lineStart;
                Point realLineEnd = lineEnd;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, lineStart, lineEnd, ref realLineStart, ref realLineEnd);

                // Setting both flags of either pair draws the whole computed line. Otherwise each
                // set flag draws its own piece, so several pieces can be drawn together. For the
                // start and end flags the piece depends on which point lies further left; for an
                // upright line the Y order decides.
                if (IsExtendLeftLine && IsExtendRightLine || IsExtendStart && IsExtendEnd)
                {
                    DrawTwoPointLine(drawingContext, _normalPen, realLineStart, realLineEnd);
                }
                else
                {
                    if (IsExtendStart)
                    {
                        if (_firstPoint.X < _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, realLineStart, _secondPoint);
                        }
                        else if (_firstPoint.X > _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, _secondPoint, realLineEnd);
                        }
                        else
                        {
                            if (_firstPoint.Y >= _secondPoint.Y)
                            {
                                DrawTwoPointLine(drawingContext, _normalPen, realLineStart, _secondPoint);
                            }
                            else
                            {
                                DrawTwoPointLine(drawingContext, _normalPen, _secondPoint, realLineStart);
                            }
                        }
                    }

                    if (IsExtendEnd)
                    {
                        if (_firstPoint.X < _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, realLineEnd);
                        }
                        else if (_firstPoint.X > _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, realLineStart, _firstPoint);
                        }
                        else
                        {
                            if (_firstPoint.Y >= _secondPoint.Y)
                            {
                                DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, realLineEnd);
                            }
                            else
                            {
                                DrawTwoPointLine(drawingContext, _normalPen, realLineEnd, _firstPoint);
                            }
                        }
                    }

                    // The left and right flags depend only on X order, and equal X is treated as
                    // the first point being on the left.
                    if (IsExtendLeftLine)
                    {
                        if (_firstPoint.X <= _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, realLineStart, _secondPoint);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, realLineStart, _firstPoint);
                        }
                    }

                    if (IsExtendRightLine)
                    {
                        if (_firstPoint.X <= _secondPoint.X)
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, realLineEnd);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, _normalPen, _secondPoint, realLineEnd);
                        }
                    }
                }

                // Extended lines are marked shareable only when IsLineCrossPlotArea reports that
                // the computed line crosses the plot area.
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, realLineStart, realLineEnd))
                {
                    Shareable = true;
                }
            }
            else
            {
                DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, _secondPoint);
                Shareable = true;
            }
        }

        /// <summary>
        /// k is the direction from the first point to the second, x11 is their distance minus 10,
        /// and angle is the half-angle whose wings stand 7 units off the line at that distance.
        /// Each wing end is x11 out from one end along the line, turned by plus or minus angle, and
        /// is joined to the other end. Example: a level line of length 110 gives x11 = 100 and
        /// angle near 0.07 rad, so end-arrow wings start near (first.X+99.8, first.Y±7).
        /// Coordinates pass through Convert.ToSingle and lose double precision.
        /// </summary>
        public void DrawArrowSegment(DrawingContext drawingContext)
        {
            if (IsArrowEnd || IsArrowStart)
            {
                double k = Math.Atan2(_secondPoint.Y - _firstPoint.Y, _secondPoint.X - _firstPoint.X);
                double x11 = Math.Sqrt(((_secondPoint.X - _firstPoint.X) * (_secondPoint.X - _firstPoint.X) + (_secondPoint.Y - _firstPoint.Y) * (_secondPoint.Y - _firstPoint.Y))) - 10;
                double angle = Math.Atan2(7, x11);// 箭头线与线段的角度用反正切函数，余弦直角边比斜边

                if (IsArrowEnd)
                {
                    Point arrowLineOtherHead = new Point(Convert.ToSingle(_firstPoint.X + x11 * (Math.Cos(k - angle))), Convert.ToSingle(_firstPoint.Y + x11 * (Math.Sin(k - angle))));// 箭头线的两个终点坐标
                    Point arrowLineLastHead = new Point(Convert.ToSingle(_firstPoint.X + x11 * (Math.Cos(k + angle))), Convert.ToSingle(_firstPoint.Y + x11 * (Math.Sin(k + angle))));

                    DrawTwoPointLine(drawingContext, _solidPen, arrowLineLastHead, _secondPoint);
                    DrawTwoPointLine(drawingContext, _solidPen, arrowLineOtherHead, _secondPoint);

                }
                if (IsArrowStart)
                {
                    Point arrowLineOtherHead = new Point(Convert.ToSingle(_secondPoint.X - x11 * (Math.Cos(k - angle))), Convert.ToSingle(_secondPoint.Y - x11 * (Math.Sin(k - angle))));// 箭头线的两个终点坐标
                    Point arrowLineLastHead = new Point(Convert.ToSingle(_secondPoint.X - x11 * (Math.Cos(k + angle))), Convert.ToSingle(_secondPoint.Y - x11 * (Math.Sin(k + angle))));

                    DrawTwoPointLine(drawingContext, _solidPen, arrowLineLastHead, _firstPoint);
                    DrawTwoPointLine(drawingContext, _solidPen, arrowLineOtherHead, _firstPoint);
                }
            }
        }

        /// <summary>
        /// Loads _lineGeometry with the same extension rules as DrawLineSegment, then tests its
        /// stroke with _hitTestPen. A first point at the origin counts as unplaced. One-sided flags
        /// are applied in the order left, right, start, end, and each overwrites the geometry, so
        /// the last set flag decides what is hit. Drawing, by contrast, renders every set piece.
        /// </summary>
        public bool IsLineSegementContain(Point point)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            if (!IsExtendLeftLine && !IsExtendRightLine && !IsExtendStart && !IsExtendEnd && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }

            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;

            if (IsExtendLeftLine || IsExtendRightLine || IsExtendStart || IsExtendEnd)
            {
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                Point lineStart = _firstPoint;
                Point lineEnd = _secondPoint;
                Point realLineStart = lineStart;
                Point realLineEnd = lineEnd;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, lineStart, lineEnd, ref realLineStart, ref realLineEnd);

                if (IsExtendLeftLine && IsExtendRightLine || IsExtendStart && IsExtendEnd)
                {
                    _lineGeometry.StartPoint = realLineStart;
                    _lineGeometry.EndPoint = realLineEnd;
                }
                else
                {
                    if (IsExtendLeftLine)
                    {
                        if (_firstPoint.X <= _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = realLineStart;
                            _lineGeometry.EndPoint = _secondPoint;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = realLineStart;
                            _lineGeometry.EndPoint = _firstPoint;
                        }
                    }

                    if (IsExtendRightLine)
                    {
                        if (_firstPoint.X <= _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = _firstPoint;
                            _lineGeometry.EndPoint = realLineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = _secondPoint;
                            _lineGeometry.EndPoint = realLineEnd;
                        }
                    }

                    if (IsExtendStart)
                    {
                        if (_firstPoint.X < _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = realLineStart;
                            _lineGeometry.EndPoint = _secondPoint;
                        }
                        else if (_firstPoint.X > _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = _secondPoint;
                            _lineGeometry.EndPoint = realLineEnd;
                        }
                        else
                        {
                            if (_firstPoint.Y >= _secondPoint.Y)
                            {
                                _lineGeometry.StartPoint = realLineStart;
                                _lineGeometry.EndPoint = _secondPoint;
                            }
                            else
                            {
                                _lineGeometry.StartPoint = _secondPoint;
                                _lineGeometry.EndPoint = realLineStart;
                            }
                        }
                    }

                    if (IsExtendEnd)
                    {
                        if (_firstPoint.X < _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = _firstPoint;
                            _lineGeometry.EndPoint = realLineEnd;
                        }
                        else if (_firstPoint.X > _secondPoint.X)
                        {
                            _lineGeometry.StartPoint = realLineStart;
                            _lineGeometry.EndPoint = _firstPoint;
                        }
                        else
                        {
                            if (_firstPoint.Y >= _secondPoint.Y)
                            {
                                _lineGeometry.StartPoint = _firstPoint;
                                _lineGeometry.EndPoint = realLineEnd;
                            }
                            else
                            {
                                _lineGeometry.StartPoint = realLineEnd;
                                _lineGeometry.EndPoint = _firstPoint;
                            }
                        }
                    }
                }
            }

            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }


        /// <summary>
        /// Returns false for an unplaced first point, for a segment with no left or right extension
        /// that lies wholly outside in X, and for a one-sided left or right extension whose two
        /// points both lie beyond that same side. Every other case returns true. The start and end
        /// flags play no part here.
        /// </summary>
        public bool IsOutRange(Point point, Rect plotArea)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }

            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
            {
                return false;
            }

            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Index labels sit 5 units left of and 10 units below each of the first two points, and
        /// appear only while key points are being set.
        /// </summary>
        public void DrawKeyPointIndexMark(DrawingContext drawingContext)
        {
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 10), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 10), _lineBrush);
            }
        }

        /// <summary>
        /// Label 1 is placed above the first point when the second point is lower on screen (larger
        /// Y), and below it otherwise. It sits 6 units to the right when the second point lies to
        /// the left, and 16 units to the left otherwise. Label 2 is always placed just below the
        /// second point.
        /// </summary>
        public void DrawSpeedMultiKeyPointIndex(DrawingContext drawingContext)
        {
            if (SettingKeyPoints)
            {
                if (_secondPoint.Y > _firstPoint.Y)
                {
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X + 6, _firstPoint.Y - 20), _lineBrush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 16, _firstPoint.Y - 20), _lineBrush);
                    }
                }
                else
                {
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X + 6, _firstPoint.Y + 8), _lineBrush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 16, _firstPoint.Y + 8), _lineBrush);
                    }
                }
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }
        }

        /// <summary>
        /// Keeps the two points at least GetSingleKLineSpace apart in X: a dragged point that lands
        /// closer is pushed to exactly that distance. Example: spacing 8, first point X 100, second
        /// handle dropped at X 104, result X 108, or 92 when FixMousePoint reports a main-chart
        /// move. For handle 1, equal X pushes to the left.
        /// </summary>
        public void MoveToHorizonTwoPoint(Point point, int handleNumber)
        {
            point = FixMousePoint(point, out bool isMainChartMove, true);
            double spacePel = GetSingleKLineSpace();
            if (handleNumber == 1)
            {
                if (Math.Abs(point.X - _secondPoint.X) < spacePel)
                {
                    if (point.X > _secondPoint.X)
                    {
                        point.X = _secondPoint.X + spacePel;
                    }
                    else
                    {
                        point.X = _secondPoint.X - spacePel;
                    }
                }
                _firstPoint = point;
            }
            else
            {
                if (Math.Abs(point.X - _firstPoint.X) < spacePel)
                {
                    if (point.X >= _firstPoint.X && !isMainChartMove)
                    {
                        point.X = _firstPoint.X + spacePel;
                    }
                    else
                    {
                        point.X = _firstPoint.X - spacePel;
                    }
                }
                _secondPoint.X = point.X;
                _secondPoint.Y = point.Y;
            }
            ReloadKeyPointsList();
        }

        /// <summary>
        /// Places three index labels, each 5 units left of and 6 units below its point, only while
        /// key points are being set.
        /// </summary>
        public void DrawThreeKeyPointIndex(DrawingContext drawingContext)
        {
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y + 6), _lineBrush);
            }
        }
    }
}
