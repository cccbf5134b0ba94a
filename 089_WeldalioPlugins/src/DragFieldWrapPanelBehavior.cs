/*
 * Lets the user reorder a WrapPanel's children by dragging them with the left mouse button.
 * Pressing on a draggable item hides it and shows its DragControl in a popup that follows the
 * cursor, and moving over another draggable item moves the hidden item to that item's index.
 * Releasing restores the cursor, shows the item, closes the popup and raises PosChanged only when
 * the order changed. The fields _mouse_down, target_item, offPoint and isChanged carry one drag
 * from press to release.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
namespace Weldalio.Plugins{
	public class DragFieldWrapPanelBehavior : Behavior<WrapPanel>{
		public bool _mouse_down{ get; set; } = false;
		public bool isChanged{ get; set; } = false;
		private Cursor OldCursor = null;
		public event EventHandler PosChanged;
		private IDragMoveAble target_item = null;
		/// <summary>
		/// The transparent popup is created here so the handlers that use it can rely on it
		/// existing.
		/// </summary>
		override protected void OnAttached(){
			base.OnAttached();
			popup = new Popup();
			popup.AllowsTransparency = true;
			this.AssociatedObject.MouseLeftButtonDown += mouse_left_button_down;
			this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
			this.AssociatedObject.MouseMove += mouse_move;
		}
		private Popup popup{ get; set; }
		/// <summary>
		/// Cursor position inside the pressed item, kept so the popup holds the same grab point
		/// under the cursor.
		/// </summary>
		private Point offPoint = new Point(0,0);
		public void mouse_left_button_down(object sender,MouseButtonEventArgs e) {
			Point pos = e.GetPosition(AssociatedObject);
			IInputElement obj = AssociatedObject.InputHitTest(pos);
			DependencyObject depObj = obj as DependencyObject;
			if(depObj == null)return;
			IDragMoveAble container = Sdk.Helpers.get_nearest_parent_with_type<IDragMoveAble>(depObj);
			if(container == null || !container.dragable)return;
			if(container is IInputElement)
				offPoint = e.GetPosition(container as IInputElement);
			target_item = container;
			FrameworkElement tempCore = container.DragControl;
			popup.Child = tempCore;
			popup.PlacementTarget = AssociatedObject;
			this._mouse_down = true;
			(container as FrameworkElement).Visibility = System.Windows.Visibility.Collapsed;
			if (!popup.IsOpen) {
				popup.IsOpen = true;
			}
			Size size = new Size((container as FrameworkElement).ActualWidth, (container as FrameworkElement).ActualHeight);
			Point pos2 = e.GetPosition(this.AssociatedObject);
			double qulik_drage_top = size.Height/2;
			// Example: cursor (100,50), grab offset (10,5) and item height 40 give a rectangle at
			// left 90, top 25.
			popup.PlacementRectangle = new Rect(pos2.X-offPoint.X, pos2.Y-qulik_drage_top-offPoint.Y,size.Width,size.Height);
			this.OldCursor = this.AssociatedObject.Cursor;
			this.AssociatedObject.Cursor = Cursors.Hand;
			// Capture keeps move and up events coming to the panel after the cursor leaves it.
			AssociatedObject.CaptureMouse();
		}
		private void mouse_move(object sender,MouseEventArgs e){
			if(!this._mouse_down) return;
			if (!popup.IsOpen) {
				popup.IsOpen = true;
			}
			// The popup's size is used because the dragged item is collapsed.
			Size size = new Size(popup.ActualWidth,popup.ActualHeight);
			Point pos2 = e.GetPosition(this.AssociatedObject);
			double qulik_drage_top = size.Height/2;
			popup.PlacementRectangle = new Rect(pos2.X-offPoint.X, pos2.Y-qulik_drage_top-offPoint.Y,size.Width,size.Height);
			IInputElement obj = AssociatedObject.InputHitTest(e.GetPosition(this.AssociatedObject));
			if(obj == null)return;
			DependencyObject depObj = obj as DependencyObject;
			if(depObj == null)return;
			IDragMoveAble container = Sdk.Helpers.get_nearest_parent_with_type<IDragMoveAble>(depObj);
			if(container == null || !container.dragable || container == target_item)return;
			// The index is read before removal, so a target at 1 hovered onto index 3 lands at 3,
			// after that item, while a target at 3 hovered onto 1 lands at 1, before it.
			int container_pos = AssociatedObject.Children.IndexOf(container as Control);
			AssociatedObject.Children.Remove(target_item as Control);
			AssociatedObject.Children.Insert(container_pos, target_item as Control);
			this.isChanged = true;
		}
		private void mouse_left_button_up(object sender,MouseButtonEventArgs e){
			if(this._mouse_down){
				this._mouse_down = false;
				// Only drags that reordered children notify subscribers.
				if (isChanged && PosChanged != null) {
					this.PosChanged(this.AssociatedObject,new System.EventArgs());
				}
				this.isChanged = false;
				AssociatedObject.ReleaseMouseCapture();
				this.AssociatedObject.Cursor = this.OldCursor;
			}
			if(target_item != null)
				(target_item as FrameworkElement).Visibility = System.Windows.Visibility.Visible;
			popup.IsOpen = false;
		}
		override protected void OnDetaching(){
			base.OnDetaching();
			this.AssociatedObject.MouseLeftButtonDown -= mouse_left_button_down;
			this.AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
			this.AssociatedObject.MouseMove -= mouse_move;
		}
	}
}
