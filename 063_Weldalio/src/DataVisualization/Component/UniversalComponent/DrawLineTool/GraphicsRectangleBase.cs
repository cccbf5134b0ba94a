/*
 * Holds a rectangle drawing tool as four edge coordinates that may be stored in either order, for
 * example left greater than right after a drag across. TargetRectangle normalizes them for
 * drawing. ReloadKeyPointsList rebuilds LineStart, LineEnd and the two KeyPoints from the edges
 * after every edit. Eight handles sit on the corners and edge midpoints, numbered clockwise from
 * top-left, and holding Shift while dragging makes the height follow the width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        /// <summary>
        /// Raw edge values in screen coordinates; nothing here keeps left no greater than right or
        /// top no greater than bottom.
        /// </summary>
        protected double _rectangleLeft;
        protected double _rectangleTop;
        protected double _rectangleRight;
        protected double _rectangleBottom;
        public Point LineStart { get; set; }

        public Point LineEnd { get; set; }
        /// <summary>
        /// 由两个点重新设置关键点
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // KeyPoints always ends up holding exactly the stored top-left and bottom-right
            // corners, in that order.
            this.KeyPoints.Clear();
            this.LineStart = new Point(_rectangleLeft, _rectangleTop);
            this.LineEnd = new Point(_rectangleRight, _rectangleBottom);
            this.KeyPoints.Add(LineStart);
            this.KeyPoints.Add(LineEnd);
        }

        /// <summary>
        /// 通过关键点重新设置顶角点
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // With one key point, the start is reset from it, and in cross-period mode the end is
            // re-snapped by FixMousePoint unless a coordinate is -1. The edges are then rebuilt
            // from start and end.
            if (KeyPoints.Count == 1) //跨周期画线
            {
                //如果只有一个点，起始点重新设定，结束点放到当前鼠标位置
                this.LineStart = KeyPoints[0];
                if (this.IsCrossPeriodLine)
                {
                    if (LineEnd.X != -1 && LineEnd.Y != -1)
                        LineEnd = FixMousePoint(LineEnd);
                }
                _rectangleLeft = LineStart.X;
                _rectangleTop = LineStart.Y;
                _rectangleRight = LineEnd.X;
                _rectangleBottom = LineEnd.Y;
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2 || KeyPoints.Count == 4)//双指针画线
            {
                this.LineStart = KeyPoints[0];
                this.LineEnd = KeyPoints[1];
                _rectangleLeft = LineStart.X;
                _rectangleTop = LineStart.Y;
                _rectangleRight = LineEnd.X;
                _rectangleBottom = LineEnd.Y;
                return true;
            }
            return false;
        }

        protected GraphicsRectangleBase() { }

        /// <summary>
        /// 对外公布的一个矩形
        /// </summary>
        public Rect TargetRectangle
        {
            get
            {
                double targetLeft, targetTop;
                double width, height;
                // Picks the smaller coordinate on each axis as the origin and the absolute
                // difference as the size. Example: left 200, right 100, top 50, bottom 80 gives
                // Rect(100, 50, 100, 30).
                if (_rectangleLeft <= _rectangleRight)
                {
                    targetLeft = _rectangleLeft;
                    width = _rectangleRight - _rectangleLeft;
                }
                else
                {
                    targetLeft = _rectangleRight;
                    width = _rectangleLeft - _rectangleRight;
                }
                if (_rectangleTop <= _rectangleBottom)
                {
                    targetTop = _rectangleTop;
                    height = _rectangleBottom - _rectangleTop;
                }
                else
                {
                    targetTop = _rectangleBottom;
                    height = _rectangleTop - _rectangleBottom;
                }
                return new Rect(targetLeft, targetTop, width, height);
            }
        }

        public override int HandleCount
        {
            get { return 8; }
        }

        /// <summary>
        /// 得到某个拖拽点的位置
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            double xPos, yPos;
            // Midpoints feed the edge-centre handles 2, 4, 6 and 8.
            double centerXPos = (_rectangleRight + _rectangleLeft) / 2;
            double centerYPos = (_rectangleBottom + _rectangleTop) / 2;
            // Default is top-left, so a handle number outside 1 to 8 reports the top-left corner
            // and leaves IsKeyPoint unchanged.
            xPos = _rectangleLeft;
            yPos = _rectangleTop;
            switch (handleNumber)
            {
                case 1:
                    xPos = _rectangleLeft;
                    yPos = _rectangleTop;
                    // Only handles 1 and 5, the stored start and end corners, are marked as key
                    // points.
                    AnchorPoint.IsKeyPoint = true;
                    break;
                case 2:
                    xPos = centerXPos;
                    yPos = _rectangleTop;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 3:
                    xPos = _rectangleRight;
                    yPos = _rectangleTop;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 4:
                    xPos = _rectangleRight;
                    yPos = centerYPos;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 5:
                    xPos = _rectangleRight;
                    yPos = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = true;
                    break;
                case 6:
                    xPos = centerXPos;
                    yPos = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 7:
                    xPos = _rectangleLeft;
                    yPos = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 8:
                    xPos = _rectangleLeft;
                    yPos = centerYPos;
                    AnchorPoint.IsKeyPoint = false;
                    break;
            }
            AnchorPoint.Point = new Point(xPos, yPos); //控制点的位置
            return AnchorPoint;
        }

        /// <summary>
        /// 得到某个拖拽点的外观
        /// </summary>
        /// <param name="handleNumber">句柄编号</param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Corner handles use diagonal cursors and edge-midpoint handles use straight ones,
            // matching the direction each handle resizes.
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNS;
                case 3:
                    return Cursors.SizeNESW;
                case 4:
                    return Cursors.SizeWE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNS;
                case 7:
                    return Cursors.SizeNESW;
                case 8:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// 通过拖拽关键点改变面积大小
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point is snapped first, so every edge set below uses snapped coordinates.
            point = FixMousePoint(point);

            switch (handleNumber)
            {
                case 1:
                    _rectangleLeft = point.X;
                    //如果是45度画线，就根据top - bottom的大小来计算left -right
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            double width = _rectangleRight - _rectangleLeft;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                // Height is set equal to the new width and keeps its current
                                // direction. Example: right 200 with left dragged to 150 gives
                                // width 50; with top 0 and bottom 100, top becomes 50.
                                _rectangleTop = _rectangleBottom - width;
                            }
                            else
                            {
                                _rectangleTop = _rectangleBottom + width;
                            }
                        }
                        else
                        {
                            double width = _rectangleLeft - _rectangleRight;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                _rectangleTop = _rectangleBottom - width;
                            }
                            else
                            {
                                _rectangleTop = _rectangleBottom + width;
                            }
                        }
                    }
                    else
                    {
                        _rectangleTop = point.Y;
                    }

                    break;
                case 2:
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // Shift on the top-middle handle works the other way round: the new height
                        // sets the width by moving the right edge.
                        double width = Math.Abs(_rectangleBottom - point.Y);
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            _rectangleRight = _rectangleLeft + width;
                        }
                        else
                        {
                            _rectangleRight = _rectangleLeft - width;
                        }

                        _rectangleTop = point.Y;
                    }
                    else
                    {
                        _rectangleTop = point.Y;
                    }
                    break;
                case 3:
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // The top-right corner takes its width from the mouse X and moves the top
                        // edge to match, while the bottom stays fixed.
                        double width = Math.Abs(point.X - _rectangleLeft);
                        if (_rectangleTop <= _rectangleBottom)
                        {
                            _rectangleTop = _rectangleBottom - width;
                        }
                        else
                        {
                            _rectangleTop = _rectangleBottom + width;
                        }

                        _rectangleRight = point.X;
                    }
                    else
                    {
                        _rectangleRight = point.X;
                        _rectangleTop = point.Y;
                    }
                    break;
                case 4:
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // On the right-middle handle with Shift, the bottom is moved when top is
                        // above bottom. Otherwise the top is placed at bottom plus the width.
                        double width = Math.Abs(point.X - _rectangleLeft);
                        if (_rectangleTop <= _rectangleBottom)
                        {
                            _rectangleBottom = _rectangleTop + width;
                        }
                        else
                        {
                            _rectangleTop = _rectangleBottom + width;
                        }

                        _rectangleRight = point.X;
                    }
                    else
                    {
                        _rectangleRight = point.X;
                    }
                    break;
                case 5:
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // The bottom-right corner keeps the top fixed and moves the bottom so that
                        // height equals width.
                        double width = Math.Abs(point.X - _rectangleLeft);
                        if (_rectangleTop <= _rectangleBottom)
                        {
                            _rectangleBottom = _rectangleTop + width;
                        }
                        else
                        {
                            _rectangleBottom = _rectangleTop - width;
                        }
                        _rectangleRight = point.X;
                    }
                    else
                    {
                        _rectangleRight = point.X;
                        _rectangleBottom = point.Y;
                    }
                    break;
                case 6:
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // The bottom-middle handle uses the new height as the width by moving the
                        // right edge, mirroring handle 2.
                        double width = Math.Abs(point.Y - _rectangleTop);
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            _rectangleRight = _rectangleLeft + width;
                        }
                        else
                        {
                            _rectangleRight = _rectangleLeft - width;
                        }
                        _rectangleBottom = point.Y;
                    }
                    else
                    {
                        _rectangleBottom = point.Y;
                    }
                    break;
                case 7:
                    // The left edge moves first, so the width used below already includes the
                    // drag.
                    _rectangleLeft = point.X;
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            double width = _rectangleRight - _rectangleLeft;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                _rectangleBottom = _rectangleTop + width;
                            }
                            else
                            {
                                _rectangleBottom = _rectangleTop - width;
                            }
                        }
                        else
                        {
                            double width = _rectangleLeft - _rectangleRight;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                _rectangleBottom = _rectangleTop + width;
                            }
                            else
                            {
                                _rectangleBottom = _rectangleTop - width;
                            }
                        }
                    }
                    else
                    {
                        _rectangleBottom = point.Y;
                    }
                    break;
                case 8:
                    // Without Shift, the left-middle handle changes only the left edge; with
                    // Shift, the bottom follows the new width.
                    _rectangleLeft = point.X;
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            double width = _rectangleRight - _rectangleLeft;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                _rectangleBottom = _rectangleTop + width;
                            }
                            else
                            {
                                _rectangleBottom = _rectangleTop - width;
                            }
                        }
                        else
                        {
                            double width = _rectangleLeft - _rectangleRight;
                            if (_rectangleTop <= _rectangleBottom)
                            {
                                _rectangleBottom = _rectangleTop + width;
                            }
                            else
                            {
                                _rectangleBottom = _rectangleTop - width;
                            }
                        }
                    }
                    break;
            }

            // Rebuilds LineStart, LineEnd and KeyPoints from the edited edges, so they never lag
            // behind a handle drag.
            ReloadKeyPointsList();
        }

        /// <summary>
        /// 鼠标拖住矩形本身
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The whole shape moves only while selected and only if CanMove accepts the horizontal
            // delta for both X edges; the vertical delta is applied without a check in this code.
            // All four edges shift together, so the size is kept.
            if (CanMove(new List<double> { _rectangleLeft, _rectangleRight }, deltaX) && IsSelected)
            {
                _rectangleLeft = _rectangleLeft + deltaX;
                _rectangleRight = _rectangleRight + deltaX;
                _rectangleTop = _rectangleTop + deltaY;
                _rectangleBottom = _rectangleBottom + deltaY;

                ReloadKeyPointsList();
            }
        }
    }
}
