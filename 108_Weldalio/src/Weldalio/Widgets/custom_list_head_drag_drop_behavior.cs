namespace Weldalio.Widgets {
	using Weldalio.UI.Controls;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using Microsoft.Xaml.Behaviors;
	using Weldalio.Sdk;

	/// <summary>
	/// Lets the buttons of the list head set module be dragged and dropped to new positions.
	/// </summary>
	public class custom_list_head_drag_drop_behavior : Behavior<custom_list_head_set_module> {
		private bool _mouse_down;
		private bool isDragging;
		private Popup _popup;

		/// <summary>
		/// Initialises a new instance of the <see cref="custom_list_head_drag_drop_behavior"/> class.
		/// </summary>
		public custom_list_head_drag_drop_behavior() {
			_mouse_down = false;
			this.isDragging = false;
		}

		/// <summary>
		/// On attached to the module.
		/// </summary>
		protected override void OnAttached() {
			base.OnAttached();
			popup = new Popup() { AllowsTransparency = true };
			this.AssociatedObject.PreviewMouseLeftButtonDown += this.mouse_left_button_down;
			this.AssociatedObject.MouseMove += this.mouse_move;
			this.AssociatedObject.MouseLeftButtonUp += this.mouse_left_button_up;
		}

		/// <summary>
		/// On detached from the module.
		/// </summary>
		protected override void OnDetaching() {
			base.OnDetaching();
			this.AssociatedObject.PreviewMouseLeftButtonDown -= this.mouse_left_button_down;
			this.AssociatedObject.MouseMove -= this.mouse_move;
			this.AssociatedObject.MouseLeftButtonUp -= this.mouse_left_button_up;
			popup = null;
		}
		Point offPoint = new System.Windows.Point(0, 0);
		/// <summary>
		/// On the mouse left button down event.
		/// If the element under the mouse belongs to a movable selected button, the drag starts
		/// and the button is shown in a popup that follows the mouse.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private void mouse_left_button_down(object sender, MouseButtonEventArgs e) {
			// Only presses whose source is a DependencyObject can start a drag.
			if (!(e.OriginalSource is DependencyObject))
				return;

			var hitTestResult = this.AssociatedObject.InputHitTest(e.GetPosition(this.AssociatedObject));
			if (hitTestResult != null) {
				var d = hitTestResult as DependencyObject;
				// Presses on Path or Run content, or on the border named "radioButtonBorder", are
				// left to that element and never start a drag.
				if (d is System.Windows.Shapes.Path || d is System.Windows.Documents.Run)
					return;
				if (d is Border && (d as Border).Name == "radioButtonBorder") return;
                active_button = d.get_nearest_parent_with_type<ClosableButton>();
                // Only a movable ClosableButton named "selected" can be dragged.
                if (this.active_button != null && this.active_button.IsCanMove && this.active_button.Name== "selected")
				{
					// The grab point inside the button keeps it under the cursor at the same
					// offset while it is dragged.
					offPoint = e.GetPosition(this.active_button);
					int columnIndex = Grid.GetColumn(this.active_button);
					int rowIndex = Grid.GetRow(this.active_button);
					// Takes the button's own grid cell as its start position before the panel is
					// re-laid out.
					this.AssociatedObject.set_avtive_button(columnIndex, rowIndex, this.active_button);
					this.AssociatedObject.reset_selected_panel();
					this.AssociatedObject.CaptureMouse();
					_mouse_down = true;
					this.isDragging = true;
					// Reparents the button into the popup, so it leaves the panel until
					// insert_active_button puts it back.
					popup.Child = this.active_button;
					popup.Width = this.active_button.ActualWidth;
					popup.PlacementTarget = this.AssociatedObject;
					if (!popup.IsOpen)
						popup.IsOpen = true;
					Size size = new Size(popup.ActualWidth, popup.ActualHeight);
					System.Windows.Point position = e.GetPosition(this.AssociatedObject);
					double v = size.Height / 2;
                    // Positions the popup by cursor minus grab offset and half the popup height.
                    // For example, cursor y 40, offset 10 and height 20 give a top of 20.
                    popup.PlacementRectangle = new Rect(position.X - offPoint.X, position.Y - v - offPoint.Y, size.Width,size.Height);
					this.AssociatedObject.Cursor = WeldalioCours.Hand;
					this.AssociatedObject.CaptureMouse();
				}
			}
		}


        private void mouse_move(object sender, MouseEventArgs e)
        {
			#region 拖动按钮

			// Drag state is set only by a valid press, so moves without one are ignored.
			if (_mouse_down == false)
				return;
			if (this.isDragging == false)
				return;
			if (this.active_button == null)
				return;
			popup.Child = active_button;
			popup.Width = active_button.ActualWidth;
			popup.PlacementTarget = AssociatedObject;
			if (!popup.IsOpen)
				popup.IsOpen = true;
			Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            System.Windows.Point position = e.GetPosition(this.AssociatedObject);
            double v = size.Height / 2;
            popup.PlacementRectangle = new Rect(position.X - offPoint.X, position.Y - v - offPoint.Y, size.Width, size.Height);
            //按钮交换的功能实现
            //获取鼠标下方的控件
            var hitTestResult = this.AssociatedObject.InputHitTest(e.GetPosition(this.AssociatedObject));
			if (hitTestResult != null) {
				ClosableButton nearButton = (hitTestResult as DependencyObject).get_nearest_parent_with_type<ClosableButton>();
				// Only another movable "selected" button counts as a drop target; moving over the
				// dragged button itself or a fixed one changes nothing.
				if (nearButton != null && nearButton.IsCanMove && nearButton != this.active_button && nearButton.Name == "selected") {
					int columnIndex = Grid.GetColumn(nearButton);
					int rowIndex = Grid.GetRow(nearButton);
					this.AssociatedObject.set_avtive_button(columnIndex, rowIndex, this.active_button);
					this.AssociatedObject.reset_selected_panel();
				}
			}
          
            #endregion
        }

		/// <summary>
		/// On the mouse left button up event.
		/// If a drag is going on, the mouse capture is released, the dragged button is inserted
		/// and the drag ends.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private void mouse_left_button_up(object sender, MouseButtonEventArgs e) {
			// A release without a drag in progress returns early, so a plain click changes no
			// capture, cursor or layout.
			if (this.isDragging == false)
				return;
			this._mouse_down = false;
			this.isDragging = false;
			popup.Width = 0;
			this.AssociatedObject.Cursor = Cursors.Arrow;
			this.AssociatedObject.ReleaseMouseCapture();
			// Capture is released before the button is reinserted; the popup closes last.
			this.AssociatedObject.insert_active_button();
			// OldCursor is never assigned in the shown code, so this sets the cursor to null and
			// overrides the Arrow set above.
			this.AssociatedObject.Cursor = OldCursor;
			popup.IsOpen = false;
		}
		System.Windows.Input.Cursor OldCursor;
		private void closed(object sender, System.EventArgs e) {

		}
		private Popup popup { get => _popup; set => _popup = value; }
        private ClosableButton active_button;
		
	}
}
