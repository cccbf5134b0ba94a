/*
 * Base for rectangle-shaped drawings. The shape is held as four screen-space edge values that are
 * not kept in order, so _rectangleLeft may end up right of _rectangleRight after a drag. LineStart
 * and LineEnd mirror the corners (left, top) and (right, bottom): ReloadKeyPointsList rebuilds
 * them from the edges, and ReSetKeyPoints copies key points back into the edges. Eight handles,
 * the four corners and four edge midpoints, are resized by MoveHandleTo, where holding Shift alone
 * forces a square. TargetRectangle turns the edges into a Rect with non-negative size.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 矩形类图形基类
    /// </summary>
    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        /// <summary>
        /// Raw edge values that are never reordered. "Left" and "top" name the stored corner, not
        /// necessarily the side on screen.
        /// </summary>
        protected double _rectangleLeft;
        protected double _rectangleTop;
        protected double _rectangleRight;
        protected double _rectangleBottom;

        /// <summary>
        /// 矩形区域左上角的点。注意设置顺序，应先于 LineEnd 设置
        /// </summary>
        public Point LineStart { get; set; }
        /// <summary>
        /// 矩形区域右下角的点。注意设置顺序，应后于 LineStart 设置
        /// </summary>
        public Point LineEnd { get; set; }

        /// <summary>
        /// Rebuilds both corners from the edges. A value assigned to LineStart or LineEnd is
        /// therefore lost here unless it was first copied into the edge fields, as ReSetKeyPoints
        /// does.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            LineStart = new Point(_rectangleLeft, _rectangleTop);
            LineEnd = new Point(_rectangleRight, _rectangleBottom);
            KeyPoints.Add(LineStart);
            KeyPoints.Add(LineEnd);
        }

        public override bool ReSetKeyPoints()
        {
            // With one key point, only the start corner moves. For cross-period shapes the end
            // corner is re-fixed with FixMousePoint, unless either of its coordinates is -1.
            if (KeyPoints.Count == 1)
            {
                LineStart = KeyPoints[0];
                if (IsCrossPeriodLine)
                {
                    if (LineEnd.X != -1 && LineEnd.Y != -1)
                    {
                        LineEnd = FixMousePoint(LineEnd, out _, true);
                    }
                }
                _rectangleLeft = LineStart.X;
                _rectangleTop = LineStart.Y;
                _rectangleRight = LineEnd.X;
                _rectangleBottom = LineEnd.Y;
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                // With two key points both corners are copied. KeyPoints already holds them, so no
                // reload is needed. Other counts change nothing and return false.
                LineStart = KeyPoints[0];
                LineEnd = KeyPoints[1];

                _rectangleLeft = LineStart.X;
                _rectangleTop = LineStart.Y;
                _rectangleRight = LineEnd.X;
                _rectangleBottom = LineEnd.Y;
                return true;
            }
            return false;
        }

        public Rect TargetRectangle
        {
            get
            {
                double xLeft, yTop, width, height;
                // Picks the smaller edge on each axis as the origin. For example, left 200, right
                // 100, top 50 and bottom 80 give Rect(100, 50, 100, 30).
                if (_rectangleLeft <= _rectangleRight)
                {
                    xLeft = _rectangleLeft;
                    width = _rectangleRight - _rectangleLeft;
                }
                else
                {
                    xLeft = _rectangleRight;
                    width = _rectangleLeft - _rectangleRight;
                }
                if (_rectangleTop <= _rectangleBottom)
                {
                    yTop = _rectangleTop;
                    height = _rectangleBottom - _rectangleTop;
                }
                else
                {
                    yTop = _rectangleBottom;
                    height = _rectangleTop - _rectangleBottom;
                }
                return new Rect(xLeft, yTop, width, height);
            }
        }

        public override int HandleCount
        {
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// Handles go clockwise from the stored (left, top) corner: 1 is that corner, 2 the top
        /// middle, 3 (right, top), 4 the right middle, 5 (right, bottom), 6 the bottom middle, 7
        /// (left, bottom) and 8 the left middle.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            double xCenter = (_rectangleRight + _rectangleLeft) / 2;
            double yCenter = (_rectangleBottom + _rectangleTop) / 2;
            double x = _rectangleLeft, y = _rectangleTop;
            switch (handleNumber)
            {
                case 1:
                    x = _rectangleLeft;
                    y = _rectangleTop;
                    // Only handles 1 and 5, the two stored corners, are key points. A number
                    // outside 1–8 returns the top-left position without setting IsKeyPoint.
                    AnchorPoint.IsKeyPoint = true;
                    break;
                case 2:
                    x = xCenter;
                    y = _rectangleTop;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 3:
                    x = _rectangleRight;
                    y = _rectangleTop;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 4:
                    x = _rectangleRight;
                    y = yCenter;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 5:
                    x = _rectangleRight;
                    y = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = true;
                    break;
                case 6:
                    x = xCenter;
                    y = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 7:
                    x = _rectangleLeft;
                    y = _rectangleBottom;
                    AnchorPoint.IsKeyPoint = false;
                    break;
                case 8:
                    x = _rectangleLeft;
                    y = yCenter;
                    AnchorPoint.IsKeyPoint = false;
                    break;
            }
            AnchorPoint.Point = new Point(x, y);
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Corners get diagonal cursors and edge midpoints get single-axis cursors, matching
            // the arrangement in GetHandle.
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

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point is snapped with FixMousePoint before any edge is changed.
            point = FixMousePoint(point, out _, adjust: true);
            switch (handleNumber)
            {
                case 1:
                    _rectangleLeft = point.X;
                    // Only Shift with no other modifier forces a square; Shift+Ctrl takes the free
                    // path.
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // The height is set to the new width, with top kept on the same side of
                        // bottom as before. For example, left 100, right 160, top 50 and bottom
                        // 200 give a width of 60 and top 140.
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            double width = _rectangleRight - _rectangleLeft;
                            if (_rectangleTop <= _rectangleBottom)
                            {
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
                        // The height is taken from the mouse, and right is moved so the width
                        // matches, keeping its side relative to left.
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
                        // The width is taken from the mouse X, and top is moved so the height
                        // matches; bottom stays fixed.
                        double height = Math.Abs(point.X - _rectangleLeft);
                        if (_rectangleTop <= _rectangleBottom)
                        {
                            _rectangleTop = _rectangleBottom - height;
                        }
                        else

                        {
                            _rectangleTop = _rectangleBottom + height;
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
                        double width = Math.Abs(point.X - _rectangleLeft);
                        // When top <= bottom the bottom edge moves to top + width; otherwise the
                        // top edge moves to bottom + width.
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
                        // The width is taken from the mouse X, and bottom is moved so the height
                        // matches, keeping its side relative to top.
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
                        // The height is taken from the mouse Y, and right is moved so the width
                        // matches, keeping its side relative to left.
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
                    // Left always follows the mouse. With Shift, bottom is moved so the height
                    // equals the new width; without it, bottom follows the mouse Y.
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
                    // Left follows the mouse X. Only with Shift is the height changed, with bottom
                    // moved to match the new width.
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
            // Refreshes LineStart, LineEnd and KeyPoints from the edited edges.
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            List<double> xValues = new List<double>
            {
                _rectangleLeft,
                _rectangleRight
            };
            // The shape moves only while selected and while CanMove accepts the new X values. Y is
            // not checked, and all four edges shift together so the size is kept.
            if (!CanMove(xValues, deltaX, true) || !IsSelected)
            {
                return;
            }
            _rectangleLeft += deltaX;
            _rectangleRight += deltaX;
            _rectangleTop += deltaY;
            _rectangleBottom += deltaY;
            ReloadKeyPointsList();
        }
    }
}
