/*
 * Makes a WrapPanel's children reorderable by dragging. Pressing over a draggable IDragMoveAble
 * child hides that child, shows its DragControl copy in a popup that follows the pointer, and
 * captures the mouse. Moving over another draggable child moves the hidden original to that
 * child's index. Releasing raises PosChanged if anything moved, restores the child and closes the
 * popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.Widgets.NewFieldGrid {
    public class DragFieldWrapPanelBehavior : Behavior<WrapPanel> {

        /// <summary>
        /// True from a press on a draggable child until the button is released; mouse_move does
        /// nothing while it is false.
        /// </summary>
        public bool _mouse_down = false;
        /// <summary>
        /// Set by the first reorder and not cleared anywhere in this class.
        /// </summary>
        public bool isChanged = false;

        Cursor OldCursor;

        IDragMoveAble target_item;

        public event EventHandler PosChanged;

        Popup _popup;
        Popup popup { get { return _popup; } set { _popup = value; } }

        /// <summary>
        /// Where the pointer pressed within the tile, so the floating copy keeps the same grab
        /// offset.
        /// </summary>
        Point offPoint = new Point (0, 0);

        /// <summary>
        /// Set true on each press and false once the pointer moves away from the press point.
        /// </summary>
        bool isTranstantMessage = true;
        Point MouseDownPoint = new Point (0, 0);

        public DragFieldWrapPanelBehavior () {
        }

        protected override void OnAttached () {
            base.OnAttached ();
            popup = new Popup () { AllowsTransparency = true };
            this.AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;

            this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            this.AssociatedObject.MouseMove += mouse_move;
        }
        public void mouse_left_button_down (object sender, MouseButtonEventArgs e) {
            isTranstantMessage = true;

            MouseDownPoint = e.GetPosition (AssociatedObject);
            // The hit element is resolved to an IDragMoveAble through Helpers. A null or
            // non-draggable result leaves the press unhandled.
            var target = AssociatedObject.InputHitTest (MouseDownPoint);
            if (target == null)
                return;
            var target_dep = target as DependencyObject;
            if (target_dep == null)
                return;

            var target_wrap = Helpers.get_nearest_parent_with_type<IDragMoveAble> (target_dep);
            if (target_wrap == null || target_wrap.dragable == false)
                return;

            //get touch point to container
            if (target_wrap is IInputElement)
                offPoint = e.GetPosition (target_wrap as IInputElement);

            target_item = target_wrap;

            // A separate copy floats in the popup while the original stays in the panel and keeps
            // its slot.
            var clone = target_wrap.DragControl;
            popup.Child = clone;
            popup.PlacementTarget = AssociatedObject;

            _mouse_down = true;

            (target_wrap as FrameworkElement).Visibility = Visibility.Hidden;

            if (!popup.IsOpen) {
                popup.IsOpen = true;
            }

            Size size = new Size ((target_wrap as FrameworkElement).ActualWidth, (target_wrap as FrameworkElement).ActualHeight);

            var p = e.GetPosition (AssociatedObject);

            double x1 = size.Height / 2.0;
            // For example, a press at (150, 40) with grab offset (20, 10) on a tile 25 high gives
            // a rectangle at (130, 17.5).
            popup.PlacementRectangle = new Rect (p.X - offPoint.X, p.Y - x1 - offPoint.Y, size.Width, size.Height);

            OldCursor = AssociatedObject.Cursor;
            AssociatedObject.Cursor = Cursors.Hand;
            // Capturing keeps move and release events coming to the panel even when the pointer
            // leaves it.
            AssociatedObject.CaptureMouse ();
        }

        private void mouse_move (object sender, MouseEventArgs e) {
            if (!_mouse_down)
                return;

            if (!popup.IsOpen) {
                popup.IsOpen = true;
            }
            Size size = new Size (popup.ActualWidth, popup.ActualHeight);

            var current_point = e.GetPosition (AssociatedObject);
            if (!current_point.Equals (MouseDownPoint))
                isTranstantMessage = false;

            var x = size.Height / 2.0;
            popup.PlacementRectangle = new Rect (current_point.X - offPoint.X, current_point.Y - x - offPoint.Y, size.Width, size.Height);

            var target = AssociatedObject.InputHitTest (e.GetPosition (AssociatedObject));

            if (target == null)
                return;
            var target_dep = target as DependencyObject;
            if (target_dep == null)
                return;

            var target_wrap = Helpers.get_nearest_parent_with_type<IDragMoveAble> (target_dep);

            if (target_wrap == null || target_wrap.dragable == false || target_wrap == this.target_item)
                return;

            // The index is read before removal, so the result depends on direction. Dragging A
            // over C in [A, B, C] takes index 2 and gives [B, C, A]; dragging C over A takes index
            // 0 and gives [C, A, B].
            var index = AssociatedObject.Children.IndexOf (target_wrap as Control);
            AssociatedObject.Children.Remove (target_item as Control);
            AssociatedObject.Children.Insert (index, target_item as Control);
            isChanged = true;

        }

        /// <summary>
        /// Visibility is restored and the popup closed even when no drag started. PosChanged is
        /// sent with the panel as its sender.
        /// </summary>
        private void mouse_left_button_up (object sender, MouseButtonEventArgs e) {
            if (_mouse_down) {
                _mouse_down = false;

                if (isChanged && PosChanged != null) {
                    PosChanged (AssociatedObject, new EventArgs ());
                }

                AssociatedObject.ReleaseMouseCapture ();
                AssociatedObject.Cursor = OldCursor;
            }

            if (target_item != null)
                (target_item as FrameworkElement).Visibility = Visibility.Visible;
            popup.IsOpen = false;

        }

        /// <summary>
        /// Removes the three mouse handlers added in OnAttached.
        /// </summary>
        protected override void OnDetaching () {
            base.OnDetaching ();
            AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            AssociatedObject.MouseMove -= mouse_move;
        }
    }

}
