/*
 * Keeps a rectangle as four edge values, which are the only source of its geometry. LineStart,
 * LineEnd and KeyPoints are rebuilt from them by ReloadKeyPointsList after each handle move or
 * drag, while ReSetKeyPoints copies KeyPoints back into the edges. The edges are not kept ordered,
 * so left may exceed right and top may exceed bottom once a handle crosses the opposite side;
 * TargetRectangle normalizes them whenever a Rect is needed. Eight handles cover the corners and
 * edge midpoints, and holding Shift while dragging keeps width and height equal.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;

using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

using Weldalio.DrawLineLib.Models;

namespace Weldalio.DrawLineLib.Graphics
{
    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        #region Public Properties

        /// <summary>
        /// Mirror the left/top and right/bottom corners; setting them directly does not change the
        /// edges.
        /// </summary>
        public Point LineStart { get; set; }

        public Point LineEnd { get; set; }

        // Protected data members.
        protected double _rectangleLeft;
        /// <summary>
        /// Raw screen-space edges, not kept in any order.
        /// </summary>
        protected double _rectangleTop;
        protected double _rectangleRight;
        protected double _rectangleBottom;

        #endregion // Protected data members.

        protected GraphicsRectangleBase() : base()
        {
        }

        /// <summary>
        /// Derives both corners from the edges and makes them the only key points, so it must run
        /// after any edge change.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            LineStart = new Point(_rectangleLeft, _rectangleTop);
            LineEnd = new Point(_rectangleRight, _rectangleBottom);
            KeyPoints.Add(LineStart);
            KeyPoints.Add(LineEnd);
        }

        /// <summary>
        /// With one key point, the first corner comes from it and the second is kept, re-snapped
        /// for cross-period lines unless it is (-1, -1); both are then copied into the edges and
        /// the list rebuilt. With two, both are copied and KeyPoints already match. Any other count
        /// returns false.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                LineStart = KeyPoints[0];
                if (IsCrossPeriodLine && LineEnd.X != -1 && LineEnd.Y != -1)
                {
                    LineEnd = FixMousePoint(LineEnd, true);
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

        /// <summary>
        /// Example: left 50, right 20, top 10, bottom 40 gives x 20, y 10, width 30, height 30, so
        /// Rect never receives a negative size.
        /// </summary>
        public Rect TargetRectangle
        {
            get
            {
                double left, top, width, height;
                if (_rectangleLeft <= _rectangleRight)
                {
                    left = _rectangleLeft;
                    width = _rectangleRight - _rectangleLeft;
                }
                else
                {
                    left = _rectangleRight;
                    width = _rectangleLeft - _rectangleRight;
                }

                if (_rectangleTop <= _rectangleBottom)
                {
                    top = _rectangleTop;
                    height = _rectangleBottom - _rectangleTop;
                }
                else
                {
                    top = _rectangleBottom;
                    height = _rectangleTop - _rectangleBottom;
                }
                return new Rect(left, top, width, height);
            }
        }

        // The number of handles.
        public override int HandleCount
        {
            get { return 8; }
        }

        // Return the indicated handle.
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handles run clockwise from the stored left/top corner: 1 corner, 2 top middle, 3
            // right/top corner, 4 right middle, 5 right/bottom corner, 6 bottom middle, 7
            // left/bottom corner, 8 left middle. Only 1 and 5, the two stored corners, are key
            // points. An unknown number returns the left/top corner with IsKeyPoint left as the
            // previous call set it.
            double x, y;
            double xCenter = (_rectangleRight + _rectangleLeft) / 2;
            double yCenter = (_rectangleBottom + _rectangleTop) / 2;

            x = _rectangleLeft;
            y = _rectangleTop;

            switch (handleNumber)
            {
                case 1:
                    x = _rectangleLeft;
                    y = _rectangleTop;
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

        // Return the cursor that should appear when the mouse is over
        // a particular handle.
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Chosen by handle number alone, so the cursors do not swap when the rectangle is
            // flipped.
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

        // Move the handle to the indicated point.
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Shift is compared for equality, so square mode applies only when Shift is the sole
            // modifier held.
            point = FixMousePoint(point, true);
            switch (handleNumber)
            {
                // With Shift, right 100, bottom 200 and a drag to X 40 give width 60, so top
                // becomes 140, or 260 when top already lies below bottom.
                case 1:
                    _rectangleLeft = point.X;
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            var width = _rectangleRight - _rectangleLeft;
                            _rectangleTop = _rectangleTop <= _rectangleBottom ? _rectangleBottom - width : _rectangleBottom + width;
                        }
                        else
                        {
                            var width = _rectangleLeft - _rectangleRight;
                            _rectangleTop = _rectangleTop <= _rectangleBottom ? _rectangleBottom - width : _rectangleBottom + width;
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
                        // Shift uses the new vertical size as the width: bottom 200 and point Y
                        // 150 put the right edge 50 from the left edge, on its current side.
                        var width = Math.Abs(_rectangleBottom - point.Y);
                        _rectangleRight = _rectangleLeft <= _rectangleRight ? _rectangleLeft + width : _rectangleLeft - width;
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
                        // Shift sets the height from the horizontal distance to the left edge, and
                        // point.Y is ignored.
                        var width = Math.Abs(point.X - _rectangleLeft);
                        _rectangleTop = _rectangleTop <= _rectangleBottom ? _rectangleBottom - width : _rectangleBottom + width;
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
                        // Shift moves whichever of top or bottom has the larger Y so that the
                        // height equals the new width.
                        var width = Math.Abs(point.X - _rectangleLeft);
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
                        // Shift places bottom the new width away from top, on the side it already
                        // lies.
                        var width = Math.Abs(point.X - _rectangleLeft);
                        _rectangleBottom = _rectangleTop <= _rectangleBottom ? _rectangleTop + width : _rectangleTop - width;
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
                        // Shift mirrors handle 2, taking the width from the vertical distance to
                        // the top edge.
                        var width = Math.Abs(point.Y - _rectangleTop);
                        _rectangleRight = _rectangleLeft <= _rectangleRight ? _rectangleLeft + width : _rectangleLeft - width;
                        _rectangleBottom = point.Y;
                    }
                    else
                    {
                        _rectangleBottom = point.Y;
                    }
                    break;

                case 7:
                    // Left always follows point.X. With Shift, top stays fixed and bottom is moved
                    // to match the width; without it, bottom follows point.Y.
                    _rectangleLeft = point.X;
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            var width = _rectangleRight - _rectangleLeft;
                            _rectangleBottom = _rectangleTop <= _rectangleBottom ? _rectangleTop + width : _rectangleTop - width;
                        }
                        else
                        {
                            var width = _rectangleLeft - _rectangleRight;
                            _rectangleBottom = _rectangleTop <= _rectangleBottom ? _rectangleTop + width : _rectangleTop - width;
                        }
                    }
                    else
                    {
                        _rectangleBottom = point.Y;
                    }
                    break;

                case 8:
                    // Without Shift only the left edge moves; with Shift, bottom is also resized
                    // to match the width.
                    _rectangleLeft = point.X;
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (_rectangleLeft <= _rectangleRight)
                        {
                            var width = _rectangleRight - _rectangleLeft;
                            _rectangleBottom = _rectangleTop <= _rectangleBottom ? _rectangleTop + width : _rectangleTop - width;
                        }
                        else
                        {
                            var width = _rectangleLeft - _rectangleRight;
                            _rectangleBottom = _rectangleTop <= _rectangleBottom ? _rectangleTop + width : _rectangleTop - width;
                        }
                    }
                    break;

            }

            // Rebuilds the key points so LineStart and LineEnd follow the new edges.
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Nothing moves unless CanMove accepts shifting both X edges by deltaX and the shape
            // is selected.
            if (!CanMove(new List<double> { _rectangleLeft, _rectangleRight }, deltaX, true))
            {
                return;
            }

            if (!IsSelected)
            {
                return;
            }

            // All four edges shift together, so the size and any flip are preserved.
            _rectangleLeft += deltaX;
            _rectangleRight += deltaX;
            _rectangleTop += deltaY;
            _rectangleBottom += deltaY;
            ReloadKeyPointsList();
        }
    }
}
