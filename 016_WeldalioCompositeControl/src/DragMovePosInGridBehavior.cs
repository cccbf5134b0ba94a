/*
 * Lets the user rearrange children of a Grid by dragging one onto another and swapping their
 * cells. A left press over a draggable IDragMoveAble child hides it, shows its DragControl in a
 * transparent popup that follows the pointer, and captures the mouse. Each move over a different
 * draggable child exchanges the row and column of the two. Release raises PosChanged if any swap
 * occurred, restores cursor, capture and visibility, and closes the popup. The handlers share
 * _mouse_down, target_item, offPoint and the tracked RowIndex/ColumnIndex, which a press must set
 * before moves can act.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using Weldalio.Resource.Cursors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using GalvoLin;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Each swap touches only two children, so every other child keeps its cell.
    /// </summary>
    public class DragMovePosInGridBehavior : Behavior<Grid>
    {
        Popup popup
        {
            get
            {
                return _popup;
            }
            set
            {
                _popup = value;
            }
        }
        /// <summary>
        /// Grab point inside the dragged child at press, subtracted by PlacePopup so that point
        /// stays under the pointer.
        /// </summary>
        Point offPoint = new Point(0, 0);
        public bool _mouse_down = false;
        /// <summary>
        /// Cell currently held by the dragged child, updated after each swap instead of being read
        /// back from the grid.
        /// </summary>
        int RowIndex;
        int ColumnIndex;
        /// <summary>
        /// Set on any swap; decides whether release raises PosChanged, then cleared.
        /// </summary>
        bool isChanged = false;
        Cursor OldCursor;
        /// <summary>
        /// True at press and false once the pointer has been anywhere other than the press point;
        /// read on release.
        /// </summary>
        bool isTranstantMessage = true;
        Point MouseDownPoint = new Point(0, 0);

        protected override void OnAttached()
        {
            base.OnAttached();
            popup = new Popup();
            popup.AllowsTransparency = true;
            this.AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;
            this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            this.AssociatedObject.MouseMove += mouse_move;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
            this.AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            this.AssociatedObject.MouseMove -= mouse_move;
        }


        /// <summary>
        /// Starts a drag only for the nearest dragable IDragMoveAble above the hit element; other
        /// presses only reset the press point and the move flag.
        /// </summary>
        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            isTranstantMessage = true;
            MouseDownPoint = e.GetPosition(this.AssociatedObject);
            var result = this.AssociatedObject.InputHitTest(MouseDownPoint);
            if (result != null)
            {
                var item = result as DependencyObject;
                if (item != null)
                {
                    var moveable_item = item.GetNearestParentWithType<IDragMoveAble>();
                    if (moveable_item != null)
                    {
                        if (moveable_item.dragable)
                        {
                            if (moveable_item is IInputElement)
                            {
                                offPoint = e.GetPosition(moveable_item as IInputElement);
                            }
                            target_item = moveable_item;
                            var popupChild = moveable_item.DragControl;

                            popup.Child = popupChild;

                            popup.PlacementTarget = this.AssociatedObject;
                            _mouse_down = true;


                            // Hidden keeps the child's cell reserved, so the grid does not reflow
                            // while the popup shows its DragControl.
                            FrameworkElement dragged_element = moveable_item as FrameworkElement;
                            dragged_element.Visibility = Visibility.Hidden;

                            RowIndex = Grid.GetRow(dragged_element);
                            ColumnIndex = Grid.GetColumn(dragged_element);

                            if (!popup.IsOpen)
                            {
                                popup.IsOpen = true;
                            }
                            PlacePopup(e.GetPosition(this.AssociatedObject));

                            OldCursor = this.AssociatedObject.Cursor;
                            this.AssociatedObject.Cursor = CursorManager.WeldalioHand;

                            // Mouse capture keeps move and release events arriving after the
                            // pointer leaves the grid.
                            this.AssociatedObject.CaptureMouse();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Places the popup, sized by its own ActualWidth/ActualHeight, so the grab point stays
        /// under the pointer less half the popup height. Used for the first frame and every move.
        /// </summary>
        private void PlacePopup(Point point)
        {
            // Example: pointer (80,60), offPoint (10,5) and popup height 30 give a rectangle at
            // (70,40): 80−10 and 60−15−5.
            Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            var jg = size.Height / 2;
            popup.PlacementRectangle = new Rect(point.X - offPoint.X, point.Y - jg - offPoint.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Repositions the popup on every move during a drag, then swaps cells when the pointer is
        /// over another draggable child.
        /// </summary>
        private void mouse_move(object sender, MouseEventArgs e)
        {

            if (!_mouse_down)
            {
                return;
            }

            if (!popup.IsOpen)
            {
                popup.IsOpen = true;
            }
            Point point = e.GetPosition(this.AssociatedObject);
            // Point.Equals compares both coordinates exactly, so any change counts as movement.
            if (!point.Equals(MouseDownPoint))
            {
                isTranstantMessage = false;
            }
            PlacePopup(point);

            var result = this.AssociatedObject.InputHitTest(e.GetPosition(this.AssociatedObject));
            if (result != null)
            {
                var item = result as DependencyObject;
                if (item != null)
                {
                    var moveable_item = item.GetNearestParentWithType<IDragMoveAble>();
                    if (moveable_item != null)
                    {
                        // Hovering the dragged child itself, or an element with no dragable
                        // ancestor, changes nothing.
                        if (moveable_item.dragable && moveable_item != target_item)
                        {
                            var hovered_element = moveable_item as FrameworkElement;
                            // The hovered row is read before either row is written. Example:
                            // dragged child at (0,0), hovered child at (2,1): dragged goes to row
                            // 2, hovered to row 0, RowIndex becomes 2; then dragged takes column
                            // 1, hovered column 0, ColumnIndex becomes 1.
                            var row = Grid.GetRow(hovered_element);
                            Grid.SetRow(target_item as FrameworkElement, row);
                            Grid.SetRow(hovered_element, RowIndex);
                            isChanged = true;
                            RowIndex = row;

                            var column = Grid.GetColumn(hovered_element);
                            Grid.SetColumn(target_item as FrameworkElement, column);
                            Grid.SetColumn(hovered_element, ColumnIndex);
                            ColumnIndex = column;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every left release the grid receives, with or without a drag, and closes the
        /// popup each time.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            if (_mouse_down)
            {
                _mouse_down = false;
                if (isChanged)
                {
                    if (PosChanged != null)
                    {
                        PosChanged(this.AssociatedObject, new EventArgs());
                    }
                    isChanged = false;
                }
                this.AssociatedObject.ReleaseMouseCapture();
                this.AssociatedObject.Cursor = OldCursor;
            }

            // Shows the dragged child in the cell the swaps left it in; target_item stays set
            // after release.
            if (target_item != null)
            {
                FrameworkElement target_element = target_item as FrameworkElement;
                target_element.Visibility = Visibility.Visible;
            }
            // When the pointer moved after the press, explicitly leaves the release event's
            // Handled flag false.
            if (!isTranstantMessage)
            {
                e.Handled = false;
            }

            popup.IsOpen = false;

        }

        /// <summary>
        /// 拖动改变位置事件
        /// </summary>
        public event EventHandler PosChanged;

        /// <summary>
        /// Backing field for popup, created in OnAttached.
        /// </summary>
        private Popup _popup;

        /// <summary>
        /// Dragged child, set at press and moved by each swap.
        /// </summary>
        private IDragMoveAble target_item;

    }
}
