/*
 * Provides three abstract bases for chart drawing tools that hold one, three or two key points.
 * Each base keeps its points in protected fields and copies them into the inherited KeyPoints list
 * through ReloadKeyPointsList after every change by handle move or whole drag; ReSetKeyPoints
 * copies the other way, from the list back into the fields. Every hit test reuses one LineGeometry
 * per instance: it sets the endpoints and then calls StrokeContains with a pen of
 * LineHitTestWidth. The two-point base also draws segments extended to the plot area, arrowheads,
 * Shift-snapped moves, horizontal-line family hit tests and key-point index labels.
 */
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    ///  A one-point line base class.
    /// </summary>
    public abstract class OnePointGraphicsBase : GraphicsBase
    {
        /// <summary>
        /// KeyPoints[0] mirrors this field after each ReloadKeyPointsList call.
        /// </summary>
        protected Point _lineStart;// 画线工具起点
        /// <summary>
        /// Scratch geometry shared by hit tests; its endpoints are overwritten on each test, so it
        /// carries no state between calls.
        /// </summary>
        protected LineGeometry _lineGeometry;
        /// <summary>
        /// Used only with StrokeContains, so its thickness sets how far from the line a click still
        /// counts as a hit.
        /// </summary>
        protected Pen _hitTestPen;
        public OnePointGraphicsBase(Point start)
            : base()
        {
            _lineStart = start;
            // The field is set first so the rebuilt list starts with the given point; the reload
            // does not touch _lineGeometry, which is created after it.
            ReloadKeyPointsList();
            _lineGeometry = new LineGeometry();
            _hitTestPen = Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        /// <summary>
        /// The point is a hit when it falls inside the outline the pen's stroke would cover along
        /// the segment, about half the pen width on either side.
        /// </summary>
        protected bool IsContainsPoint(Point point, Point lineStart, Point lineEnd)
        {
            _lineGeometry.StartPoint = lineStart;
            _lineGeometry.EndPoint = lineEnd;
            // Check for a stroke hit.
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            return false;
        }


        public override void ReloadKeyPointsList()
        {
            // The list is cleared and rebuilt rather than updated, so it always holds exactly one
            // entry that matches the field.
            KeyPoints.Clear();
            KeyPoints.Add(_lineStart);
        }

        public override bool ReSetKeyPoints()
        {
            // Reads the list back into the field; an empty list returns false and leaves
            // _lineStart unchanged, and entries after the first are ignored.
            if (KeyPoints.Count >= 1)
            {
                _lineStart = KeyPoints[0];
                return true;
            }
            return false;
        }

        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// handleNumber is ignored: the only handle is always the start point.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            AnchorPoint.Point = _lineStart;
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Only DrawLinePointType.ONE gets the resize cursor; any other number falls back to
            // the arrow cursor from HelperFunctions.DefaultCursor.
            if (!handleNumber.Equals((int)DrawLinePointType.ONE))
            {
                return HelperFunctions.DefaultCursor;
            }
            return Cursors.SizeNWSE;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The pointer is passed through FixMousePoint before it is stored; a handle number
            // other than ONE changes nothing, but the list is still rebuilt.
            point = FixMousePoint(point, true);
            if (handleNumber == (int)DrawLinePointType.ONE)
            {
                _lineStart = point;
            }
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // When CanMove refuses the X shift, the whole drag is dropped, including the Y part.
            if (!CanMove(new List<double> { _lineStart.X }, deltaX, true)) return;
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;
            ReloadKeyPointsList();
        }
    }


    /// <summary>
    /// A three-point line base class
    /// </summary>
    public abstract class ThreePointGraphicsBase : GraphicsBase
    {
        /// <summary>
        /// The three key points, in the order used by handle numbers, KeyPoints entries and index
        /// labels.
        /// </summary>
        protected Point _firstPoint;
        protected Point _secondPoint;
        protected Point _thirdPoint;
        protected LineGeometry _lineGeometry;
        protected Pen _hitTestPen;
        /// <summary>
        /// Here the geometry is created before the reload, which is harmless because
        /// ReloadKeyPointsList only touches KeyPoints.
        /// </summary>
        public ThreePointGraphicsBase(Point first, Point second, Point third)
            : base()
        {
            _firstPoint = first;
            _secondPoint = second;
            _thirdPoint = third;
            _lineGeometry = new LineGeometry();
            ReloadKeyPointsList();
            _hitTestPen = Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        public override void ReloadKeyPointsList()
        {
            // Always rebuilt as [first, second, third], even while the later points are not yet
            // placed.
            KeyPoints.Clear();
            KeyPoints.Add(_firstPoint);
            KeyPoints.Add(_secondPoint);
            KeyPoints.Add(_thirdPoint);
        }

        public override bool ReSetKeyPoints()
        {
            // One entry: only the first point is taken from the list. Under IsCrossPeriodLine the
            // second point is re-fixed unless its X or Y is -1, and the reload then grows the list
            // back to three entries. Example: list [(10,20)] with second (-1,-1) gives first
            // (10,20) and leaves second as is.
            if (KeyPoints.Count == 1)
            {
                _firstPoint = KeyPoints[0];
                if (IsCrossPeriodLine && _secondPoint.X != -1 && _secondPoint.Y != -1)
                {
                    _secondPoint = FixMousePoint(_secondPoint, true);
                }
                ReloadKeyPointsList();
                return true;
            }

            // Two entries: the first two points are copied, and the third is re-fixed under the
            // same IsCrossPeriodLine and -1 rule.
            if (KeyPoints.Count == 2)
            {
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];
                if (IsCrossPeriodLine && _thirdPoint.X != -1 && _thirdPoint.Y != -1)
                {
                    _thirdPoint = FixMousePoint(_thirdPoint, true);
                }
                ReloadKeyPointsList();
                return true;
            }

            // Three entries already match the fields, so they are copied without a reload; any
            // other count returns false and changes nothing.
            if (KeyPoints.Count == 3)
            {
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];
                _thirdPoint = KeyPoints[2];
                return true;
            }
            return false;
        }

        public override int HandleCount
        {
            get
            {
                return 3;
            }
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any number that is neither ONE nor TWO, including 0 or an out-of-range value, yields
            // the third point.
            switch (handleNumber)
            {
                case (int)DrawLinePointType.ONE:
                    AnchorPoint.Point = _firstPoint;
                    break;
                case (int)DrawLinePointType.TWO:
                    AnchorPoint.Point = _secondPoint;
                    break;
                default:
                    AnchorPoint.Point = _thirdPoint;
                    break;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 to 3 get the resize cursor; any other number gets the arrow.
            if (handleNumber >= 1 && handleNumber <= 3) return Cursors.SizeNWSE;
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            // As in GetHandle, any handle number other than ONE or TWO moves the third point.
            if (handleNumber == (int)DrawLinePointType.ONE)
            {
                _firstPoint = point;
            }
            else if (handleNumber == (int)DrawLinePointType.TWO)
            {
                _secondPoint = point;
            }
            else
            {
                _thirdPoint = point;
            }
            ReloadKeyPointsList();
        }

        #region 框图整体拖动
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // 不能有两个目标点超过右边界
            if (!CanMove(new List<double> { _firstPoint.X, _secondPoint.X, _thirdPoint.X }, deltaX, true)) return;
            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            _secondPoint.Y += deltaY;
            _thirdPoint.X += deltaX;
            _thirdPoint.Y += deltaY;
            ReloadKeyPointsList();
        }
        #endregion

        #region 在矩形工具上绘制关键点索引串

        /// <summary>
        /// 绘制出三个关键点索引
        /// </summary>
        /// <param name="drawingContext"></param>
        public void DrawThreeKeyPointIndex(DrawingContext drawingContext)
        {
            // The labels are drawn only while key points are being set. Each label sits 5 px left
            // of and 6 px below its point, because WPF's Y axis grows downward; a point at
            // (100,50) puts its label at (95,56).
            if (SettingKeyPoints)
            {
                var brush = GetBrush();
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y + 6), brush);
            }
        }
        #endregion
    }


    /// <summary>
    /// Base for tools defined by a start and an end point, with handle ONE on the start and every
    /// other handle number on the end.
    /// </summary>
    public abstract class TwoPointGraphicsBase : GraphicsBase
    {
        protected Point _lineStart;// 画线工具起点
        protected Point _lineEnd; // 画线工具终点
        protected LineGeometry _lineGeometry;
        protected Pen _hitTestPen;
        /// <summary>
        /// The endpoints are set before ReloadKeyPointsList so that KeyPoints starts as [start,
        /// end].
        /// </summary>
        public TwoPointGraphicsBase(Point start, Point end) : base()
        {
            _lineStart = start;
            _lineEnd = end;
            ReloadKeyPointsList();
            _lineGeometry = new LineGeometry();
            _hitTestPen = Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any number other than ONE returns the end point.
            if (handleNumber == (int)DrawLinePointType.ONE)
            {
                AnchorPoint.Point = _lineStart;
            }
            else
            {
                AnchorPoint.Point = _lineEnd;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 and 2 get the resize cursor; any other number gets the arrow.
            if (handleNumber >= 1 && handleNumber <= 2) return Cursors.SizeNWSE;
            return HelperFunctions.DefaultCursor;
        }

        #region 画线整体拖动

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // 不能有两个目标点超过右边界
            if (!CanMove(new List<double> { _lineStart.X, _lineEnd.X }, deltaX, true)) return;
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;
            _lineEnd.X += deltaX;
            _lineEnd.Y += deltaY;
            ReloadKeyPointsList();
        }
        #endregion

        /// <summary>
        /// 主要是给关键点赋正确的值
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // Always rebuilt as [start, end], the order that GetHandle and ReSetKeyPoints rely on.
            KeyPoints.Clear();
            KeyPoints.Add(_lineStart);
            KeyPoints.Add(_lineEnd);
        }

        /// <summary>
        /// 根据用户操作手柄位置的移动来移动画线点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point is fixed first; any handle other than ONE moves the end point.
            point = FixMousePoint(point, true);
            if (handleNumber == (int)DrawLinePointType.ONE)
            {
                _lineStart = point;
            }
            else
            {
                _lineEnd = point;
            }
            ReloadKeyPointsList();
        }

        public override bool ReSetKeyPoints()
        {
            // With one entry only the start is taken. Under IsCrossPeriodLine the end is re-fixed
            // unless its X or Y is -1, and the list is then rebuilt to two entries.
            if (KeyPoints.Count == 1)
            {
                _lineStart = KeyPoints[0];
                if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1)
                {
                    _lineEnd = FixMousePoint(_lineEnd, true);
                }
                ReloadKeyPointsList();
                return true;
            }

            // Two entries are copied without a reload because the list already matches; any other
            // count returns false.
            if (KeyPoints.Count == 2)
            {
                _lineStart = KeyPoints[0];
                _lineEnd = KeyPoints[1];
                return true;
            }
            return false;
        }

        /// <summary>
        ///  C# 水平线判断点击是否在某根线上，为Point是点击位置，leftX、rightX横线两端的X
        /// </summary>
        private bool IsContainLine(Point point, double leftX, double rightX)
        {
            // Tests one horizontal segment from leftX to rightX at each checked config's
            // FirstPoint.Y and stops at the first hit. Unchecked entries are skipped, and an empty
            // or fully unchecked LineConfigs returns false.
            foreach (var temp in LineConfigs)
            {
                if (!temp.IsChecked) continue;
                var Now = new Point(leftX, temp.FirstPoint.Y);
                var WeldalioEnd = new Point(rightX, temp.FirstPoint.Y);
                _lineGeometry.StartPoint = Now;
                _lineGeometry.EndPoint = WeldalioEnd;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }
            return false;
        }

        #region 按住Shift键作为射线进行移动
        public void EnableShiftMoveHandleTo(Point point, int handleNumber)
        {
            // The equality test needs Shift alone: Shift together with Ctrl or Alt takes the
            // unconstrained branch.
            point = FixMousePoint(point, true);
            // 按住shift键时，表示强制变成水平线段和垂直线段
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (handleNumber == (int)DrawLinePointType.ONE)
                {
                    // 如果起点移动后的点与结束点斜率大于1说明在垂直90度区间，强制为垂直线段，否则为水平线段
                    if (Math.Abs((point.Y - _lineEnd.Y) / (point.X - _lineEnd.X)) > 1)
                    {
                        point.X = _lineEnd.X;
                    }
                    else
                    {
                        point.Y = _lineEnd.Y;
                    }
                    _lineStart = point;
                }
                else
                {
                    // The same 45° rule, measured from the start point, for moving the end handle.
                    if (Math.Abs((point.Y - _lineStart.Y) / (point.X - _lineStart.X)) > 1)
                    {
                        point.X = _lineStart.X;
                    }
                    else
                    {
                        point.Y = _lineStart.Y;
                    }
                    _lineEnd = point;
                }
            }
            else
            {
                if (handleNumber == (int)DrawLinePointType.ONE)
                {
                    _lineStart = point;
                }
                else
                {
                    _lineEnd = point;
                }
            }
            // Both branches store the point in a field, so the list is rebuilt once here.
            ReloadKeyPointsList();
        }
        #endregion

        #region 绘制h画线的延伸方式，默认的是射线方式
        // 绘制二线段时，根据设置来绘制线
        public void DrawLineSegment(DrawingContext drawingContext)
        {
            // A plain segment with no extension flag is skipped when FixedGraphicsIsOutArea
            // reports true for its two ends; extended lines are always drawn.
            if ((!IsExtendLeftLine) && (!IsExtendRightLine) && (!IsExtendStart) && (!IsExtendEnd) && FixedGraphicsIsOutArea(_lineStart, _lineEnd)) return;
            var pen = GetPen();
            if ((IsExtendLeftLine) || (IsExtendRightLine) || (IsExtendStart) || (IsExtendEnd))
            {
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                Point _tmpStart, _tmpEnd, seglineStart, seglineEnd;
                // seglineStart and seglineEnd start as copies of the endpoints and are then set
                // through ref by GetSeglineByTwoPoints from the plot area. The branches below use
                // seglineStart on the smaller-X side and seglineEnd on the larger-X side.
                seglineStart = _tmpStart = _lineStart;
                seglineEnd = _tmpEnd = _lineEnd;

                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _tmpStart, _tmpEnd, ref seglineStart, ref seglineEnd);

                // Either matching pair of flags draws the full line from one clipped end to the
                // other, and no other flag is checked.
                if ((IsExtendLeftLine && IsExtendRightLine) || (IsExtendStart && IsExtendEnd))
                {
                    DrawTwoPointLine(drawingContext, pen, seglineStart, seglineEnd);
                }
                else
                {
                    // Extending past the start draws from the end through the start to the clipped
                    // edge beyond it. Example: start (50,y) and end (100,y) give seglineStart to
                    // end. The flag branches below are independent, so several set flags each draw
                    // their own piece, and the pieces may overlap.
                    if (IsExtendStart)
                    {
                        if (_lineStart.X < _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineStart, _lineEnd);
                        }
                        else if (_lineStart.X > _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineEnd, seglineEnd);
                        }
                        else if (_lineStart.Y >= _lineEnd.Y) // X轴相等的情况
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineStart, _lineEnd);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineEnd, seglineStart);
                        }
                    }
                    // Mirror of the start case: the line runs from the start through the end out
                    // to the clipped edge past the end.
                    if (IsExtendEnd)
                    {
                        if (_lineStart.X < _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineStart, seglineEnd);
                        }
                        else if (_lineStart.X > _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineStart, _lineStart);
                        }
                        else if (_lineStart.Y >= _lineEnd.Y) // X轴相等的情况
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineStart, seglineEnd);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineEnd, _lineStart);
                        }
                    }
                    if (IsExtendLeftLine)
                    {
                        // Left extension runs from the left clipped point to whichever endpoint
                        // has the larger X, so the drawn piece also covers the segment itself.
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineStart, _lineEnd);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, pen, seglineStart, _lineStart);
                        }
                    }
                    if (IsExtendRightLine)
                    {
                        // Right extension runs from the endpoint with the smaller X to the right
                        // clipped point.
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineStart, seglineEnd);
                        }
                        else
                        {
                            DrawTwoPointLine(drawingContext, pen, _lineEnd, seglineEnd);
                        }
                    }
                }
                // Extended lines get their Shareable state from VertifyShareable with the clipped
                // points, while a plain segment is simply marked shareable.
                VertifyShareable(seglineStart, seglineEnd, false);
            }
            else
            {
                DrawTwoPointLine(drawingContext, pen, _lineStart, _lineEnd);
                Shareable = true;
            }
        }

        // 绘制箭头
        public void DrawArrowSegment(DrawingContext drawingContext)
        {
            var startPt = _lineStart;
            var endPt = _lineEnd;
            // 画箭头，这个有公式，直接使用吧
            if (IsArrowEnd || IsArrowStart)
            {
                // A new frozen pen in the drawing's brush and LineThickness is made on each call
                // that draws an arrow.
                var pen = Pens.CreateFrozenPen(GetBrush(), LineThickness, null);
                var lineAngle = Math.Atan2(endPt.Y - startPt.Y, endPt.X - startPt.X);
                // Each barb base sits 10 px back along the line, and atan2(7, lineLength) turns it
                // about 7 px off the axis. Example: (0,0) to (110,0) gives lineLength 100 and an
                // angle of about 0.07 rad, so the barbs run from about (99.76, ±6.98) to (110,0).
                var lineLength = Math.Sqrt((endPt.X - startPt.X) * (endPt.X - startPt.X) + (endPt.Y - startPt.Y) * (endPt.Y - startPt.Y)) - 10;
                var angle = Math.Atan2(7, lineLength);
                if (IsArrowEnd)
                {
                    // Convert.ToSingle rounds the barb coordinates to float precision before they
                    // become WPF doubles again.
                    var startPt1 = new Point((float)Convert.ToSingle(startPt.X + lineLength * Math.Cos(lineAngle - angle)), (float)Convert.ToSingle(startPt.Y + lineLength * Math.Sin(lineAngle - angle)));
                    var endPt1 = new Point((float)Convert.ToSingle(startPt.X + lineLength * Math.Cos(lineAngle + angle)), (float)Convert.ToSingle(startPt.Y + lineLength * Math.Sin(lineAngle + angle)));
                    DrawTwoPointLine(drawingContext, pen, endPt1, endPt);
                    DrawTwoPointLine(drawingContext, pen, startPt1, endPt);
                }
                if (IsArrowStart)
                {
                    // The start arrow mirrors the end arrow: its barb bases are measured back from
                    // the end point, so they land about 10 px from the start.
                    var tmpEnd2 = new Point((float)Convert.ToSingle(endPt.X - lineLength * Math.Cos(lineAngle - angle)), (float)Convert.ToSingle(endPt.Y - lineLength * Math.Sin(lineAngle - angle)));
                    var tmpEnd1 = new Point((float)Convert.ToSingle(endPt.X - lineLength * Math.Cos(lineAngle + angle)), (float)Convert.ToSingle(endPt.Y - lineLength * Math.Sin(lineAngle + angle)));
                    DrawTwoPointLine(drawingContext, pen, tmpEnd1, startPt);
                    DrawTwoPointLine(drawingContext, pen, tmpEnd2, startPt);
                }
            }
        }

        /// <summary>
        /// 判断射线或线段是否包含点击的这个点
        /// </summary>
        public bool IsLineSegementContain(Point point)
        {
            // A start of exactly (0,0) always misses, as does a plain segment that
            // FixedGraphicsIsOutArea reports as out of the area.
            if (_lineStart.X == 0 && _lineStart.Y == 0) return false;
            if ((!IsExtendLeftLine) && (!IsExtendRightLine) && (!IsExtendStart) && (!IsExtendEnd) && FixedGraphicsIsOutArea(_lineStart, _lineEnd)) return false;
            // The plain segment is loaded first and stays in place when no extension flag is set.
            _lineGeometry.StartPoint = _lineStart;
            _lineGeometry.EndPoint = _lineEnd;
            if ((IsExtendLeftLine) || (IsExtendRightLine) || (IsExtendStart) || (IsExtendEnd))
            {
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                Point _tmpStart, _tmpEnd, seglineStart, seglineEnd;
                seglineStart = _tmpStart = _lineStart;
                seglineEnd = _tmpEnd = _lineEnd;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _tmpStart, _tmpEnd, ref seglineStart, ref seglineEnd);
                if ((IsExtendLeftLine && IsExtendRightLine) || (IsExtendStart && IsExtendEnd))
                {
                    _lineGeometry.StartPoint = seglineStart;
                    _lineGeometry.EndPoint = seglineEnd;
                }
                else
                {
                    // These branches assign the geometry one after another in the order left,
                    // right, start, end, so when several flags are set, only the last one's piece
                    // is tested. Example: IsExtendLeftLine and IsExtendEnd together test only the
                    // end ray.
                    if (IsExtendLeftLine)
                    {
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = seglineStart;
                            _lineGeometry.EndPoint = _lineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = seglineStart;
                            _lineGeometry.EndPoint = _lineStart;
                        }
                    }

                    if (IsExtendRightLine)
                    {
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = _lineStart;
                            _lineGeometry.EndPoint = seglineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = _lineEnd;
                            _lineGeometry.EndPoint = seglineEnd;
                        }
                    }
                    if (IsExtendStart)
                    {
                        if (_lineStart.X < _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = seglineStart;
                            _lineGeometry.EndPoint = _lineEnd;
                        }
                        else if (_lineStart.X > _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = _lineEnd;
                            _lineGeometry.EndPoint = seglineEnd;
                        }
                        else if (_lineStart.Y >= _lineEnd.Y) // X轴相等的情况
                        {
                            _lineGeometry.StartPoint = seglineStart;
                            _lineGeometry.EndPoint = _lineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = _lineEnd;
                            _lineGeometry.EndPoint = seglineStart;
                        }
                    }
                    if (IsExtendEnd)
                    {
                        if (_lineStart.X < _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = _lineStart;
                            _lineGeometry.EndPoint = seglineEnd;
                        }
                        else if (_lineStart.X > _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = seglineStart;
                            _lineGeometry.EndPoint = _lineStart;
                        }
                        else if (_lineStart.Y >= _lineEnd.Y) // X轴相等的情况
                        {
                            _lineGeometry.StartPoint = _lineStart;
                            _lineGeometry.EndPoint = seglineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = seglineEnd;
                            _lineGeometry.EndPoint = _lineStart;
                        }
                    }
                }
            }
            // Uses the same pen as the other hit tests, so the tolerance matches whatever segment
            // was chosen above.
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        #region 判断是否在视图范围内
        public bool IsOutRange(Point point, Rect plotArea)
        {
            // Returns false, meaning nothing can be hit, when the start is (0,0), when a segment
            // without horizontal extension is out of the area, or when a one-sided extension has
            // both ends beyond that side of the plot area. Every other case returns true.
            if (_lineStart.X == 0 && _lineStart.Y == 0) return false;
            if ((!IsExtendLeftLine) && (!IsExtendRightLine) && FixedGraphicsIsOutArea(_lineStart, _lineEnd)) return false;
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return false;
            }
            else if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return false;
            }

            return true;
        }
        #endregion

        // 横线族线段选择相关
        public bool IsMultiHorizonLineContains(Point point, bool hasTwoLine)
        {
            // A false from IsOutRange ends the test before any geometry is built.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (!IsOutRange(point, plotArea)) return false;

            double leftX, rightX;
            // Both horizontal lines share the leftX and rightX span from GetHorizontalExtendPoint:
            // the first at the start's Y and the optional second at the end's Y.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out leftX, out rightX);
            var _linePos1Start = new Point(leftX, _lineStart.Y);
            var _linePos1End = new Point(rightX, _lineStart.Y);
            _lineGeometry.StartPoint = _linePos1Start;
            _lineGeometry.EndPoint = _linePos1End;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            if (hasTwoLine)
            {
                var _linePos2Start = new Point(leftX, _lineEnd.Y);
                var _linePos2End = new Point(rightX, _lineEnd.Y);
                _lineGeometry.StartPoint = _linePos2Start;
                _lineGeometry.EndPoint = _linePos2End;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }
            // When neither endpoint line is hit, the checked LineConfigs levels are tested across
            // the same span.
            return IsContainLine(point, leftX, rightX);
        }
        #endregion

        #region 两点工具的索引操作
        public void DrawKeyPointIndexMark(DrawingContext drawingContext, Brush brush)
        {
            // Labels 1 and 2 sit 5 px left of and 10 px below their points, and only while key
            // points are being set.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 10), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 10), brush);
            }
        }

        // 加速阻力线特殊的索引
        public void DrawSpeedMultiKeyPointIndex(DrawingContext drawingContext, Brush brush)
        {
            if (SettingKeyPoints)
            {
                // Label 1 goes above the start (y − 20) when the end is lower on screen and below
                // it (y + 8) otherwise. It goes right of the start (+6) when the end lies left of
                // it and left of it (−16) otherwise, which keeps the label on the side away from
                // the line. Example: start (100,100) and end (200,150) put the label at (84,80).
                if (_lineEnd.Y > _lineStart.Y)
                {
                    if (_lineEnd.X < _lineStart.X)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X + 6, _lineStart.Y - 20), brush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 16, _lineStart.Y - 20), brush);
                    }
                }
                else
                {
                    if (_lineEnd.X < _lineStart.X)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X + 6, _lineStart.Y + 8), brush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 16, _lineStart.Y + 8), brush);
                    }
                }
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
        }
        #endregion

        #region 横线族两点处理，存在变形、形变的情况，需要固定在某一条水平线上
        public void MoveToHorizonTwoPoint(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            // The two points are held at least one candle spacing apart horizontally, while Y
            // moves freely. Example: with a spacing of 8, end X 100 and pointer X 104, the gap of
            // 4 is under 8 and the pointer is to the right, so X becomes 108.
            var space = GetSingleKLineSpace();
            if (handleNumber == (int)DrawLinePointType.ONE)
            {
                if (Math.Abs(point.X - _lineEnd.X) < space)
                {
                    // A tie (pointer X equal to the end's X) pushes the start to the left, because
                    // this test is strict.
                    if (point.X > _lineEnd.X)
                    {
                        point.X = _lineEnd.X + space;
                    }
                    else
                    {
                        point.X = _lineEnd.X - space;
                    }
                }
                _lineStart = point;
            }
            else
            {
                if (Math.Abs(point.X - _lineStart.X) < space)
                {
                    // Here a tie pushes the end to the right, because this test uses >=.
                    if (point.X >= _lineStart.X)
                    {
                        point.X = _lineStart.X + space;
                    }
                    else
                    {
                        point.X = _lineStart.X - space;
                    }
                }
                _lineEnd.X = point.X;
                _lineEnd.Y = point.Y;
            }
            ReloadKeyPointsList();
        }
        #endregion

    }
}
