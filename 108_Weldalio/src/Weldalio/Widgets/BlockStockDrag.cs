/*
 * Lets the user reorder the items of a WPF ListBox by dragging them with the left mouse button. A
 * press records the pressed item, its index and height, and captures the mouse. Moving shows a
 * popup label with the item's text at the pointer and a thin separator popup at the drop line.
 * Release hit-tests the drop point, removes the dragged item and reinserts it, raises PosChanged
 * and hands the resulting ids to the parent module. Fields such as find_item, draggedItem,
 * hitIndex and Is_can_change carry state from press through move to release, and MouseUpDo resets
 * them.
 */
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Attached through Behavior&lt;ListBox&gt;, so AssociatedObject is the ListBox whose Items are
    /// reordered; the code casts each entry of Items to ListBoxItem, so the list is expected to
    /// hold item containers directly.
    /// </summary>
    public class BlockStockDrag : Behavior<ListBox>
    {
        #region 属性

        /// <summary>
        /// Checked only when a press starts; when false no drag begins, but the wheel handler still
        /// scrolls.
        /// </summary>
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// Press position in ListBox coordinates, used for the 8-pixel move threshold and for the
        /// up-or-down decision on release.
        /// </summary>
        private Point MouseDownPoint;
        /// <summary>
        /// Set when a block that may not be moved is dragged; it stops all move handling, and the
        /// release shows a dialog instead of reordering.
        /// </summary>
        private bool IsShowTip = false;
        /// <summary>
        /// Resource key handed to set_ui_text when the tip dialog is built.
        /// </summary>
        private string _strTipKey = "";
        /// <summary>
        /// Copied from the parent module in the constructor and passed along with user-action
        /// messages after a move.
        /// </summary>
        public UIElement ClawUIElement { get; set; } = null;
        #endregion

        /// <summary>
        /// Pressed item's height truncated to int; it stays 0 until the first press, and while 0
        /// the wheel index offsets are skipped.
        /// </summary>
        private int ItemHeight = 0;
        /// <summary>
        /// Last valid index of the list, refreshed only inside Get_last_line and compared with
        /// targetIndex on release.
        /// </summary>
        private int ItemsCount = 0;
        /// <summary>
        /// ListBox ActualHeight captured at press time, used as the lower bound for showing the
        /// separator and for ending a drag below the list.
        /// </summary>
        private int ListBoxLength = 0;

        #region 鼠标操作

        /// <summary>
        /// Set together on a successful press and cleared on release.
        /// </summary>
        private bool _mouse_down = false;
        private bool isDragging = false;
        /// <summary>
        /// True only after a release actually moved an item; it gates GetAfterDragBlockIDList.
        /// </summary>
        private bool isDragged = false;
        /// <summary>
        /// Index of the pressed item; a move is attempted only when this is not -1.
        /// </summary>
        private int hitIndex = -1;
        private int targetIndex = -1;
        /// <summary>
        /// Holds the pressed item from press through move, and is overwritten with the drop item on
        /// release.
        /// </summary>
        private System.Windows.Controls.ListBoxItem find_item = null;
        /// <summary>
        /// The ListBoxItem being moved; cleared in MouseUpDo.
        /// </summary>
        private object draggedItem = null;
        /// <summary>
        /// Three-pixel bar with a one-pixel top and bottom border that forms the visible drop line.
        /// </summary>
        private readonly Label temp_label = new Label();
        /// <summary>
        /// Popup showing temp_label as the drop-position marker.
        /// </summary>
        private readonly Popup m_seperator = new Popup();
        private readonly TextBlock code_text = new TextBlock() { Padding = new Thickness(5, 0, 0, 0) };
        private readonly TextBlock name_text = new TextBlock() { Padding = new Thickness(5, 0, 0, 0) };
        /// <summary>
        /// Either the left or the right module passed to the constructor; it selects the label
        /// layout, the locked-block checks and how ids are published.
        /// </summary>
        private object parent_module = null;
        #endregion

        /// <summary>
        /// Drag label placed into Popup while moving.
        /// </summary>
        private readonly Label m_label = new System.Windows.Controls.Label();

        /// <summary>
        /// Accepts either module type: the left module's label shows only a name, and the right
        /// module's label shows code followed by name. Any other object leaves parent_module null
        /// and the labels unstyled.
        /// </summary>
        public BlockStockDrag(object obj)
        {
            var left_obj = obj as BlockStockLeftModule;
            if (left_obj != null)
            {
                parent_module = (obj as BlockStockLeftModule);
                m_label.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.T4, OpacityKeys.Opacity5));
                var panel = new DockPanel();
                m_label.Content = panel;
                panel.Children.Add(name_text);
                name_text.SetForegroundKey(BrushKeys.SecurityName);
                // Same drop-line styling in both branches: a 3-pixel tall bar with one-pixel top
                // and bottom borders, no padding or margin.
                temp_label.BorderThickness = new System.Windows.Thickness(0, 1, 0, 1);
                temp_label.SetBorderBrushKey(BrushKeys.L3);
                temp_label.Height = 3;
                temp_label.SetBackgroundKey(BrushKeys.T4);
                temp_label.Padding = ThickNessHelper.zero;
                temp_label.Margin = ThickNessHelper.zero;
                m_seperator.Child = temp_label;
                m_label.HorizontalAlignment = HorizontalAlignment.Left;
                ClawUIElement = left_obj.ClawUIElement;
            }
            else
            {
                // Right-module branch mirrors the left one, but adds code_text before name_text in
                // the label's panel.
                var right_obj = obj as BlockStockRightModule;
                if (right_obj != null)
                {
                    parent_module = obj as BlockStockRightModule;
                    m_label.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.T4, OpacityKeys.Opacity5));
                    var panel = new DockPanel();
                    m_label.Content = panel;
                    panel.Children.Add(code_text);
                    panel.Children.Add(name_text);
                    code_text.SetForegroundKey(BrushKeys.SecurityName);
                    name_text.SetForegroundKey(BrushKeys.SecurityName);
                    temp_label.BorderThickness = new System.Windows.Thickness(0, 1, 0, 1);
                    temp_label.SetBorderBrushKey(BrushKeys.L3);
                    temp_label.Height = 3;
                    temp_label.SetBackgroundKey(BrushKeys.T4);
                    temp_label.Padding = ThickNessHelper.zero;
                    temp_label.Margin = ThickNessHelper.zero;
                    m_seperator.Child = temp_label;
                    m_label.HorizontalAlignment = HorizontalAlignment.Left;
                    ClawUIElement = right_obj.ClawUIElement;
                }
            }
        }

        /// <summary>
        /// Returns an empty list unless the last release moved an item; otherwise it walks Items in
        /// their current order and collects Blockid from each left-module item, skipping any whose
        /// content is of another type.
        /// </summary>
        public List<int> GetAfterDragBlockIDList()
        {
            List<Int32> list = new List<Int32>();
            if (isDragged)
            {
                foreach (var s in AssociatedObject.Items)
                {
                    var item = ((ListBoxItem)s).Content as BlockStockLeftModuleItem;
                    if (item == null) { continue; }
                    int id = item.Blockid;
                    list.Add(id);
                }
            }
            return list;
        }

        #region 事件

        /// <summary>
        /// Creates the drag popup with transparency allowed. Press, release and wheel use Preview
        /// (tunnelling) events, so they run before the ListBox's own handling; MouseMove is hooked
        /// as the bubbling event.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            Popup = new System.Windows.Controls.Primitives.Popup() { AllowsTransparency = true };
            AssociatedObject.PreviewMouseLeftButtonDown += Mouse_left_button_down;
            AssociatedObject.PreviewMouseWheel += Mouse_wheel;
            AssociatedObject.MouseMove += Mouse_move;
            AssociatedObject.PreviewMouseLeftButtonUp += Mouse_left_button_up;
        }

        /// <summary>
        /// Scrolls only while the left button is held, as during a drag. It asks
        /// GetBoxIndexByPosizition for a row to bring into view, clamps it to the list and scrolls
        /// to that entry.
        /// </summary>
        private void Mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            // MouseWheelEventArgs derives from MouseEventArgs, so this cast succeeds for every
            // wheel event.
            var mouseEventArgs = e as MouseEventArgs;
            if (mouseEventArgs is not null)
            {
                if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    var point = e.Source as UIElement;
                    var pos = mouseEventArgs.GetPosition(point);
                    int index = -1;
                    // A Delta of 0 leaves index at -1, which the clamp below turns into 0.
                    if (e.Delta > 0)
                    {
                        index = GetBoxIndexByPosizition(pos, isDownToUp: false);
                    }
                    else if (e.Delta < 0)
                    {
                        index = GetBoxIndexByPosizition(pos, isDownToUp: true);
                    }

                    // Clamp example with 20 items: a computed 25 becomes 19, and -1 becomes 0.
                    if (index > AssociatedObject.Items.Count - 1)
                    {
                        index = AssociatedObject.Items.Count - 1;
                    }

                    if (index < 0)
                    {
                        index = 0;
                    }

                    // Guards Items[index] against an empty list.
                    if (AssociatedObject.Items.Count > 0)
                    {
                        AssociatedObject.ScrollIntoView(AssociatedObject.Items[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the item under the point, then uses order = floor(Y / ItemHeight), the row of the
        /// pointer counted from the list's top edge, to push the index past the visible area.
        /// Scrolling down adds 13 - order for orders 1 to 9; scrolling up subtracts order and then
        /// 1 more. Order 0 or 10 and above adds nothing when scrolling down, and only subtracts 1
        /// when scrolling up. The result is -1 when no item is hit.
        /// </summary>
        private int GetBoxIndexByPosizition(Point point, bool isDownToUp)
        {
            int index = -1;
            var result = AssociatedObject.InputHitTest(point);
            if (result is not null)
            {
                // This local find_item shadows the field, so scrolling never changes the drag
                // state.
                var find_item = (result as DependencyObject).get_nearest_parent_with_type<ListBoxItem>();
                if (find_item is not null)
                {
                    index = AssociatedObject.Items.IndexOf(find_item);
                }
            }
            if (index != -1)
            {
                if (ItemHeight != 0)
                {
                    // Integer division, for example Y = 75 and ItemHeight = 24 give order 3.
                    var order = (int)point.Y / ItemHeight;
                    if (isDownToUp)
                    {
                        switch (order)
                        {
                            // Down example: hit index 30 at order 3 gives 40, and at order 1 gives
                            // 42.
                            case 1:
                                index += 12;
                                break;
                            case 2:
                                index += 11;
                                break;
                            case 3:
                                index += 10;
                                break;
                            case 4:
                                index += 9;
                                break;
                            case 5:
                                index += 8;
                                break;
                            case 6:
                                index += 7;
                                break;
                            case 7:
                                index += 6;
                                break;
                            case 8:
                                index += 5;
                                break;
                            case 9:
                                index += 4;
                                break;
                        }
                    }
                    else
                    {
                        switch (order)
                        {
                            // Up example: hit index 30 at order 3 gives 30 - 3 - 1 = 26.
                            case 1:
                                index -= order;
                                break;
                            case 2:
                                index -= order;
                                break;
                            case 3:
                                index -= order;
                                break;
                            case 4:
                                index -= order;
                                break;
                            case 5:
                                index -= order;
                                break;
                            case 6:
                                index -= order;
                                break;
                            case 7:
                                index -= order;
                                break;
                            case 8:
                                index -= order;
                                break;
                            case 9:
                                index -= order;
                                break;
                        }
                        index -= 1;
                    }
                }
            }
            return index;
        }
        /// <summary>
        /// Builds a modal 310 by 170 message window with an OK button, owned by and centred on the
        /// window that contains the ListBox. The caption text and hidden min and max buttons are
        /// applied in the Loaded handler, after the window has loaded. ShowDialog blocks until the
        /// user closes it.
        /// </summary>
        private void ShowTip()
        {
            var uc = new MessageBoxControl("", Sdk.Controls.message_box_button_type.ok);
            uc.text_area.set_ui_text(_strTipKey);
            WeldalioWindow module_window = new WeldalioWindow(false, false)
            {
                Content = uc,
                Width = 310,
                Height = 170,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            module_window.Focus();
            module_window.Owner = WeldalioWindow.GetParentWindow(AssociatedObject);
            module_window.ShowInTaskbar = false;
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            module_window.ShowDialog();
        }
        /// <summary>
        /// Removes the handlers added in OnAttached and drops the popup.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= Mouse_left_button_down;
            AssociatedObject.MouseMove -= Mouse_move;
            AssociatedObject.PreviewMouseLeftButtonUp -= Mouse_left_button_up;
            AssociatedObject.PreviewMouseWheel -= Mouse_wheel;
            AssociatedObject.PreviewMouseLeftButtonUp -= Mouse_left_button_up;
            Popup = null;
        }
        /// <summary>
        /// Starts a drag only for a plain left press on a draggable item. Presses are ignored when
        /// the behavior is disabled, when left Ctrl or left Shift is held, or when the press lands
        /// on an Image or Path. A Border beyond X = 110 is also ignored, as is an item in edit
        /// mode. Only the right-hand Ctrl and Shift keys are not checked.
        /// </summary>
        private void Mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnable) { return; }
            if (e.OriginalSource as DependencyObject == null || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift)) { return; }
            MouseDownPoint = e.GetPosition(AssociatedObject);
            var result = AssociatedObject.InputHitTest(MouseDownPoint);
            if (result != null)
            {
                var pos = e.GetPosition(AssociatedObject);
                if (result is Image || result is Path)
                {
                    return;
                }
                if (pos.X > 110 && result is Border)//隐藏streamer 下面有两行空白，误触发，无视
                {
                    return;
                }
                var point = result as DependencyObject;
                // The nearest ListBoxItem ancestor of the hit element becomes the pressed item.
                find_item = point.get_nearest_parent_with_type<ListBoxItem>();
                if (find_item != null)
                {
                    BlockStockLeftModuleItem left_module_item = ((ContentControl)find_item).Content as BlockStockLeftModuleItem;
                    // An item in edit mode gets no drag state at all.
                    if (left_module_item != null && left_module_item.isEdit)
                    {
                        return;
                    }

                    if (find_item is ListBoxItem && ((ListBoxItem)find_item).Content is BlockStockLeftModuleItem && ((BlockStockLeftModuleItem)((ListBoxItem)find_item).Content).blockName != null)
                    {
                        // Copies the block name into the drag label and sizes the label and the
                        // drop line to the item's width.
                        name_text.Text = ((BlockStockLeftModuleItem)((ListBoxItem)find_item).Content).blockName.Text;
                        m_seperator.Width = find_item.ActualWidth;
                        m_label.Width = find_item.ActualWidth;

                        hitIndex = AssociatedObject.Items.IndexOf(find_item);
                        _mouse_down = true;
                        isDragging = true;
                        draggedItem = find_item;
                        IsShowTip = false;
                        find_item.IsSelected = true;
                        // Capturing the mouse keeps move and release events arriving at the
                        // ListBox after the pointer leaves it.
                        AssociatedObject.CaptureMouse();
                        // List height and item height are fixed here for use by the move and wheel
                        // handlers.
                        ListBoxLength = GetListBoxLength();
                        ItemHeight = (int)find_item.ActualHeight;
                    }
                    else if (find_item is ListBoxItem && ((ListBoxItem)find_item).Content is BlockStockRightSubItem he && ((BlockStockRightSubItem)((ListBoxItem)find_item).Content).NameTextBlock is TextBlock)
                    {
                        // A right-module row supplies both code and name for the label through the
                        // pattern variable he.
                        code_text.Text = he.CodeTextBlock.Text;
                        name_text.Text = he.NameTextBlock.Text;
                        m_seperator.Width = find_item.ActualWidth;
                        m_label.Width = find_item.ActualWidth;

                        hitIndex = AssociatedObject.Items.IndexOf(find_item);
                        _mouse_down = true;
                        isDragging = true;
                        draggedItem = find_item;
                        IsShowTip = false;
                        find_item.IsSelected = true;
                        AssociatedObject.CaptureMouse();
                        ListBoxLength = GetListBoxLength();
                        ItemHeight = (int)find_item.ActualHeight;
                    }
                    else if ((find_item as ListBoxItem) != null && (find_item as ListBoxItem).Content is FavoriteStockManager)
                    {
                        // A row holding a FavoriteStockManager only clears the tip flag, and no
                        // drag starts.
                        IsShowTip = false;
                    }
                }
            }
        }
        /// <summary>
        /// Static, so every instance of this behavior shares one list. It is replaced on each
        /// left-module release and handed to the parent module as its Ids.
        /// </summary>
        public static List<int> listItemIds = new();
        /// <summary>
        /// Runs only after a drag-starting press while the left button is still down and the
        /// pointer has moved at least 8 pixels vertically. It flags locked blocks, then shows the
        /// drag label centred on the pointer and positions the drop line at the hovered row, or at
        /// the first or last row when no row is under the pointer.
        /// </summary>
        private void Mouse_move(object sender, MouseEventArgs e)
        {
            if (!_mouse_down) return;
            if (!isDragging || e.LeftButton != MouseButtonState.Pressed || draggedItem == null) return;
            var mousePos = e.GetPosition(AssociatedObject);
            // For example, a press at Y = 100 ignores moves to 106 but proceeds at 108.
            if (Math.Abs(mousePos.Y - MouseDownPoint.Y) < 8)
            {
                return;
            }
            // Once the tip is flagged, the rest of the drag draws nothing, and the release shows
            // the dialog.
            if (IsShowTip) return;

            if (parent_module is BlockStockLeftModule)
            {
                var left_module_item = (draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem;
                if (left_module_item != null)
                {
                    // In the left module the favourites block and the holdings block cannot be
                    // moved.
                    if (left_module_item.block.Equals(Blocks.my_favourite))
                    {
                        IsShowTip = true;
                        _strTipKey = "BlockSetPanel.CanNotDragMyFavourite";
                        return;
                    }
                    else if (left_module_item.block.Equals(Blocks.HoldStock))
                    {
                        IsShowTip = true;
                        _strTipKey = "BlockSetPanel.CanNotDragMyPosition";
                        return;
                    }
                }
            }

            // Items are made non-focusable for the whole drag and restored on release.
            foreach (object value in AssociatedObject.Items)
            {
                (value as ListBoxItem).Focusable = false;
                (value as ListBoxItem).IsTabStop = false;
            }
            Popup.Child = m_label;
            Popup.Width = AssociatedObject.ActualWidth;
            // Items[0] exists, because a press only starts a drag on an existing item.
            m_seperator.Width = (AssociatedObject.Items[0] as ListBoxItem).ActualWidth;
            m_seperator.PlacementTarget = AssociatedObject;
            Popup.PlacementTarget = AssociatedObject;
            if (!Popup.IsOpen)
            {
                Popup.IsOpen = true;
            }
            var size = new System.Windows.Size(Popup.ActualWidth, Popup.ActualHeight);
            // Half the label height minus 1, for example 11 for a 24-pixel label. The label is
            // placed so its middle sits on the pointer, and the hit test probes that many pixels
            // below the pointer.
            int m_param = (int)(m_label.ActualHeight) / 2 - 1;
            // PlacementRectangle is relative to PlacementTarget, so the label follows the pointer
            // in ListBox coordinates.
            Popup.PlacementRectangle = new System.Windows.Rect(0, mousePos.Y - m_param, size.Width, size.Height);

            IInputElement result = AssociatedObject.InputHitTest(new Point(mousePos.X, mousePos.Y + m_param));
            if (result != null)
            {
                ListBoxItem list_item = (result as DependencyObject).get_nearest_parent_with_type<ListBoxItem>();

                if (list_item != null)
                {
                    Point pos = e.GetPosition(list_item);
                    // mousePos.Y - pos.Y is the hovered row's top edge in list coordinates, and
                    // the extra -4 puts the 3-pixel bar just above that edge. For example, the
                    // pointer at Y = 130 and 10 pixels into the row puts the row top at 120 and
                    // the bar at 116.
                    m_seperator.PlacementRectangle = new System.Windows.Rect(0, mousePos.Y - pos.Y - 4, size.Width, 3);
                    // The bar is opened only while its top stays more than 5 pixels above the
                    // list's bottom.
                    if (mousePos.Y - pos.Y - 4 < ListBoxLength - 5)
                    {
                        m_seperator.IsOpen = true;
                    }
                    // Once the pointer hovers over a row other than the pressed one, a reorder is
                    // allowed on release; the comparison is by reference.
                    if (list_item != find_item)
                    {
                        Is_can_change = true;
                    }
                }
                else
                {
                    // Something other than a row was hit. Get_first_line returns the first row
                    // only when the pointer is within 20 pixels of the top, and otherwise the last
                    // row is used.
                    var lists = Get_first_line(mousePos);
                    if (lists == null)
                    {
                        lists = Get_last_line(mousePos);
                        if (lists != find_item)
                        {
                            Is_can_change = true;
                        }
                        Point pos = e.GetPosition(lists);
                        // With the last row as target, the row's height is added so the bar sits
                        // below it instead of above.
                        m_seperator.PlacementRectangle = new System.Windows.Rect(0, mousePos.Y - pos.Y - 4 + lists.ActualHeight, size.Width, 3);
                        // A pointer below the list's height ends the drag here: both popups close,
                        // capture is released, and MouseUpDo clears find_item and draggedItem
                        // without reordering.
                        if (mousePos.Y > ListBoxLength)
                        {
                            Popup.IsOpen = false;
                            m_seperator.IsOpen = false;
                            find_item.ReleaseMouseCapture();
                            AssociatedObject.ReleaseMouseCapture();

                            MouseUpDo();
                            AssociatedObject.Cursor = Cursors.Arrow;
                        }
                        else if (mousePos.Y - pos.Y - 4 + lists.ActualHeight < ListBoxLength - 5)
                        {
                            m_seperator.IsOpen = true;
                        }
                        // Returning here skips the hand cursor and leaves the event unhandled.
                        return;
                    }
                    else
                    {
                        if (lists != find_item)
                        {
                            Is_can_change = true;
                        }
                        Point pos = e.GetPosition(lists);
                        m_seperator.PlacementRectangle = new System.Windows.Rect(0, mousePos.Y - pos.Y - 4, size.Width, 3);
                        if (mousePos.Y - pos.Y - 4 + lists.ActualHeight < ListBoxLength - 5)
                        {
                            m_seperator.IsOpen = true;
                        }
                    }
                }
            }
            else
            {
                // Nothing was hit at all, as when the captured pointer is outside the list. The
                // same first-or-last choice applies, but the bar position is clamped to stay
                // inside the list.
                var lists = Get_first_line(mousePos);
                if (lists == null)
                {
                    lists = Get_last_line(mousePos);
                    if (lists != find_item)
                    {
                        Is_can_change = true;
                    }
                    Point pos = e.GetPosition(lists);
                    var temp = mousePos.Y - pos.Y - 4 + lists.ActualHeight;
                    // For example, with a list 300 pixels tall a computed 310 becomes 296.
                    if(temp > AssociatedObject.ActualHeight-4)
                    {
                        temp= AssociatedObject.ActualHeight-4;
                    }
                    m_seperator.PlacementRectangle = new System.Windows.Rect(0, temp, size.Width, 3);
                    if (mousePos.Y - pos.Y - 4 + lists.ActualHeight < ListBoxLength - 5 && !m_seperator.IsOpen)
                    {
                        m_seperator.IsOpen = true;
                    }
                    return;
                }
                else
                {
                    if (lists != find_item)
                    {
                        Is_can_change = true;
                    }
                    Point pos = e.GetPosition(lists);
                    var temp = mousePos.Y - pos.Y - 4;
                    // At the top the bar is held at -4 at the highest, just above the first row.
                    if(temp< -4)
                    {
                        temp = -4;
                    }
                    m_seperator.PlacementRectangle = new System.Windows.Rect(0, temp, size.Width, 3);
                    if (mousePos.Y - pos.Y - 4 < ListBoxLength - 5)
                    {
                        m_seperator.IsOpen = true;
                    }
                }
            }
            // Marking the event handled stops it reaching later handlers, except those registered
            // to see handled events.
            AssociatedObject.Cursor = WeldalioCours.Hand;
            e.Handled = true;
        }

        /// <summary>
        /// Returns the first row when the pointer is less than 20 pixels from the top of the
        /// ListBox that contains draggedItem, and otherwise null. Without a dragged item it checks
        /// a fresh empty ListBox and so returns null.
        /// </summary>
        private ListBoxItem Get_first_line(Point point)
        {
            System.Windows.Controls.ListBox listBox = new System.Windows.Controls.ListBox();
            if (draggedItem != null)
            {
                listBox = ((draggedItem as System.Windows.FrameworkElement).get_nearest_parent_with_type<System.Windows.Controls.ListBox>());
            }
            if (listBox.Items.Count > 0)
            {
                if (point.Y < 20)
                {
                    return listBox.Items[0] as ListBoxItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Near the bottom (within 5 pixels of ListBoxLength), it returns the row after the hovered
        /// one if there is one; otherwise it returns the last row, or null for an empty list. For
        /// example, with 10 items, ListBoxLength 300 and the pointer at Y = 297 over row 7, it
        /// returns row 8.
        /// </summary>
        private ListBoxItem Get_last_line(Point point)
        {
            System.Windows.Controls.ListBox listBox = new System.Windows.Controls.ListBox();
            if (draggedItem != null)
            {
                listBox = ((draggedItem as System.Windows.FrameworkElement).get_nearest_parent_with_type<System.Windows.Controls.ListBox>());
            }

            // Side effect: ItemsCount becomes the last index, and the release handler later
            // compares it with targetIndex.
            ItemsCount = listBox.Items.Count - 1;

            if (point.Y > ListBoxLength - 5)
            {
                IInputElement result = AssociatedObject.InputHitTest(new System.Windows.Point(point.X, point.Y));
                ListBoxItem list_item = null;
                if (result != null)
                {
                    list_item = (result as DependencyObject).get_nearest_parent_with_type<ListBoxItem>();
                }
                if (list_item != null)
                {
                    foreach (object value in listBox.Items)
                    {
                        if (value == list_item)
                        {
                            int index = listBox.Items.IndexOf(list_item) + 1;

                            if (index <= ItemsCount)
                            {
                                return listBox.Items[index] as ListBoxItem;
                            }
                        }
                    }
                }
            }
            if (listBox.Items.Count > 0)
            {
                return listBox.Items[listBox.Items.Count - 1] as ListBoxItem;
            }
            return null;
        }
        /// <summary>
        /// Every release restores focusability, even without a drag. After a drag it shows the tip
        /// dialog if one was flagged. Otherwise it finds the drop row by hit-testing a third of the
        /// label height below the pointer and reinserts the dragged item there. It then publishes
        /// the ids and clears the state.
        /// </summary>
        private void Mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            foreach (object value in AssociatedObject.Items)
            {
                (value as ListBoxItem).Focusable = true;
                (value as ListBoxItem).IsTabStop = true;
            }
            if (!isDragging) return;
            // Cleared first, so GetAfterDragBlockIDList returns empty unless this release
            // completes a move.
            isDragged = false;
            _mouse_down = false;
            isDragging = false;
            if (IsShowTip)
            {
                ShowTip();
                return;
            }
            object target = null;
            // A third of the label height, for example 8 for a 24-pixel label.
            var param = (int)(m_label.ActualHeight) / 3;
            if (find_item is not null)
            {
                find_item.ReleaseMouseCapture();
                AssociatedObject.ReleaseMouseCapture();
            }
            AssociatedObject.Cursor = Cursors.Arrow;
            Point pos = e.GetPosition(AssociatedObject);
            IInputElement result = AssociatedObject.InputHitTest(new Point(pos.X, pos.Y + param));

            // Fallbacks when nothing lies under the probe: near the bottom the last row becomes
            // the target, and elsewhere the code probes one item height higher.
            if (result == null && find_item != null)
            {
                if (pos.Y >= ListBoxLength - 4)
                {
                    result = AssociatedObject.InputHitTest(new System.Windows.Point(pos.X, pos.Y));
                    if (result == null)
                    {
                        target = Get_last_line(pos);
                    }
                }
                else
                {
                    result = AssociatedObject.InputHitTest(new System.Windows.Point(pos.X, pos.Y - find_item.ActualHeight));
                }
            }
            // Direction comes from the total vertical travel since the press; no travel counts as
            // moving up.
            bool ismove_down = false;
            if ((pos.Y - MouseDownPoint.Y) > 0)
            {
                ismove_down = true;
            }
            if (result != null)
            {
                var point = result as DependencyObject;
                // find_item now refers to the drop row, using the first and last rows as fallbacks
                // when the hit element is outside every row.
                find_item = point.get_nearest_parent_with_type<ListBoxItem>();
                if (find_item == null)
                {
                    find_item = Get_first_line(pos);
                }
                if (find_item == null)
                {
                    find_item = Get_last_line(pos);
                }
                if (find_item != null)
                {
                    target = find_item;
                }
            }
            // A move needs a drop row, a hover over a different row during the drag, and a dragged
            // item that is still set.
            if (target != null && Is_can_change && draggedItem != null)
            {
                var item = target as ListBoxItem;
                targetIndex = AssociatedObject.Items.IndexOf(item);
                int target_index = AssociatedObject.Items.IndexOf(target);

                // In the left module, targets at index 0 and 1 are refused, so the first two
                // entries never receive a dropped item; the right module accepts any target.
                if (parent_module is BlockStockRightModule || target_index > 1)
                {
                    if (hitIndex != -1)
                    {
                        Is_can_change = false;
                        // Original position, taken before removal; used as the insertion index
                        // when moving down and no row is found above the drop line.
                        int index = AssociatedObject.Items.IndexOf(draggedItem);
                        // Removal shifts the rows below up by one. Moving down from 2 to target 5,
                        // the target becomes 4, and inserting at 5 places the item after it.
                        // Moving up from 5 to target 2, nothing above shifts, and inserting at 2
                        // places the item before the target.
                        AssociatedObject.Items.Remove(draggedItem);

                        if (ismove_down == true)
                        {
                            if (targetIndex != 0)
                            {
                                // A target equal to the last index seen by Get_last_line is
                                // inserted directly at that index.
                                if (targetIndex == ItemsCount)
                                {
                                    AssociatedObject.Items.Insert(targetIndex, draggedItem);
                                }
                                else
                                {
                                    // Otherwise the item goes just after the row found above the
                                    // drop line, or back at its old index if no row is found
                                    // there.
                                    int target_data = GetWhiteLineIndex();
                                    targetIndex = target_data != -1 ? target_data + 1 : index;
                                    AssociatedObject.Items.Insert(targetIndex, draggedItem);
                                }
                                // Both the moved item and the target are flagged as changed when
                                // they are left-module items.
                                if (draggedItem != null && (draggedItem as ListBoxItem).Content is BlockStockLeftModuleItem)
                                {
                                    ((draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem).IsChanged = true;
                                }
                                if (target != null && (target as ListBoxItem).Content is BlockStockLeftModuleItem)
                                {
                                    ((target as ListBoxItem).Content as BlockStockLeftModuleItem).IsChanged = true;
                                }
                            }
                            else
                            {
                                // Reached only in the right module, because the left module needs
                                // a target above 1; the item goes to the top.
                                if (parent_module is BlockStockRightModule && targetIndex == 0)
                                {
                                    AssociatedObject.Items.Insert(targetIndex, draggedItem);
                                }
                            }
                        }
                        else
                        {
                            if (targetIndex != 0)
                            {
                                AssociatedObject.Items.Insert(targetIndex, draggedItem);
                                if (draggedItem != null && (draggedItem as ListBoxItem).Content is BlockStockLeftModuleItem)
                                {
                                    ((draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem).IsChanged = true;
                                }
                                if (target != null && (target as ListBoxItem).Content is BlockStockLeftModuleItem)
                                {
                                    ((target as ListBoxItem).Content as BlockStockLeftModuleItem).IsChanged = true;
                                }
                            }
                            else
                            {
                                if (parent_module is BlockStockRightModule && targetIndex == 0)
                                {
                                    AssociatedObject.Items.Insert(targetIndex, draggedItem);
                                }
                            }
                        }

                        (draggedItem as ListBoxItem).IsSelected = true;
                        // Records a completed move and raises PosChanged with the ListBox as
                        // sender and the final index.
                        isDragged = true;
                        if (PosChanged != null)
                        {
                            PosChanged(AssociatedObject, new PoschangeEventArgs { DraggedItem = draggedItem, Index = targetIndex });
                        }
                        // For left-module items, a user-action message with the block id, name and
                        // new position is pushed to the client context manager.
                        var left_module_item = (draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem;
                        if (left_module_item != null)
                        {
                            string str = $"移动板块BlockID {left_module_item.Blockid}:BlockName {left_module_item.name}到位置{targetIndex}";
                            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(str, ClawUIElement);
                        }
                    }
                }
            }

            // Only the left module refreshes the static id list. The parent is then told through
            // IShortIds that a drag happened and given the current list.
            if (parent_module is BlockStockLeftModule)
            {
                listItemIds.Clear();
                listItemIds = GetAfterDragBlockIDList();
            }
            (parent_module as IShortIds).IsDragged = true;
            (parent_module as IShortIds).Ids = listItemIds;
            // Clears the hover flag so the next drag starts fresh, then closes the popups and
            // drops the references.
            Is_can_change = false;
            MouseUpDo();
        }

        /// <summary>
        /// ListBox ActualHeight truncated to int.
        /// </summary>
        private int GetListBoxLength()
        {
            return (int)AssociatedObject.ActualHeight;
        }
        /// <summary>
        /// Clears draggedItem only when find_item is set, closes both popups and returns keyboard
        /// focus to the list.
        /// </summary>
        private void MouseUpDo()
        {
            if (find_item is not null)
            {
                find_item = null;
                draggedItem = null;
            }
            Popup.IsOpen = false;
            m_seperator.IsOpen = false;
            AssociatedObject?.Focus();
        }
        /// <summary>
        /// Probes at X = 10, 6 pixels above the drop line's top, which lies inside the row above
        /// the bar, and returns that row's index or -1. For example, a bar at 116 gives a probe at
        /// Y = 110.
        /// </summary>
        private int GetWhiteLineIndex()
        {
            int index = -1;
            Point point = new System.Windows.Point(10, m_seperator.PlacementRectangle.Top - 6);
            IInputElement result = AssociatedObject.InputHitTest(point);
            if (result != null)
            {
                ListBoxItem list_item = (result as DependencyObject).get_nearest_parent_with_type<ListBoxItem>();
                if (list_item != null)
                {
                    index = AssociatedObject.Items.IndexOf(list_item);
                }
            }
            return index;
        }

        /// <summary>
        /// Drag-label popup, created in OnAttached and set to null on detach.
        /// </summary>
        public Popup Popup { get; set; }

        /// <summary>
        /// Raised after each completed move with the dragged item and its new index.
        /// </summary>
        public event PosEventHandler PosChanged;

        /// <summary>
        /// Set while hovering a different row during a drag; read and cleared on release.
        /// </summary>
        public bool Is_can_change { get; set; }
        #endregion
    }
}
