/*
 * Holds the start and end points of a two-point drawing tool and supplies the drawing, hit-testing
 * and handle-moving logic its subclasses share. KeyPoints mirrors the two fields through
 * ReloadKeyPointsList, and every handle move, drag or Shift-constrained move ends by rebuilding
 * it. DrawLineSegment and IsLineSegementContain build the same segment, optionally extended with
 * DrawlineUtil.GetSeglineByTwoPoints, so the hit area matches the drawn line.
 * IsMultiHorizonLineContains first checks IsOutRange, then hit-tests horizontal lines at the start
 * Y, optionally the end Y, and each checked scale config. A single _lineGeometry is reused and
 * overwritten by every hit test.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public abstract class TwoPointGraphicsBase : GraphicsBase
    {
        protected Point _lineStart;
        protected Point _lineEnd;
        protected LineGeometry _lineGeometry;
        protected Pen _hitTestPen;

        public TwoPointGraphicsBase(Point start, Point end)
        {
            _lineStart = start;
            _lineEnd = end;
            // Reads only the two points, so the list is filled before the geometry and pen exist.
            ReloadKeyPointsList();
            _lineGeometry = new LineGeometry();
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        public override int HandleCount
        {
            get { return 2; }
        }
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any handle number other than 1 maps to the end point, and the shared AnchorPoint is
            // overwritten on each call.
            if (handleNumber == 1)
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
            return handleNumber == 1 || handleNumber == 2 ? Cursors.SizeNWSE : HelperFunctions.DefaultCursor;
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Both X values go to CanMove, so the segment moves as a whole or not at all.
            if (CanMove(new List<double>() { _lineStart.X, _lineEnd.X }, deltaX, true))
            {
                _lineStart.X += deltaX;
                _lineStart.Y += deltaY;
                _lineEnd.X += deltaX;
                _lineEnd.Y += deltaY;
                ReloadKeyPointsList();
            }
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(_lineStart);
            KeyPoints.Add(_lineEnd);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);

            if (handleNumber == 1)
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
            // A one-entry list updates only the start. The end keeps its value, is re-snapped for
            // cross-period lines unless either coordinate is -1, and the list is rebuilt to two
            // entries. Counts other than 1 and 2 return false and change nothing.
            if (this.KeyPoints.Count == 1)
            {
                _lineStart = this.KeyPoints[0];
                //周期线
                if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1)
                {
                    _lineEnd = FixMousePoint(_lineEnd, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 2)
            {
                _lineStart = this.KeyPoints[0];
                _lineEnd = this.KeyPoints[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hit-tests each checked config as a horizontal line at its FirstPoint.Y, spanning leftX
        /// to rightX, and returns on the first hit. Unchecked configs are skipped.
        /// </summary>
        private bool IsContainLine(Point point, double leftX, double rightX)
        {
            foreach (var lineConfig in LineConfigs)
            {
                if (lineConfig.IsChecked)
                {
                    Point breakLineFirstPoint = new Point(leftX, lineConfig.FirstPoint.Y);
                    Point breakLineSecondPoint = new Point(rightX, lineConfig.FirstPoint.Y);
                    _lineGeometry.StartPoint = breakLineFirstPoint;
                    _lineGeometry.EndPoint = breakLineSecondPoint;
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void EnableShiftMoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);

            // Equals requires Shift alone; Shift combined with another modifier takes the
            // unconstrained branches below.
            if (Keyboard.Modifiers.Equals(ModifierKeys.Shift))
            {
                if (handleNumber == 1)
                {
                    // Snaps to vertical when the slope to the other end is steeper than 45
                    // degrees, and to horizontal otherwise. With the end at (0,0), a point at
                    // (3,10) has slope 3.33 and becomes (0,10), while (10,3) becomes (10,0). Equal
                    // X gives an infinite slope and snaps vertical. If both coordinates are equal,
                    // 0/0 is NaN, the comparison is false, and the point stays put.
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
            else if (handleNumber == 1)
            {
                _lineStart = point;
            }
            else
            {
                _lineEnd = point;
            }
            ReloadKeyPointsList();
        }

        /// <summary>
        /// An unextended segment that FixedGraphicsIsOutArea reports as outside the plot is not
        /// drawn; extended segments skip that check.
        /// </summary>
        public void DrawLineSegment(DrawingContext drawingContext)
        {
            //如果获取的坐标不在显示的界面上，则退出
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            var drawingBrush = GetBrush();
            Pen drawPen = Theme.Pens.CreateFrozenPen(drawingBrush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));
            
            //向左向右延长
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                var plotareaRect = ChartFunction.PlotAreaData().GetPlotArea();
                var startPoint = _lineStart;
                var endPoint = _lineEnd;
                Point leftPoint = startPoint;
                Point rightPoint = endPoint;
                // leftPoint and rightPoint start as the two ends and are replaced by the helper
                // using the plot area.
                DrawlineUtil.GetSeglineByTwoPoints(plotareaRect, startPoint, endPoint, ref leftPoint, ref rightPoint);
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                    DrawTwoPointLine(drawingContext, drawPen, leftPoint, rightPoint);
                    return;
                }
                // Both flags true has already returned, so only one of these two blocks draws.
                // Left extension runs from leftPoint to whichever end has the larger X; right
                // extension runs from the end with the smaller X to rightPoint.
                if (IsExtendLeftLine)
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        DrawTwoPointLine(drawingContext, drawPen, leftPoint, _lineEnd);
                    }
                    else
                    {
                        DrawTwoPointLine(drawingContext, drawPen, leftPoint, _lineStart);
                    }
                }
                if (IsExtendRightLine)
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        DrawTwoPointLine(drawingContext, drawPen, _lineStart, rightPoint);
                    }
                    else
                    {
                        DrawTwoPointLine(drawingContext, drawPen, _lineEnd, rightPoint);
                    }
                }
            }
            else //只画出自己起点和终点之间
            {
                DrawTwoPointLine(drawingContext, drawPen, _lineStart, _lineEnd);
            }
        }

        /// <summary>
        /// 该线段是否包含point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool IsLineSegementContain(Point point)
        {
            //如果当前线被删除(可用point为0表示)或在area外
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            //如果该线段不能延伸，且位置不全在plotarea的区域内
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }

            _lineGeometry.StartPoint = _lineStart;
            _lineGeometry.EndPoint = _lineEnd;
            // Rebuilds the same segment that DrawLineSegment draws, so what is hit matches what is
            // visible. Unextended lines keep the raw start and end set just above.
            if (IsExtendLeftLine || IsExtendRightLine)   //向左向右延长后在绘制
            {
                var plotareaRect = ChartFunction.PlotAreaData().GetPlotArea();
                var startPoint = _lineStart;
                var endPoint = _lineEnd;
                Point leftPoint = startPoint;
                Point rightPoint = endPoint;
                DrawlineUtil.GetSeglineByTwoPoints(plotareaRect, startPoint, endPoint, ref leftPoint, ref rightPoint);
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                    _lineGeometry.StartPoint = leftPoint;
                    _lineGeometry.EndPoint = rightPoint;
                }
                else
                {
                    // Only one flag can be true in this branch, so exactly one of the two blocks
                    // below sets the geometry.
                    if (IsExtendLeftLine)
                    {
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = leftPoint;
                            _lineGeometry.EndPoint = _lineEnd;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = leftPoint;
                            _lineGeometry.EndPoint = _lineStart;
                        }
                    }
                    if (IsExtendRightLine)
                    {
                        if (_lineStart.X <= _lineEnd.X)
                        {
                            _lineGeometry.StartPoint = _lineStart;
                            _lineGeometry.EndPoint = rightPoint;
                        }
                        else
                        {
                            _lineGeometry.StartPoint = _lineEnd;
                            _lineGeometry.EndPoint = rightPoint;
                        }
                    }
                }
            }
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        /// <summary>
        /// Returns false for a removed line and for one lying wholly outside on a side it does not
        /// extend toward; otherwise it returns true, and with both flags set every placed line
        /// passes. For example, with the plot's Left at 50 and only left extension, start and end X
        /// of 20 and 40 return false, while an end X of 60 returns true.
        /// </summary>
        public bool IsOutRange(Point point, Rect plotArea)
        {
            //如果当前线被删除(可用point为0表示)或在area外
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            //如果该线段不能延伸，且位置不全在plotarea的区域内   
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }
            //左true右false，区域的左侧边与起点重叠，不绘制
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return false;
            }
            //反之
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return false;
            }
            return true;
        }

        public bool IsMultiHorizonLineContains(Point point, bool hasTwoLine)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // A false result from IsOutRange means there is nothing to hit, so the method ends
            // early.
            if (!IsOutRange(point, plotArea))
            {
                return false;
            }
            double breakLineFirstX;
            double breakLineSecondX;
            // The horizontal span computed here is shared by the start line, the end line and
            // every scale line below.
            this.GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out breakLineFirstX, out breakLineSecondX);
            Point breakLineFirstPoint = new Point(breakLineFirstX, _lineStart.Y);
            Point breakLineSecondPoint = new Point(breakLineSecondX, _lineStart.Y);
            _lineGeometry.StartPoint = breakLineFirstPoint;
            _lineGeometry.EndPoint = breakLineSecondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // hasTwoLine adds a second horizontal line at the end point's Y, over the same span.
            if (hasTwoLine)
            {
                Point secondebreakLineFrist = new Point(breakLineFirstX, _lineEnd.Y);
                Point secondbreakLineSecond = new Point(breakLineSecondX, _lineEnd.Y);
                _lineGeometry.StartPoint = secondebreakLineFrist;
                _lineGeometry.EndPoint = secondbreakLineSecond;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }

            // Falls back to the checked scale configs, each tested at its own Y.
            return IsContainLine(point, breakLineFirstX, breakLineSecondX);
        }

        public void DrawKeyPointIndexMark(DrawingContext drawingContext, Brush brush)
        {
            if (SettingKeyPoints)
            {
                // Labels sit 5 px left of and 10 px below each end, and appear only while key
                // points are being set.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 10), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 10), brush);
            }
        }

        public void DrawSpeedMultiKeyPointIndex(DrawingContext drawingContext, Brush brush)
        {
            if (SettingKeyPoints)
            {
                // Screen Y grows downward, so end.Y > start.Y means the end is lower. Label 1 then
                // goes 20 px above the start; otherwise it goes 8 px below. It sits 6 px right of
                // the start when the end is to the left, and 16 px left of it otherwise.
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

        public void MoveToHorizonTwoPoint(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            // Keeps the two ends at least one GetSingleKLineSpace width apart horizontally,
            // pushing the moved X out to exactly that gap.
            var single_kline_space = this.GetSingleKLineSpace();

            if (handleNumber == 1)
            {
                // With a space of 8 and the end at X 100, a start dropped at 104 becomes 108 and
                // one at 97 becomes 92. An exact match at 100 goes to 92 here, while the
                // end-handle branch below sends an exact match to the plus side.
                if (Math.Abs(point.X - _lineEnd.X) < single_kline_space)
                {
                    if (point.X > _lineEnd.X)
                    {
                        point.X = _lineEnd.X + single_kline_space;
                    }
                    else
                    {
                        point.X = _lineEnd.X - single_kline_space;
                    }
                }
                _lineStart = point;
            }
            else
            {
                if (Math.Abs(point.X - _lineStart.X) < single_kline_space)
                {
                    if (point.X >= _lineStart.X)
                    {
                        point.X = _lineStart.X + single_kline_space;
                    }
                    else
                    {
                        point.X = _lineStart.X - single_kline_space;
                    }
                }
                // Y is taken from the snapped point, with no minimum vertical gap enforced.
                _lineEnd.X = point.X;
                _lineEnd.Y = point.Y;
            }

            this.ReloadKeyPointsList();
        }
    }
}
