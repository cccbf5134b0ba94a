/*
 * Lets the user reorder the children of a Grid by dragging them. A left press over a draggable
 * IDragMoveAble child hides it, shows its DragControl in a transparent popup that follows the
 * pointer, and captures the mouse. Each move over another draggable child shifts every child
 * between the two by one cell in row-major order and drops the dragged child into the hovered
 * cell. Release restores cursor, capture and visibility, closes the popup, and raises PosChanged
 * if any shift happened. The handlers share _mouse_down, target_item, offPoint and
 * RowIndex/ColumnIndex, so a move only acts after a press has set them.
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
    /// The index helpers below treat cells in row-major order, using the grid's ColumnDefinitions
    /// count as the row width.
    /// </summary>
    public class DragDiyBriefHeadMoveBehavior : Behavior<Grid>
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
        /// Pointer position inside the dragged child at press time; PlacePopup subtracts it so the
        /// popup keeps the same grab point under the pointer.
        /// </summary>
        Point offPoint = new Point(0, 0);
        /// <summary>
        /// True only from a press on a draggable child until the next left release; mouse_move
        /// ignores movement while it is false.
        /// </summary>
        public bool _mouse_down = false;
        /// <summary>
        /// Start cell of the dragged child at press; during a move it is overwritten with the
        /// hovered child's cell, which becomes the dragged child's new cell.
        /// </summary>
        int RowIndex;
        int ColumnIndex;
        /// <summary>
        /// Set when a move reorders children; checked and cleared on release so PosChanged fires at
        /// most once per drag.
        /// </summary>
        bool isChanged = false;
        /// <summary>
        /// Grid cursor saved at press and put back on release.
        /// </summary>
        Cursor OldCursor;
        bool isTranstantMessage = true;
        Point MouseDownPoint = new Point(0, 0);

        /// <summary>
        /// Creates one popup per attach; AllowsTransparency lets transparent areas of the drag
        /// visual show what is beneath.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            popup = new Popup();
            popup.AllowsTransparency = true;
            this.AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;
            this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            this.AssociatedObject.MouseMove += mouse_move;
        }
        /// <summary>
        /// Unhooks the same three handlers; a popup left open by an unfinished drag is not closed
        /// here.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
            this.AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            this.AssociatedObject.MouseMove -= mouse_move;
        }


        /// <summary>
        /// Starts a drag only when the nearest IDragMoveAble found from the hit element upward has
        /// its dragable flag set; other presses change only the press point and isTranstantMessage.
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
                            // offPoint is refreshed only when the child is an IInputElement;
                            // otherwise the value from the previous drag stays.
                            if (moveable_item is IInputElement)
                            {
                                offPoint = e.GetPosition(moveable_item as IInputElement);
                            }
                            target_item = moveable_item;

                            var popupChild = moveable_item.DragControl;
                            // The popup shows the child's DragControl rather than the child
                            // itself.
                            popup.Child = popupChild;

                            popup.PlacementTarget = this.AssociatedObject;
                            _mouse_down = true;

                            // The child must be a FrameworkElement here; Hidden keeps its cell
                            // reserved so the layout does not reflow while the popup stands in for
                            // it.
                            FrameworkElement target_item1 = moveable_item as FrameworkElement;
                            target_item1.Visibility = Visibility.Hidden;

                            // Remembered as the dragged child's cell until the first reorder.
                            RowIndex = Grid.GetRow(target_item1);
                            ColumnIndex = Grid.GetColumn(target_item1);

                            if (!popup.IsOpen)
                            {
                                popup.IsOpen = true;
                            }
                            // Positions the popup for the first frame, before any move arrives.
                            PlacePopup(e.GetPosition(this.AssociatedObject));

                            OldCursor = this.AssociatedObject.Cursor;
                            this.AssociatedObject.Cursor = CursorManager.WeldalioHand;

                            // Capture keeps move and release events coming to the grid even when
                            // the pointer leaves its bounds.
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
            // Example: pointer at (200,150), offPoint (30,10) and popup height 40 give a placement
            // rectangle at (170,120), since 200−30=170 and 150−20−10=120.
            Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            var jg = size.Height / 2;
            popup.PlacementRectangle = new Rect(point.X - offPoint.X, point.Y - jg - offPoint.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Each move repositions the popup, then hit-tests the pointer; over a different draggable
        /// child, the dragged child takes that child's cell and the children between them shift one
        /// cell toward the dragged child's old place.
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
                        // Hovering the dragged child itself or a non-draggable element leaves the
                        // layout unchanged.
                        if (moveable_item.dragable && moveable_item != target_item)
                        {
                            FrameworkElement item1 = moveable_item as FrameworkElement;
                            // Both positions become row-major indexes so the children between them
                            // can be walked in order.
                            int itemIndex = GetIndex(item1);
                            int targetIndex = GetIndex(target_item as UIElement);

                            // The hovered child's cell is where the dragged child will land.
                            RowIndex = Grid.GetRow(item1);
                            ColumnIndex = Grid.GetColumn(item1);

                            // Dragging forward, e.g. with 3 columns from index 1 to index 4:
                            // children at 2, 3 and 4 move to 1, 2 and 3 (index 3 wraps from row 1
                            // column 0 to row 0 column 2), then the dragged child goes to index 4.
                            // Each lookup reads a cell not yet written and higher than the dragged
                            // child's index, so it never picks up the dragged child.
                            if (targetIndex < itemIndex)  //从前往后拖。
                            {
                                for (int i = targetIndex; i < itemIndex; i++)
                                {
                                    var changeItem = GetItemByRowAndIndex(GetRow(i + 1), GetColumn(i + 1));
                                    var row = GetRow(i);
                                    var col = GetColumn(i);
                                    Grid.SetRow(changeItem as FrameworkElement, row);
                                    Grid.SetColumn(changeItem as FrameworkElement, col);
                                }
                                Grid.SetRow(target_item as UIElement, RowIndex);
                                Grid.SetColumn(target_item as UIElement, ColumnIndex);
                            }
                            else if (targetIndex > itemIndex) //从后往前拖。
                            {
                                // Dragging backward, e.g. from index 4 to index 1: children at 3,
                                // 2 and 1 move to 4, 3 and 2, then the dragged child goes to index
                                // 1; walking down from the high end means each lookup reads a cell
                                // not yet written.
                                for (int i = targetIndex; i > itemIndex; i--)
                                {
                                    var changeItem = GetItemByRowAndIndex(GetRow(i - 1), GetColumn(i - 1));
                                    var row = GetRow(i);
                                    var col = GetColumn(i);
                                    Grid.SetRow(changeItem as FrameworkElement, row);
                                    Grid.SetColumn(changeItem as FrameworkElement, col);
                                }
                                Grid.SetRow(target_item as UIElement, RowIndex);
                                Grid.SetColumn(target_item as UIElement, ColumnIndex);
                            }

                            // Marks the drag as changed so release raises PosChanged.
                            isChanged = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Row-major index: with 3 columns, a child at row 2, column 1 gives 2*3+1 = 7.
        /// </summary>
        public int GetIndex(UIElement targetUIElement)
        {
            int columnCount = this.AssociatedObject.ColumnDefinitions.Count;
            var row = Grid.GetRow(targetUIElement);
            var col = Grid.GetColumn(targetUIElement);
            var index = row * columnCount + col;
            return index;
        }
        /// <summary>
        /// Row part of an index: 7 / 3 = 2. With no ColumnDefinitions the count is 0 and the
        /// integer division throws DivideByZeroException.
        /// </summary>
        public int GetRow(int Index)
        {
            var colmumCount = this.AssociatedObject.ColumnDefinitions.Count;
            return Index / colmumCount;
        }
        /// <summary>
        /// Column is the remainder after whole rows: 7 − 2*3 = 1.
        /// </summary>
        public int GetColumn(int Index)
        {
            var colmumCount = this.AssociatedObject.ColumnDefinitions.Count;
            var row = GetRow(Index);
            return Index - row * colmumCount;
        }
        /// <summary>
        /// Linear scan of Children returning the first element whose attached row and column match,
        /// or null when the cell is empty.
        /// </summary>
        public UIElement GetItemByRowAndIndex(int Row, int Column)
        {
            foreach (var item in this.AssociatedObject.Children)
            {
                if (Grid.GetColumn(item as FrameworkElement) == Column && Grid.GetRow(item as FrameworkElement) == Row)
                {
                    return item as UIElement;
                }
            }
            return null;
        }





        /// <summary>
        /// Runs on every left release the grid receives, even without a drag; the popup is closed
        /// in every case.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            if (_mouse_down)
            {
                _mouse_down = false;
                if (isChanged)
                {
                    // Raised with the grid as sender, after the final layout is in place.
                    if (PosChanged != null)
                    {
                        PosChanged(this.AssociatedObject, new EventArgs());
                    }
                    isChanged = false;
                }
                this.AssociatedObject.ReleaseMouseCapture();
                this.AssociatedObject.Cursor = OldCursor;
            }

            // Shows the last dragged child in whatever cell the drag left it; target_item is not
            // cleared, so later releases set it Visible again.
            if (target_item != null)
            {
                FrameworkElement target_item1 = target_item as FrameworkElement;
                target_item1.Visibility = Visibility.Visible;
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
        /// Child being dragged, set at press and used to find its current cell during moves.
        /// </summary>
        private IDragMoveAble target_item;

    }
}
