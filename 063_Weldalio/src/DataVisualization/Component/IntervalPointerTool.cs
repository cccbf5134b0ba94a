/*
 * Implements the pointer tool for interval rectangles on a chart. A press selects a shape for
 * resizing (when it lands on a handle) or for moving (when it lands on its body), a move drags
 * that shape and reports its new span, and a release places the statistics window beside the
 * selected rectangle. The private selectMode, resizedObject and resizedObjectHandle fields carry
 * the result of a press into the later move and release calls, and the inherited Last_Point
 * supplies each move's delta. OnMouseDown must run first, because it resets selectMode and sets
 * Last_Point, and OnMouseUp clears the mode again. MakeHitTest returns a positive handle number,
 * zero for the body and a negative value for a miss.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.UI.Theming;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class IntervalPointerTool : IntervalTool
    {
        /// <summary>
        /// Drag state chosen when the button is pressed; None means the press hit no handle or
        /// body, so later moves only update the cursor.
        /// </summary>
        enum SelectionMode
        {
            None,
            Move,
            ReSize
        }

        private SelectionMode selectMode = SelectionMode.None;
        private IntervalGraphicsBase resizedObject;
        private int resizedObjectHandle;

        /// <summary>
        /// Scans the selected shapes from the end of the list, so later shapes are checked first. A
        /// handle hit switches to ReSize, records the shape and handle, and deselects every other
        /// shape. A selected shape that is missed entirely is deselected. A body hit (0) leaves the
        /// state unchanged for OnMouseDownHandleMove.
        /// </summary>
        private void OnMouseDownHandleResize(Point point)
        {
            int handle = -1;

            for (int i = ChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                var g = ChartFunction.GraphicsList[i];
                if (!g.IsSelected) continue;

                handle = g.MakeHitTest(point);
                if (handle > 0)
                {
                    selectMode = SelectionMode.ReSize;
                    resizedObject = g;
                    resizedObjectHandle = handle;

                    foreach (var g1 in ChartFunction.GraphicsList)
                    {
                        if (g1 != g)
                            g1.IsSelected = false;
                    }
                }
                else if (handle < 0)
                {
                    g.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Runs only when no handle was hit. Picks the last shape in the list whose body contains
        /// the point and starts a Move. Clicking an unselected shape clears the other selections
        /// unless Control alone is held, so several shapes can stay selected.
        /// </summary>
        private void OnMouseDownHandleMove(Point point)
        {
            IntervalGraphicsBase hitObject = null;

            if (selectMode == SelectionMode.None)
            {
                for (int i = ChartFunction.GraphicsList.Count - 1; i >= 0; i--)
                {
                    var g = ChartFunction.GraphicsList[i];
                    if (g.MakeHitTest(point) != 0) continue;

                    hitObject = g;
                    break;
                }

                if (hitObject != null)
                {
                    selectMode = SelectionMode.Move;
                    if (Keyboard.Modifiers != ModifierKeys.Control && !hitObject.IsSelected)
                        ChartFunction.GraphicsList.ForEach(g => g.IsSelected = false);
                    hitObject.IsSelected = true;
                    ChartFunction.SetCursor(Cursors.SizeAll);
                }
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            var canvas = ChartFunction.Containers.GetElementMask().AsCanvas();
            var point = e.GetPosition(canvas);
            // The reset comes before both hit-test passes so a mode left from an earlier press
            // cannot carry into this one; resize is tested before move, so a handle wins over a
            // body hit.
            selectMode = SelectionMode.None;

            OnMouseDownHandleResize(point);
            OnMouseDownHandleMove(point);

            // Baseline for the first drag delta in OnMouseMove.
            Last_Point = point;
        }

        /// <summary>
        /// The pointer only selects and edits existing shapes, so it creates none.
        /// </summary>
        public override IntervalGraphicsBase CreateGraphics(Point point)
        {
            return null;
        }

        /// <summary>
        /// Handles hover. With the left or right button pressed it returns false, so the caller
        /// goes on to drag; otherwise it picks a cursor and returns true, which ends the move. A
        /// handle hit stops the scan with that handle's cursor. A body hit gives SizeAll but the
        /// scan continues. For a rectangle, a point within 2 px of its left or right edge gives
        /// SizeWE, which overrides a body cursor found earlier.
        /// </summary>
        private bool MoveSetCursor(MouseEventArgs e, Point point)
        {
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
                return false;

            Cursor cursor = null;

            // Set the cursor if over a drawing object.
            for (int i = 0; i < ChartFunction.GraphicsList.Count; i++)
            {
                var g = ChartFunction.GraphicsList[i];
                if (g == null) continue;

                int handle = g.MakeHitTest(point);
                if (handle > 0)
                {
                    cursor = g.GetHandleCursor(handle);
                    break;
                }
                else if (handle == 0)
                {
                    cursor = Cursors.SizeAll;
                }

                if (g is IntervalGraphicsRectangle rect)
                {
                    if ((Math.Abs(rect.CurrentRect.Left - point.X) <= 2 || Math.Abs(rect.CurrentRect.Right - point.X) <= 2))
                        cursor = Cursors.SizeWE;
                }
            }
            // Didn't find one, return the default.
            if (cursor == null) cursor = HelperFunctions.DefaultCursor;

            ChartFunction.SetCursor(cursor);
            return true;
        }

        /// <summary>
        /// Acts only while dragging. A point outside the plot area is pulled 1 px inside each edge
        /// it crosses, and the system cursor is moved there in screen coordinates, so the pointer
        /// cannot leave the area mid-drag. Example: with Left 50, an X of 30 becomes 51.
        /// </summary>
        private void FixOutofPlotArea(ref Point point)
        {
            if (selectMode != SelectionMode.ReSize && selectMode != SelectionMode.Move) return;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // 光标超出画图区域
            if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom)
            {
                if (point.X < plotArea.Left)
                {
                    point.X = plotArea.Left + 1;
                }
                if (point.X > plotArea.Right)
                {
                    point.X = plotArea.Right - 1;
                }
                if (point.Y < plotArea.Top)
                {
                    point.Y = plotArea.Top + 1;
                }
                if (point.Y > plotArea.Bottom)
                {
                    point.Y = plotArea.Bottom - 1;
                }
                var screenPt = ChartFunction.Containers.GetElementMask().AsCanvas().PointToScreen(point);
                WinApi.SetCursorPos((int)screenPt.X, (int)screenPt.Y);
            }
        }

        public override void OnMouseMove(ChartEventArgs arg, double firstPoint, double lastPoint)
        {
            if (ChartFunction.GraphicsList.Count == 0) return;

            var e = arg.RealEventArgs as MouseEventArgs;
            var point = e.GetPosition(ChartFunction.Containers.GetElementMask().AsCanvas());
            // Skips repeated events at an unchanged position, which also keeps a zero delta from
            // reaching the drag code.
            if (point.Equals(Last_Point)) return;
            // 鼠标中键或右键皆直接跳过, 用于缩小或放大图表
            if (e.MiddleButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                ChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                return;
            }
            // Returns when neither the left nor the right button is pressed, since then only the
            // cursor changes.
            if (MoveSetCursor(e, point)) return;
            // 对超出画图区域的点进行修改
            FixOutofPlotArea(ref point);

            if (selectMode == SelectionMode.ReSize && resizedObject != null)
            {
                if (ChartFunction.GetStatisticWindow() != null)
                    ChartFunction.GetStatisticWindow().Visibility = Visibility.Collapsed;

                var rect = resizedObject as IntervalGraphicsRectangle;
                if (rect != null)
                {
                    // Keeps the rectangle's top Y and caps X at lastPoint, so the dragged handle
                    // cannot pass the last data position; for example, a point.X of 520 with
                    // lastPoint 480 gives X 480.
                    var newPoint = rect.CurrentRect.TopLeft;
                    newPoint.X = Math.Min(point.X, lastPoint);
                    resizedObject.MoveHandleTo(newPoint, resizedObjectHandle);
                }

                arg.IsDone = true;
                // Reports the span as the smaller and larger key-point X, so it stays ordered even
                // when the handle is dragged past the opposite edge.
                ChartFunction?.ResizeRectPositon(Math.Min(rect.KeyPoints[0].X, rect.KeyPoints[1].X), Math.Max(rect.KeyPoints[0].X, rect.KeyPoints[1].X));
            }

            if (selectMode == SelectionMode.Move)
            {
                if (ChartFunction.GetStatisticWindow() != null)
                    ChartFunction.GetStatisticWindow().Visibility = Visibility.Collapsed;

                var selectedGraphics = ChartFunction.GraphicsList.FirstOrDefault(g => g.IsSelected);
                if (selectedGraphics != null)
                {
                    // The delta is measured from Last_Point, which is updated at the end of every
                    // move.
                    double dx = point.X - Last_Point.X;
                    double dy = point.Y - Last_Point.Y;
                    var rect = (selectedGraphics as IntervalGraphicsRectangle).CurrentRect;
                    var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                    // Horizontal movement is dropped for this step when the right edge would pass
                    // Ceiling(lastPoint) or the left edge would pass Ceiling(firstPoint); a NaN
                    // firstPoint turns off the left check. Example: Right 398, dx 5 and lastPoint
                    // 400.2 give 403 > 401, so dx becomes 0 while dy is still applied.
                    if (rect.Right + dx > Math.Ceiling(lastPoint))
                        dx = 0;
                    else if (rect.Left + dx < Math.Ceiling(firstPoint) && !double.IsNaN(firstPoint))
                        dx = 0;
                    selectedGraphics.DragWholeObject(dx, dy);

                    arg.IsDone = true;
                }

                ChartFunction?.ResizeRectPositon(selectedGraphics.KeyPoints[0].X, selectedGraphics.KeyPoints[1].X);
            }

            Last_Point = point;
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Ends any resize so later moves cannot reuse the handle.
            if (resizedObject != null) resizedObject = null;

            if (selectMode == SelectionMode.ReSize || selectMode == SelectionMode.Move)
            {
                // A right-button release that ends a drag is marked handled so it is not routed
                // further.
                if (e.ChangedButton == MouseButton.Right)
                {
                    e.Handled = true;
                }
            }

            selectMode = SelectionMode.None;

            var SelectedGraphics = ChartFunction.GraphicsList.FindAll(g => g.IsSelected == true);
            if (SelectedGraphics.Count > 0)
            {
                // Uses only the first selected shape, and only if it is a rectangle; the window is
                // placed at its right edge, at half its bottom Y.
                if (SelectedGraphics[0] is IntervalGraphicsRectangle rect)
                {
                    ChartFunction.ResizeStatisticWindow(rect.CurrentRect.Right, rect.CurrentRect.Bottom / 2, rect.CurrentRect);
                }
            }
        }
    }
}
