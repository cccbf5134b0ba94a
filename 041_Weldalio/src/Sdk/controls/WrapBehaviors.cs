/*
 * Lets the user drag children of a WrapPanel to reorder them. Pressing the left button on a
 * dragable IDragMoveAble child hides it, shows its DragControl in a popup under the cursor and
 * captures the mouse. Each move repositions the popup and, when the cursor is over another
 * dragable child, moves the dragged child to that child's index. Releasing restores the cursor and
 * visibility and closes the popup, and isChanged tells callers whether the order changed.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 包裹面板的行为，使包裹面板的子项可以拖动排序
    /// </summary>
    public class WrapBehaviors : Behavior<WrapPanel>
    {
        /// <summary>
        /// True between a drag-starting button press and the release; mouse_move does nothing while
        /// it is false.
        /// </summary>
        public bool _mouse_down = false;

        /// <summary>
        /// Cursor position inside the dragged item at press time, subtracted so the popup keeps the
        /// same grip point.
        /// </summary>
        Point offPoint = new Point(0, 0);
        Point MouseDownPoint = new Point(0,0);
        internal Popup WrapPopup { get; set; }

        /// <summary>
        /// Set to true whenever a child is moved; nothing in this class clears it.
        /// </summary>
        public bool isChanged = false;

        protected override void OnAttached()
        {
            base.OnAttached();

            WrapPopup = new Popup
            {
                AllowsTransparency = true,
            };

            AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            AssociatedObject.MouseMove += mouse_move;
        }

        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            MouseDownPoint = e.GetPosition(AssociatedObject);
            DependencyObject obj = AssociatedObject.InputHitTest(MouseDownPoint) as DependencyObject;

            if (obj != null)
            {
                IDragMoveAble item = obj as IDragMoveAble;
                if(item == null)
                {
                    // When the hit element is not itself IDragMoveAble, its nearest ancestor that
                    // is becomes the candidate.
                    item = (IDragMoveAble)Helpers.get_nearest_parent_with_type<IDragMoveAble>((DependencyObject)(obj));
                }
                if (item!=null&&item.dragable)
                {
                    if (item is IInputElement)
                        offPoint = e.GetPosition((IInputElement)item);
                    target_item = item;
                    FrameworkElement dragCtrl = item.DragControl;
                    WrapPopup.Child = dragCtrl;
                    WrapPopup.PlacementTarget = AssociatedObject;
                    _mouse_down = true;
                    ((FrameworkElement)(object)item).Visibility = Visibility.Hidden;

                    if (!WrapPopup.IsOpen)
                        WrapPopup.IsOpen = true;

                    Size size = new Size(((FrameworkElement)(item)).ActualWidth, ((FrameworkElement)item).ActualHeight);
                    Point mouseP = e.GetPosition(AssociatedObject);
                    double y = size.Height / 2.0;

                    // Rectangle relative to the panel: left is mouse X minus the grip offset, top
                    // is mouse Y minus half the height minus the grip offset; e.g. mouse (100,50),
                    // offset (10,8), height 20 gives (90,32).
                    WrapPopup.PlacementRectangle = new Rect(mouseP.X - offPoint.X, mouseP.Y - y - offPoint.Y, size.Width, size.Height);

                    OldCursor = AssociatedObject.Cursor;
                    AssociatedObject.Cursor = System.Windows.Input.Cursors.SizeAll;
                    // Capturing keeps move and release events coming to the panel even when the
                    // cursor leaves it.
                    AssociatedObject.CaptureMouse();
                }
            }
        }

        Cursor OldCursor;
        IDragMoveAble target_item;
        
        private void mouse_move(object sender, MouseEventArgs e)
        {
            if (!this._mouse_down) return;
            if (!WrapPopup.IsOpen)
                WrapPopup.IsOpen = true;
            
            // Here the size is taken from the popup itself rather than from the dragged item.
            Size size = new Size(((FrameworkElement)(WrapPopup)).ActualWidth, ((FrameworkElement)WrapPopup).ActualHeight);
            Point mouseP = e.GetPosition(AssociatedObject);
            double y = size.Height / 2.0;

            WrapPopup.PlacementRectangle = new Rect(mouseP.X - offPoint.X, mouseP.Y - y - offPoint.Y, size.Width, size.Height);

            DependencyObject obj = AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject)) as DependencyObject;
            if (obj != null)
            {
                IDragMoveAble item = obj as IDragMoveAble;
                if (item == null)
                {
                    item = (IDragMoveAble)Helpers.get_nearest_parent_with_type<IDragMoveAble>((DependencyObject)(obj));
                }
                if (item != null && item.dragable)
                {
                    // Reordering by index: with [A,B,C], dragging A over C reads C's index 2,
                    // removing A gives [B,C], and inserting at 2 gives [B,C,A]; dragging C over A
                    // gives [C,A,B].
                    if(item != target_item)
                    {
                        int d_index = AssociatedObject.Children.IndexOf((FrameworkElement)item);
                        AssociatedObject.Children.Remove((FrameworkElement)this.target_item);
                        AssociatedObject.Children.Insert(d_index, (FrameworkElement)this.target_item);
                        isChanged = true;
                    }
                }
            }
        }
        
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            if (_mouse_down)
            {
                _mouse_down = false;
                AssociatedObject.ReleaseMouseCapture();
                AssociatedObject.Cursor = OldCursor;
            }
            // target_item keeps its value after a drag, so any later release sets that item
            // visible again.
            if (target_item != null)
            {
                ((FrameworkElement)(object)target_item).Visibility = Visibility.Visible;
            }
            WrapPopup.IsOpen = false;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the three mouse handlers attached in OnAttached.
            AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            AssociatedObject.MouseMove -= mouse_move;
        }
    }
}
