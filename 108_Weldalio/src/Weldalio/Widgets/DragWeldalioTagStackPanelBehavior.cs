/*
 * Lets the user reorder the BlockStockBarModuleItem children of a StackPanel by dragging. A press
 * on a draggable item records the grab offset, loads the item's DragControl into a popup and
 * captures the mouse. Moves swap the item into the slot of whichever other draggable item lies
 * under the pointer; once a swap has happened, the original is hidden and the popup shows as a
 * floating copy. Release raises PosChanged if the order changed, or checks the item's button if it
 * did not, so a press without reordering acts as a click.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public class DragWeldalioTagStackPanelBehavior : Behavior<StackPanel>
    {
        private Cursor OldCursor;
        private BlockStockBarModuleItem target_item;
        private Popup popup { get; set; }
        /// <summary>
        /// Pointer position inside the grabbed item; its X keeps the popup under the grab point,
        /// and its Y is reused as the hit-test row while moving.
        /// </summary>
        private System.Windows.Point offPoint = new System.Windows.Point(0, 0);

        public bool Mouse_down { get; set; } = false;
        public bool IsChanged { get; set; } = false;

        public event EventHandler PosChanged;

        private bool isTranstantMessage = true;

        private System.Windows.Point MouseDownPoint = new System.Windows.Point(0, 0);

        protected override void OnAttached()
        {
            base.OnAttached();

            popup = new Popup
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Relative,
            };
            this.AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Mouse_left_button_down);
            this.AssociatedObject.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Mouse_left_button_up);
            this.AssociatedObject.PreviewMouseMove += new MouseEventHandler(Mouse_move);
        }

        /// <summary>
        /// Hit-tests the press, walks up to the nearest tag item and starts a drag only if
        /// IsCanDrag accepts the event. The popup starts at the item's left edge: a press at x 150
        /// that lands 20 into the item puts it at 130.
        /// </summary>
        private void Mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            isTranstantMessage = true;
            this.IsChanged = false;

            MouseDownPoint = e.GetPosition(base.AssociatedObject);
            var inputElement = this.AssociatedObject.InputHitTest(MouseDownPoint);
            if (inputElement != null)
            {
                if (inputElement is DependencyObject dependencyObject)
                {
                    var tagItem = dependencyObject.get_nearest_parent_with_type<BlockStockBarModuleItem>();
                    if (tagItem != null && tagItem.IsCanDrag(e))
                    {
                        if (tagItem != null)
                        {
                            offPoint = e.GetPosition(tagItem);
                        }

                        this.target_item = tagItem;

                        var passengerInfo = tagItem.DragControl;
                        popup.Child = passengerInfo;
                        popup.PlacementTarget = this.AssociatedObject;
                        Mouse_down = true;

                        Size popupSize = new Size(tagItem.ActualWidth, tagItem.ActualHeight);
                        var point = e.GetPosition(this.AssociatedObject);
                        popup.PlacementRectangle = new System.Windows.Rect(point.X - offPoint.X, 0, popupSize.Width, popupSize.Height);
                        OldCursor = AssociatedObject.Cursor;
                        // Capturing keeps move and release events coming to the panel even when
                        // the pointer leaves it.
                        this.AssociatedObject.CaptureMouse();
                        return;
                    }
                    else
                    {
                        this.target_item = null;
                    }
                }
            }
        }

        private void Mouse_move(object sender, MouseEventArgs e)
        {
            if (!Mouse_down) return;

            // The original stays visible and the popup closed until the first reorder, so a plain
            // press and release never shows the floating copy.
            if (this.target_item.Visibility != Visibility.Hidden && this.IsChanged)
            {
                this.target_item.Visibility = Visibility.Hidden;
                this.AssociatedObject.Cursor = Cursors.Hand;

            }

            if (!popup.IsOpen && this.IsChanged)
            {
                popup.IsOpen = true;
            }

            Size popupSize = new Size(popup.ActualWidth, popup.ActualHeight);
            var point = e.GetPosition(this.AssociatedObject);

            if (!point.Equals(MouseDownPoint))
            {
                isTranstantMessage = false;
            }

            // The popup follows the pointer minus the grab offset. It is clamped so its left edge
            // stops at MaxWidth minus the item width and its button's right margin.
            popup.PlacementRectangle = new System.Windows.Rect(point.X >= this.AssociatedObject.MaxWidth - target_item.ActualWidth ? this.AssociatedObject.MaxWidth - target_item.ActualWidth - this.target_item.BlockButton.Margin.Right : point.X - offPoint.X, 0,
                popupSize.Width, popupSize.Height);
            var hitPoint = e.GetPosition(this.AssociatedObject);

            // Testing at the grab Y rather than the pointer Y keeps the lookup on the row of items
            // when the pointer drifts vertically.
            hitPoint.Y = offPoint.Y;
            var inputElement = this.AssociatedObject.InputHitTest(hitPoint);
            if (inputElement != null)
            {
                if (inputElement is DependencyObject dependencyObject)
                {
                    var tagItem = dependencyObject.get_nearest_parent_with_type<BlockStockBarModuleItem>();
                    if (tagItem != null && tagItem.dragable && tagItem != this.target_item)
                    {
                        var index = AssociatedObject.Children.IndexOf(tagItem);
                        if (AssociatedObject.Children.IndexOf(this.target_item) == index)
                        {
                            return;
                        }
                        // Removing and then inserting at the other item's old index swaps
                        // neighbours in both directions: in A,B,C, dragging A onto B gives B,A,C
                        // and dragging C onto B gives A,C,B.
                        AssociatedObject.Children.Remove(this.target_item);

                        AssociatedObject.Children.Insert(index, this.target_item);
                        this.IsChanged = true;
                    }
                }
            }
        }

        private void Mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            // Mouse_down is set only when the press handler started a drag, so other releases just
            // restore visibility and close the popup.
            if (Mouse_down)
            {
                Mouse_down = false;
                if (this.IsChanged)
                {
                    PosChanged?.Invoke(this.AssociatedObject, new EventArgs());
                }
                else
                {
                    // No reorder happened, so the press is treated as selecting this item.
                    target_item.BlockButton.IsChecked = true;
                }
                this.AssociatedObject.ReleaseMouseCapture();
                this.AssociatedObject.Cursor = OldCursor;
            }

            if (this.target_item != null)
            {
                this.target_item.Visibility = Visibility.Visible;
            }

            popup.IsOpen = false;
        }

        /// <summary>
        /// Removes the same three handlers OnAttached added, so a detached panel no longer drives
        /// the behavior.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseLeftButtonDown -= Mouse_left_button_down;
            this.AssociatedObject.PreviewMouseLeftButtonUp -= Mouse_left_button_up;
            this.AssociatedObject.PreviewMouseMove -= Mouse_move;
        }
    }
}
