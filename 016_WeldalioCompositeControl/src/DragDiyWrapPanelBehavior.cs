/*
 * Lets the user reorder a WrapPanel's children by dragging them with the left mouse button. A
 * press over a dragable IDragMoveAble item records where in the item it was grabbed, hides the
 * item, shows its DragControl in a popup and captures the mouse. Each move repositions the popup
 * and, when the pointer is over another dragable item, moves the dragged item to that item's index
 * in Children. Release restores the cursor and the item's visibility, closes the popup and raises
 * PosChanged if the order changed. The fields carry this state between the three handlers.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls;



using System.Windows.Controls.Primitives;

using Weldalio.Sdk;
using Weldalio.UI.Controls;


namespace Weldalio.CompositeControl
{
    public class DragDiyWrapPanelBehavior : Behavior<WrapPanel>
    {
        public event EventHandler PosChanged;
        /// <summary>
        /// True only between a press that picked up a dragable item and the next release;
        /// mouse_move does nothing while it is false.
        /// </summary>
        public bool _mouse_down = false;

        /// <summary>
        /// Set by any reorder during the current drag, so PosChanged fires once per drag however
        /// many moves happened.
        /// </summary>
        private bool isChanged = false;

        private Cursor OldCursor;
        /// <summary>
        /// The item being dragged; it stays set after release.
        /// </summary>
        private IDragMoveAble target_item=null;

        private Popup _popup;
        private Popup popup { get { return _popup; } set { _popup = value; } }
        /// <summary>
        /// Grab point relative to the dragged item, used so the popup keeps that point under the
        /// pointer.
        /// </summary>
        private Point offPoint = new Point(0, 0);
        //是否是短暂的鼠标移动
        private bool isTranstantMessage = true;
        private Point MouseDownPoint = new Point(0.0,0.0);
        protected override void OnAttached()
        {
            base.OnAttached();
            // A single popup is created per attach and reused for every drag by swapping its
            // Child.
            popup = new Popup { AllowsTransparency = true };

            AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            AssociatedObject.MouseMove += mouse_move;
        }



     
        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {

            // Reset on every press; mouse_move clears it once the pointer leaves MouseDownPoint.
            isTranstantMessage = true;
            MouseDownPoint = e.GetPosition(AssociatedObject);

            var t_item = AssociatedObject.InputHitTest(MouseDownPoint);
            if (t_item != null)
            {
                var t_control = t_item as DependencyObject;
                if (t_control != null)
                {
                    var drag_item = t_control.GetNearestParentWithType<IDragMoveAble>();
                    if (drag_item != null && drag_item.dragable)
                    {
                        if (drag_item is IInputElement)
                        {                            

                            offPoint = e.GetPosition(drag_item as IInputElement);
                        }

                        target_item = drag_item;
                        var rect = drag_item.DragControl;                
                        popup.Child = rect;
                        popup.PlacementTarget = AssociatedObject;
                        _mouse_down = true;
                        (drag_item as FrameworkElement).Visibility = Visibility.Hidden;
                        if (!popup.IsOpen)
                        {
                            popup.IsOpen = true;
                        }


                        PlacePopup(e.GetPosition(AssociatedObject));
                        OldCursor = AssociatedObject.Cursor;
                        AssociatedObject.Cursor = Cursors.Hand;
                        // Capture keeps move and release events coming to the panel even when the
                        // pointer leaves it.
                        AssociatedObject.CaptureMouse();                      
                                                                        
                    }                    
                }
            }
        }

        /// <summary>
        /// A popup has no layout size, so the rectangle is empty and the popup, placed below it,
        /// keeps the grab point under the pointer. Used for the first frame and every move.
        /// </summary>
        private void PlacePopup(Point ms_point)
        {
            var rect_size = new System.Windows.Size(popup.ActualWidth, popup.ActualHeight);
            var offset_y = rect_size.Height / 2;
            // Example: pointer (100,50), grab offset (10,8) and popup height 40 give a rectangle
            // corner of (90,22); with height 0 it is (90,42).
            popup.PlacementRectangle = new Rect(ms_point.X - (offPoint.X), ms_point.Y - offset_y - (offPoint.Y), rect_size.Width, rect_size.Height);
        }

        private void mouse_move(object sender, MouseEventArgs e)
        {
            if (!_mouse_down)
                return;

            if (!popup.IsOpen)
            {
                popup.IsOpen = true;
            }
            var ms_point = e.GetPosition(AssociatedObject);
            //区分短暂鼠标移动和拖运动
            if (!ms_point.Equals(this.MouseDownPoint)) {
                isTranstantMessage = false;
            }
            PlacePopup(ms_point);

            var t_item = AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject));
            if (t_item != null)
            {
                var t_control = t_item as DependencyObject;
                if (t_control != null)
                {
                    var drag_item = t_control.GetNearestParentWithType<IDragMoveAble>();
                    // Skipping the dragged item itself avoids a pointless remove and reinsert at
                    // its own index.
                    if (drag_item != null && drag_item.dragable && drag_item!=target_item)
                    {

                        var change_item_idx = AssociatedObject.Children.IndexOf(drag_item as Control);
                        var current_idx = AssociatedObject.Children.IndexOf(target_item as Control);
                        // Removing first shifts later indices down, so with A,B,C,D dragging A
                        // over C (index 2) gives B,C,A,D, while dragging D over B (index 1) gives
                        // A,D,B,C.
                        AssociatedObject.Children.Remove(target_item as Control);
                        AssociatedObject.Children.Insert(change_item_idx, target_item as Control);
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
                if (isChanged)
                {
                    // The sender is the panel, not the behavior.
                    if(PosChanged!=null)
                        PosChanged(this.AssociatedObject, new EventArgs());
                   isChanged = false;
                }

                AssociatedObject.ReleaseMouseCapture();
                AssociatedObject.Cursor = OldCursor;                
            }
            // Outside the drag branch, so every release makes the last dragged item visible again.
            if (target_item != null)
                (target_item as FrameworkElement).Visibility = Visibility.Visible;


            popup.IsOpen = false;
            
        }        

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unhooks the same three handlers OnAttached added.
            AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            AssociatedObject.MouseMove -= mouse_move;
        }      
    }
}
