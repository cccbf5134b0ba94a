/*
 * Drags an IDragMoveAble element over a UserControl and selects the ChildT entry of a ParentT
 * selector that lies under the pointer. A left press on a dragable element shows its DragControl
 * in a transparent popup, captures the mouse and raises StartDragMoveAble. Moves reposition the
 * popup and set the hovered selector's SelectedItem, clearing it again when the pointer leaves
 * every matching entry. Release raises EndDragMoveAble with the dragged element and the selected
 * entry (or null), then Refresh, and resets the drag state. The dragged element stays visible and
 * no positions are changed.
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
    /// 拖动行象为DragSignBehavior泛型类实例化的两个对象之间的衔接转换。
    /// ParentT ->ChildT
    /// 拖动的时候，从ParentT中找到鼠标下对应的ChildT项，选中
    /// </summary>
    /// <typeparam name="ParentT"></typeparam>
    /// <typeparam name="ChildT"></typeparam>
    public class DragSignBehavior<ParentT, ChildT> : Behavior<UserControl>
        where ParentT : Selector
        where ChildT : FrameworkElement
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
        /// Grab point inside the dragged element at press, subtracted by PlacePopup.
        /// </summary>
        Point offPoint = new Point(0, 0);
        /// <summary>
        /// True from a press on a dragable element until the next left release; moves are ignored
        /// while false.
        /// </summary>
        public bool _mouse_down = false;
        bool isChanged = false;
        Cursor OldCursor;
        bool isTranstantMessage = true;
        /// <summary>
        /// Press position in the control's coordinates, compared against each move.
        /// </summary>
        Point MouseDownPoint = new Point(0, 0);

        /// <summary>
        /// The press handler is added with handledEventsToo set to true, so it still runs when an
        /// inner control such as a selector has already handled the press; the other two use plain
        /// subscriptions.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            popup = new Popup();
            popup.AllowsTransparency = true;
            this.AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down), true);

            this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            this.AssociatedObject.MouseMove += mouse_move;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate for the same method on the same instance compares equal to the one
            // added, so RemoveHandler removes it.
            this.AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down));
            this.AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            this.AssociatedObject.MouseMove -= mouse_move;
        }


        /// <summary>
        /// Starts a drag only for the nearest dragable IDragMoveAble above the hit element.
        /// </summary>
        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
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
                            // Cleared so the end event never reports a selection left from an
                            // earlier drag.
                            selected_item = null;

                            var popupChild = moveable_item.DragControl;
                            popup.Child = popupChild;

                            popup.PlacementTarget = this.AssociatedObject;
                            _mouse_down = true;

                            if (!popup.IsOpen)
                            {
                                popup.IsOpen = true;
                                MouseDownPoint = e.GetPosition(this.AssociatedObject);
                            }
                            PlacePopup(e.GetPosition(this.AssociatedObject));

                            OldCursor = this.AssociatedObject.Cursor;
                            this.AssociatedObject.Cursor = CursorManager.WeldalioHand;

                            this.AssociatedObject.CaptureMouse();
                            // Raised after capture and popup setup, once per started drag.
                            StartDragMoveAble?.Invoke(moveable_item);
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
            // Example: pointer (120,90), offPoint (20,15) and popup height 50 give a rectangle at
            // (100,50): 120−20 and 90−25−15.
            Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            double jg = size.Height / 2;
            popup.PlacementRectangle = new Rect(point.X - offPoint.X, point.Y - jg - offPoint.Y, size.Width, size.Height);
        }

        /// <summary>
        /// During a drag, selects the ChildT under the pointer in its ParentT, or undoes the
        /// selection this behavior made when the pointer is not over such an entry.
        /// </summary>
        private void mouse_move(object sender, MouseEventArgs e)
        {
            // 判断鼠标左键按下标志
            if (!_mouse_down)
            {
                return;
            }
            // 设置popWindow开启
            if (!popup.IsOpen)
            {
                popup.IsOpen = true;
            }
            Point point = e.GetPosition(this.AssociatedObject);
            // 设置滑动判断标志
            if (!point.X.Equals(MouseDownPoint.X) || !point.Y.Equals(MouseDownPoint.Y))
            {
                isTranstantMessage = false;
            }
            // 设置popup坐标
            PlacePopup(point);

            // 获取坐标点子元素
            var result = this.AssociatedObject.InputHitTest(point);
            if (result != null)
            {
                var item = result as DependencyObject;
                if (item != null)
                {
                    // Both lookups start from the same hit element; a child only counts when it is
                    // itself contained in that parent's Items collection.
                    var child = item.GetNearestParentWithType<ChildT>();
                    var parent = item.GetNearestParentWithType<ParentT>();

                    if (parent != null && child != null && parent.Items.Contains(child))
                    {
                        // Staying on the same entry returns early, so focus and selection are not
                        // reapplied on every move.
                        if (selected_item == child)
                        {
                            return;
                        }
                        // Focus is given to the selector before its SelectedItem is set.
                        if (!parent.IsFocused)
                        {
                            parent.Focus();
                        }
                        parent.SelectedItem = child;
                        parent_item = parent;
                        selected_item = child;
                        // The return skips the clearing step below.
                        return;
                    }
                }
            }
            // Reached when the pointer is not over a valid entry: the earlier selection is
            // cleared, but only if that entry is still in the selector's Items.
            if (parent_item != null && selected_item != null)
            {
                if (parent_item.Items.Contains(selected_item))
                {
                    parent_item.SelectedItem = null;
                    selected_item = null;
                }
            }
        }

        /// <summary>
        /// Receives the element whose drag just started.
        /// </summary>
        public delegate void StartDragSignHandler(IDragMoveAble item);
        public event StartDragSignHandler StartDragMoveAble;

        /// <summary>
        /// Receives the dragged element and the entry selected at release, which is null when the
        /// pointer was not over one; both are null after a release with no drag.
        /// </summary>
        public delegate void EndDragSignHandler(IDragMoveAble item, FrameworkElement selectitem);
        public event EndDragSignHandler EndDragMoveAble;

        /// <summary>
        /// Raised after EndDragMoveAble on every release the control receives.
        /// </summary>
        public event Action Refresh;

        /// <summary>
        /// Runs on every left release, whether or not a drag started; the end events fire and the
        /// state resets in each case.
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
            // Handlers get target_item and selected_item before both are cleared below.
            EndDragMoveAble?.Invoke(target_item, selected_item);
            Refresh?.Invoke();
            target_item = null;
            selected_item = null;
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
        /// Element being dragged; null outside a drag.
        /// </summary>
        private IDragMoveAble target_item;

        /// <summary>
        /// Selector whose SelectedItem was last set during a drag; kept after release.
        /// </summary>
        private Selector parent_item;

        /// <summary>
        /// Entry selected by this behavior during the current drag, or null.
        /// </summary>
        private FrameworkElement selected_item;
    }

}
