/*
 * Lets the user reorder the rows of a ListBox by dragging them, and then hands the new order of
 * block ids to the owning module. A plain left press on a row records that row, its index, its
 * height and the list height, and captures the mouse. Once the pointer has moved 8 pixels
 * vertically, mouse moves show a popup with the row's name under the pointer and a thin separator
 * popup on the edge of the prospective drop row. Release hit-tests for the target row, removes the
 * dragged item, reinserts it and publishes the ids through IShortIds. All handlers share the drag
 * fields, so the press handler must run first; a row named "自选股" is never moved and shows a tip
 * dialog instead.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    /// The handlers cast every item to ListBoxItem and its Content to BlockStockLeftModuleItem, so
    /// the attached ListBox is expected to hold items of exactly that shape.
    /// </summary>
    public class BlockStockDrag : Behavior<ListBox>
    {
        /// <summary>
        /// Three-pixel bar shown inside m_seperator as the drop-position line.
        /// </summary>
        private Label temp_label = new Label();
        /// <summary>
        /// Index of the pressed row; a value of -1 blocks the reorder on release.
        /// </summary>
        private int hitIndex = -1;
        private int targetIndex = -1;
        /// <summary>
        /// Press position relative to the ListBox, used for the move threshold and for the drag
        /// direction on release.
        /// </summary>
        private Point MouseDownPoint;
        /// <summary>
        /// Set when the drag started on the "自选股" row; after that, moves are ignored and release
        /// shows the tip.
        /// </summary>
        private bool IsShowTip;
        /// <summary>
        /// Pressed row height in whole pixels; GetBoxIndexByPosizition skips its offset while this
        /// is still 0.
        /// </summary>
        private int ItemHeight;
        /// <summary>
        /// Last item index as refreshed by each get_last_line call; release compares targetIndex
        /// against it.
        /// </summary>
        private int ItemsCount;
        /// <summary>
        /// ListBox height captured on press; moves and release treat points beyond it as outside
        /// the list.
        /// </summary>
        private int ListBoxLength;
        /// <summary>
        /// Its PlacementRectangle top is read back by GetWhiteLineIndex to find the drop row.
        /// </summary>
        private Popup m_seperator = new Popup();
        private TextBlock name_text = new TextBlock() { Padding = new Thickness(5, 0, 0, 0) };
        private Label m_label = new Label();
        private Popup _popup;
        /// <summary>
        /// Static, so every instance shares it; each release clears it and then replaces it with a
        /// new list.
        /// </summary>
        public static List<int> listItemIds = new List<int>();

        /// <summary>
        /// Collects the blockid of each item in current order, but only after a release that
        /// actually reinserted an item; otherwise the list is empty. For example, rows with ids 5,
        /// 3, 9 give [5, 3, 9].
        /// </summary>
        public List<int> GetAfterDragBlockIDList()
        {
            List<int> listIds = new List<int>();
            if (isDragged)
            {
                foreach (var item in AssociatedObject.Items)
                {
                    // If an item's Content is not a BlockStockLeftModuleItem, the as-cast yields
                    // null and reading blockid throws.
                    int blockid = (((ListBoxItem)item).Content as BlockStockLeftModuleItem).blockid;
                    listIds.Add(blockid);
                }
            }
            return listIds;

        }

        /// <summary>
        /// _mouse_down and isDragging are set together by the press handler, and mouse_move needs
        /// both; isDragged becomes true only when a release reinserts an item.
        /// </summary>
        bool _mouse_down = false;
        bool isDragging = false, isDragged = false;
        /// <summary>
        /// parent_module is set only when obj is a BlockStockLeftModule, and stays null otherwise.
        /// </summary>
        public BlockStockDrag(object obj)
        {
            parent_module = obj as BlockStockLeftModule;
            m_label.SetBackgroundKey("Brush.DragMask");
            var dock_panel = new DockPanel();
            m_label.Content = dock_panel;
            dock_panel.Children.Add(name_text);
            name_text.SetForegroundKey("Brush.SecurityCode");
            // Separator bar: 3 pixels high, with top and bottom borders in the drag-mask brush
            // around a text-brush centre.
            temp_label.BorderThickness = new Thickness(0, 1, 0, 1);
            temp_label.SetBorderBrushKey("Brush.DragMask");
            temp_label.Height = 3;
            temp_label.SetBackgroundKey("Brush.Text");
            temp_label.Padding = new Thickness(0);
            temp_label.Margin = new Thickness(0);
            m_seperator.Child = temp_label;
            m_label.HorizontalAlignment = HorizontalAlignment.Left;
        }
        /// <summary>
        /// Press, release and wheel use the tunnelling Preview events, so these handlers run before
        /// the bubbling events the ListBox itself handles.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            popup = new Popup() { AllowsTransparency = true };
            AssociatedObject.PreviewMouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.PreviewMouseWheel += mouse_wheel;
            AssociatedObject.MouseMove += mouse_move;
            AssociatedObject.PreviewMouseLeftButtonUp += mouse_left_button_up;
        }
         //滚动滚轮告诉上下层次条目
        void mouse_wheel(object sender, MouseWheelEventArgs e)
        {

            // Acts only while the left button is held, so wheel scrolling during a drag brings
            // rows above or below the pointer into view.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(AssociatedObject);
                int index = -1;
                if (e.Delta > 0)
                {
                    // A positive Delta (wheel up) asks for a row above the pointer; a negative
                    // Delta asks for one further down.
                    index = GetBoxIndexByPosizition(point, false);
                }
                else if (e.Delta < 0)
                {
                    index = GetBoxIndexByPosizition(point, true);
                }
                // Clamps the index into range so Items[index] cannot throw; in a 10-item list, 15
                // becomes 9 and -3 becomes 0.
                if (index > AssociatedObject.Items.Count - 1)
                {
                    index = AssociatedObject.Items.Count - 1;
                }
                if (index < 0)
                {
                    index = 0;
                }
                // An empty list has no Items[0] even after clamping.
                if (AssociatedObject.Items.Count > 0)
                    AssociatedObject.ScrollIntoView(AssociatedObject.Items[index]);
            }
        }

        /// <summary>
        /// Finds the row under the point, then shifts its index by an amount chosen from the
        /// row-height band the pointer is in (point.Y / ItemHeight). It returns -1 when no row is
        /// hit. Example with ItemHeight 20 and Y 45: band 2, so going down adds 11 and going up
        /// subtracts 2 and then 1, for 3 in all. Bands 0 and 10 and above add nothing going down
        /// and subtract only 1 going up.
        /// </summary>
        int GetBoxIndexByPosizition(Point point, bool isDownToUp)
        {
            int index = -1;
            var element = AssociatedObject.InputHitTest(point);
            if (element != null)
            {
                var item = Helpers.get_nearest_parent_with_type<ListBoxItem>(element as DependencyObject);
                if (item != null && item is ListBoxItem)
                {
                    index = AssociatedObject.Items.IndexOf(item);
                }
            }
            if (index != -1)
            {
                if (ItemHeight != 0)
                {
                    // Y is truncated before the integer division, so 45.7 / 20 gives band 2.
                    int line = (int)point.Y / ItemHeight;
                    if (isDownToUp)
                    {
                        switch (line)
                        {
                            case 1: index += 12; break;
                            case 2: index += 11; break;
                            case 3: index += 10; break;
                            case 4: index += 9; break;
                            case 5: index += 8; break;
                            case 6: index += 7; break;
                            case 7: index += 6; break;
                            case 8: index += 5; break;
                            case 9: index += 4; break;
                        }
                    }
                    else
                    {
                        switch (line)
                        {
                            case 1: index -= line; break;
                            case 2: index -= line; break;
                            case 3: index -= line; break;
                            case 4: index -= line; break;
                            case 5: index -= line; break;
                            case 6: index -= line; break;
                            case 7: index -= line; break;
                            case 8: index -= line; break;
                            case 9: index -= line; break;
                        }
                        // This runs for every band, so an upward scroll always targets at least
                        // one row above the hit row.
                        index -= 1;
                    }
                }
            }
            return index;
        }
    
        /// <summary>
        /// Returns -1 when the pointer is over no ListBoxItem, such as the empty area below the
        /// last row.
        /// </summary>
        int GetIndexOfByPositon(MouseEventArgs e)
        {
            var index = -1;
            Point point = e.GetPosition(AssociatedObject);
            var element = AssociatedObject.InputHitTest(point);
            if (element != null)
            {
                var item = Helpers.get_nearest_parent_with_type<ListBoxItem>(element as DependencyObject);
                if (item != null && item is ListBoxItem)
                {
                    index = AssociatedObject.Items.IndexOf(item);
                }
            }
            return index;
        }
        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void ShowTip()
        {
            Window window = (Window)Helpers.make_Tip("\"自选股\"不可移动");
            window.ShowDialog();
        }
        /// <summary>
        /// The release handler reuses find_item for the target row, so draggedItem keeps its own
        /// reference to the pressed row.
        /// </summary>
        ListBoxItem find_item;
        object draggedItem;
        int dragindex;
        BlockStockLeftModule parent_module;
        private void ListBoxMouseEnter(object sender, MouseEventArgs e)
        {
            var index = GetIndexOfByPositon(e);
            if (parent_module != null && !isDragging && index >= 0)
                
            {
                var firstIndex = index;
                var lastIndex = AssociatedObject.Items.Count - 1;
            }
        }
        System.Windows.Input.Cursor old_cursor;
        /// <summary>
        /// Removes the handlers added in OnAttached and drops the popup.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseMove -= mouse_move;
            AssociatedObject.PreviewMouseLeftButtonUp -= mouse_left_button_up;
            AssociatedObject.PreviewMouseWheel -= mouse_wheel;
            AssociatedObject.PreviewMouseLeftButtonUp -= mouse_left_button_up;
            popup = null;
        }
        /// <summary>
        /// Starts a drag only for a left press made without left Ctrl or left Shift, on a row whose
        /// content is a BlockStockLeftModuleItem that is not being edited and has a blockName. Any
        /// early return leaves isDragging false, so moves and release then do no reordering.
        /// </summary>
        private void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            var dependency = (DependencyObject)e.OriginalSource;
            var parent = parent_module;
            if (dependency == null || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
                return;
            MouseDownPoint = e.GetPosition(AssociatedObject);
            var ele = AssociatedObject.InputHitTest(MouseDownPoint);

            if (ele != null)
            {
                Point p = e.GetPosition(AssociatedObject);
                if (ele is System.Windows.Controls.Image || ele is System.Windows.Shapes.Path)
                {
                    //这样（image或path）几乎可以判定为是在触发‘展开’按钮，拖拽无效。
                    return;
                }
                else if (p.X > 110 && ele is System.Windows.Controls.Border)
                {
                    //这样可以限制判定为在第一层，则不能拖动。
                    return;
                }
                var item_object = ele as DependencyObject;
                // Walks up the visual tree from the hit element to its ListBoxItem; this gives
                // null if the press landed outside every row.
                find_item = Helpers.get_nearest_parent_with_type<ListBoxItem>(item_object);
                if (find_item != null)
                {
                    BlockStockLeftModuleItem bs_item;
                    if ((bs_item = find_item.Content as BlockStockLeftModuleItem) != null)
                    {
                        if (bs_item.isEdit)
                            return;
                        if (bs_item.blockName != null)
                        {
                            name_text.Text = bs_item.blockName.Text;
                            // Both popups take the pressed row's width.
                            m_seperator.Width = find_item.ActualWidth;
                            m_label.Width = find_item.ActualWidth;
                            hitIndex = AssociatedObject.Items.IndexOf(find_item);

                            _mouse_down = true;
                            isDragging = true;
                            // Cleared so that a click, or a drag that never reaches another row,
                            // leaves the order unchanged.
                            is_can_change = false;
                            draggedItem = find_item;
                            IsShowTip = false;
                            find_item.IsSelected = true;
                            // Capture keeps MouseMove and release arriving after the pointer
                            // leaves the ListBox, which the below-the-list handling in mouse_move
                            // needs.
                            AssociatedObject.CaptureMouse();
                            // Heights are taken once per drag, so resizing during the drag is not
                            // reflected.
                            ListBoxLength = GetListBoxLength();
                            ItemHeight = (int)find_item.ActualHeight;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only between an accepted press and its release, and ignores movement of less than 8
        /// pixels vertically from the press point, so a plain click opens no popups. It centres the
        /// name popup on the pointer, snaps the separator to the edge of the row under or nearest
        /// the pointer, and sets is_can_change once that row differs from the pressed one.
        /// </summary>
        private void mouse_move(object sender, MouseEventArgs e)
        {
            if (!_mouse_down)
                return;

            if (!isDragging || e.LeftButton != MouseButtonState.Pressed || draggedItem == null)
                return;

            var currentmousepoint = e.GetPosition(AssociatedObject);
            if (Math.Abs(currentmousepoint.Y - MouseDownPoint.Y) < 8)
            {
                return;
            }
            if (IsShowTip)
            {
                return;
            }
            var content = (draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem;
            // The check runs only after the move threshold is passed; setting IsShowTip makes
            // later moves stop at the IsShowTip check.
            if (content.blockName.Text.Equals("自选股"))
            {
                IsShowTip = true;
                return;
            }
            // Rows lose focusability during the drag; the release handler restores both flags on
            // every release.
            foreach (var item in AssociatedObject.Items)
            {
                (item as ListBoxItem).Focusable = false;
                (item as ListBoxItem).IsTabStop = false;
            }
            var content1 = draggedItem;
            popup.Child = m_label;
            popup.Width = AssociatedObject.ActualWidth;
            // Items[0] exists here, because a drag can start only from a pressed row.
            m_seperator.Width = (AssociatedObject.Items[0] as ListBoxItem).ActualWidth;
            m_seperator.PlacementTarget = AssociatedObject;
            popup.PlacementTarget = AssociatedObject;
            if (!popup.IsOpen)
            { popup.IsOpen = true; }
            Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            // Half the label height minus one; for a 24-pixel label this is 11, so the popup top
            // at pointer Y − 11 centres the label on the pointer.
            int mlabel_height = (int)m_label.ActualHeight/2-1;
            popup.PlacementRectangle = new Rect(0, currentmousepoint.Y- mlabel_height, size.Width, size.Height);

            // Hit-tests at the label's lower edge rather than at the pointer itself.
            var hitElement = AssociatedObject.InputHitTest(new Point(currentmousepoint.X, currentmousepoint.Y + mlabel_height));

            if (hitElement != null)
            {
                var targetItem = Helpers.get_nearest_parent_with_type<ListBoxItem>(hitElement as DependencyObject);
                if (targetItem != null)
                {
                    Point point = e.GetPosition(targetItem);
                    // The Y offset of the pointer inside targetItem is subtracted, so the line snaps to
                    // that item's top edge, 4 pixels above it.
                    m_seperator.PlacementRectangle = new Rect(0, currentmousepoint.Y - point.Y - 4, size.Width, 3);
                    // The line opens only while its top stays 5 pixels inside ListBoxLength; with
                    // a height of 300, a top at 296 keeps it closed.
                    if (currentmousepoint.Y - point.Y - 4 < ListBoxLength - 5)//解决拖到白线但指针在外部不显示的问题
                    {
                        m_seperator.IsOpen = true;
                    }

                    // Moving back over the pressed row does not clear the flag, so it stays true
                    // until release.
                    if (targetItem != find_item)
                    {
                        is_can_change = true;
                    }
                }
                else
                {
                    // The ListBox was hit but no row was: the line goes above row 0 if Y < 20, and
                    // otherwise under the row that get_last_line returns.
                    var list_first = get_first_line(currentmousepoint);
                    if (list_first == null)
                    {
                        var list_last = get_last_line(currentmousepoint);
                        if (list_last != find_item)
                        {
                            is_can_change = true;
                        }
                        Point point = e.GetPosition(list_last);
                        // Adding the row height puts the line under that row's bottom edge.
                        m_seperator.PlacementRectangle = new Rect(0, currentmousepoint.Y - point.Y - 4 + list_last.ActualHeight, size.Width, 3);
                        // Pointer below the list: the popups close and mouseUpDo clears
                        // draggedItem, so the release that follows moves nothing.
                        if(currentmousepoint.Y>ListBoxLength) //解决拖出界面，白线instartleftmenubase显示
                        {
                            popup.IsOpen = false;
                            m_seperator.IsOpen = false;
                            find_item.ReleaseMouseCapture();
                            AssociatedObject.ReleaseMouseCapture();
                            mouseUpDo();
                            AssociatedObject.Cursor = Cursors.Arrow;
                            return;
                        }
                            if (currentmousepoint.Y - point.Y - 4+ list_last.ActualHeight < ListBoxLength-5)//解决拖到白线但指针在外部不显示的问题
                        {
                            m_seperator.IsOpen = true;
                        }
                        return;
                    }
                    else
                    {
                        if (list_first != find_item)
                        {
                            is_can_change = true;
                        }

                        Point point = e.GetPosition(list_first);
                        m_seperator.PlacementRectangle = new Rect(0, currentmousepoint.Y - point.Y - 4, size.Width, 3);
                        if (currentmousepoint.Y - point.Y - 4 + list_first.ActualHeight < ListBoxLength - 5)//解决拖到白线但指针在外部不显示的问题
                        {
                            m_seperator.IsOpen = true;
                        }
                    }
                }
            }
            else
            {
                // The hit test returned nothing, such as when the pointer is outside the captured
                // ListBox; the line is clamped to the list's top or bottom.
                var list_first = get_first_line(currentmousepoint);

                if (list_first == null)
                {
                    var list_last = get_last_line(currentmousepoint);
                    if (list_last != find_item)
                    {
                        is_can_change = true;
                    }
                    Point point = e.GetPosition(list_last);
                    double tt = currentmousepoint.Y - point.Y - 4 + list_last.ActualHeight;
                    // Caps the line top at 4 pixels above the bottom; a height of 300 caps it at
                    // 296.
                    if (tt > AssociatedObject.ActualHeight-4)
                        tt = AssociatedObject.ActualHeight-4;
                    m_seperator.PlacementRectangle = new Rect(0, tt, size.Width, 3);
                    if (currentmousepoint.Y - point.Y - 4 + list_last.ActualHeight < ListBoxLength-5&& m_seperator.IsOpen == false)//解决拖到白线但指针在外部不显示的问题
                    {
                        m_seperator.IsOpen = true;
                    }
                    return;
                }
                else
                {
                    if (list_first != find_item)
                    {
                        is_can_change = true;
                    }
                    Point point = e.GetPosition(list_first);
                    double tt = currentmousepoint.Y - point.Y - 4;
                    // Keeps the line at most 4 pixels above the list's top.
                    if (tt < -4)
                        tt = -4;
                    m_seperator.PlacementRectangle = new Rect(0, tt, size.Width, 3);
                    if (currentmousepoint.Y - point.Y - 4 < ListBoxLength - 5)//解决拖到白线但指针在外部不显示的问题
                    {
                        m_seperator.IsOpen = true;
                    }
                }
            }
            // Only paths that reach the end set the hand cursor; the early returns keep the
            // current cursor.
            AssociatedObject.Cursor = Weldalio.Sdk.WeldalioCours.Hand;
        }

        /// <summary>
        /// Returns row 0 of the ListBox holding the dragged item when point.Y &lt; 20, and null
        /// otherwise. With no dragged item, an empty new ListBox is used, so the count check gives
        /// null.
        /// </summary>
        private ListBoxItem get_first_line(Point point)
        {
            var listbox = new ListBox();
            if (draggedItem != null)
                listbox = Helpers.get_nearest_parent_with_type<ListBox>(draggedItem as FrameworkElement);

            if (listbox.Items.Count > 0 && point.Y<20)
            {
                return listbox.Items[0] as ListBoxItem;
            }
            return null;
        }
        /// <summary>
        /// Near or below the list bottom (Y &gt; ListBoxLength − 5), returns the row after the one
        /// hit, if there is one; otherwise it returns the last row, or null for an empty list. With
        /// 10 items, hitting row 4 gives row 5, while hitting row 9 gives index 10 &gt; 9 and so
        /// falls back to row 9.
        /// </summary>
        private ListBoxItem get_last_line(Point point)
        {
            var listbox = new ListBox();
            if (draggedItem != null)
                listbox = Helpers.get_nearest_parent_with_type<ListBox>(draggedItem as FrameworkElement);
            this.ItemsCount = listbox.Items.Count - 1;
            if (point.Y > ListBoxLength-5)
            {
                var item = AssociatedObject.InputHitTest(new Point(point.X, point.Y));
                ListBoxItem hitItem = null;
                if (item != null)
                {
                    hitItem = Helpers.get_nearest_parent_with_type<ListBoxItem>(item as DependencyObject);
                }

                if (hitItem != null)
                {
                    foreach (var listItem in listbox.Items)
                    {

                        if (listItem == hitItem)
                        {
                            int index = listbox.Items.IndexOf(hitItem) + 1;
                            if (index <= ItemsCount)
                            {
                                return listbox.Items[index] as ListBoxItem;
                            }
                        }
                    }
                }
            }
            if (listbox.Items.Count > 0)
            {
                return listbox.Items[listbox.Items.Count - 1] as ListBoxItem;
            }
            return null;
        }
        /// <summary>
        /// Closes both popups once the point is below the list height.
        /// </summary>
        private void SetPoppupVisbilityByPosition(Point point)
        {
            if (point.Y > this.ListBoxLength)
            {
                popup.IsOpen = false;
                m_seperator.IsOpen = false;

            }
        }
        /// <summary>
        /// Set by mouse_move when the pointer reaches a row other than the pressed one; release
        /// reorders only when it is true, and always resets it.
        /// </summary>
        bool is_can_change = false;
        int dropIndex = -1;

        /// <summary>
        /// Restores row focusability on every release, drag or not. After a real drag it hit-tests
        /// for the target row, removes the dragged item and reinserts it, marks both items
        /// isChanged and publishes the id list to the parent module.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            foreach (var boxItem in AssociatedObject.Items)
            {
                (boxItem as ListBoxItem).Focusable = true;
                (boxItem as ListBoxItem).IsTabStop = true;
            }

            if (!isDragging)
                return;
            // The favourites-group release resets the drag state, shows the tip and moves nothing.
            if (IsShowTip)
            {
                isDragging = false;
                AssociatedObject.ReleaseMouseCapture();
                // Capture is already released, so the modal tip window can take input; ShowDialog
                // blocks until the tip closes.
                ShowTip();
                return;
            }
            isDragged = false;
            _mouse_down = false;
            isDragging = false;
            ListBoxItem item = null;
            // A third of the label height, such as 8 for a 24-pixel label; release is probed this
            // far below the pointer.
            int dragMargin = (int)m_label.ActualHeight / 3;

            if (find_item != null)
            {
                find_item.ReleaseMouseCapture();
                AssociatedObject.ReleaseMouseCapture();
            }
            AssociatedObject.Cursor = Cursors.Arrow;

            //根据鼠标拖动位置粗略得出白线的位置，再精确确定目标位置

            var pos = e.GetPosition(AssociatedObject);

            var probePoint = pos;
            probePoint.Y = probePoint.Y + dragMargin;
            var result = AssociatedObject.InputHitTest(probePoint);
            // If nothing is hit below the pointer: within 4 pixels of the bottom the pointer
            // itself is tested, with get_last_line as the fallback; higher up, the point one row
            // height above the pointer is tested.
            if (result == null && find_item != null)
            {
                if (pos.Y >= ListBoxLength-4) //相等的时候也不行
                {
                    result = AssociatedObject.InputHitTest(pos);
                    if (result == null)
                    {
                        item = get_last_line(pos);
                    }
                }else
                {
                    
                    result = AssociatedObject.InputHitTest(new Point(pos.X, pos.Y-find_item.ActualHeight));
                }
                
            }

            bool isdown = false;//判断拖动方向
            // A release exactly level with the press counts as upward.
            if (pos.Y - MouseDownPoint.Y > 0)
            {
                isdown = true;
            }
            
            if (result != null)
            {
                var item_object = result as DependencyObject;
                // From here on find_item holds the target row, while draggedItem still holds the
                // pressed row.
                find_item = Helpers.get_nearest_parent_with_type<ListBoxItem>(item_object);
                if (find_item == null)
                {
                    find_item = get_first_line(pos);
                }
                if (find_item == null)
                {
                    find_item = get_last_line(pos);
                }
                if (find_item != null && find_item is ListBoxItem)
                {
                    item = find_item;
                }

            }
            // Reorders only if a target was found, another row was reached during the drag, and no
            // earlier step cleared draggedItem.
            if (item != null && is_can_change && draggedItem != null)
            {
                ListBoxItem mItem = item as ListBoxItem;
                targetIndex = AssociatedObject.Items.IndexOf(mItem);
                // IndexOf > 0 rejects both row 0 and -1, so the first row can never be a target.
                if (AssociatedObject.Items.IndexOf(item) > 0 && hitIndex != -1)//item!=null且隐形区的时候不成立，
                {
                    is_can_change = false;
                    // Removal shifts the rows below the dragged one up by one, so the insert index
                    // refers to the shortened list.
                    AssociatedObject.Items.Remove(draggedItem);
                    
                    if (isdown)
                    {
                        if (this.targetIndex != 0)
                        {
                            // A target at ItemsCount goes in at that index of the shortened list,
                            // which appends it: with 10 items, dragging row 3 onto row 9 inserts
                            // at 9 of 9. Otherwise the item goes after the row just above the
                            // separator.
                            if (this.targetIndex == ItemsCount)
                            {
                                AssociatedObject.Items.Insert(this.targetIndex, draggedItem);
                            }
                            else
                            {
                                this.targetIndex = GetWhiteLineIndex() + 1;
                                AssociatedObject.Items.Insert(this.targetIndex, draggedItem);
                            }
                            ((draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem).isChanged = true;
                            ((item as ListBoxItem).Content as BlockStockLeftModuleItem).isChanged = true;
                        }
                    }
                    else
                    {
                        if (this.targetIndex != 0)
                        {
                            // Upward: inserting at the target's index places the dragged row
                            // before the target. Dragging row 6 onto row 2 leaves it at 2, and the
                            // old row 2 moves to 3.
                            AssociatedObject.Items.Insert(this.targetIndex, draggedItem);
                            ((draggedItem as ListBoxItem).Content as BlockStockLeftModuleItem).isChanged = true;
                            ((item as ListBoxItem).Content as BlockStockLeftModuleItem).isChanged = true;
                        }
                    }
                    
                    (draggedItem as ListBoxItem).IsSelected = true;
                    // This makes GetAfterDragBlockIDList return ids, which it does only after a
                    // real move.
                    isDragged = true;
                }
            }


            // Clearing first empties the old list object for anyone still holding a reference to
            // it.
            listItemIds.Clear();
            listItemIds = GetAfterDragBlockIDList();
            ((IShortIds)parent_module).IsDragged = true;
            ((IShortIds)parent_module).Ids = listItemIds;
            // Reset after every completed release so the next drag starts without a pending
            // change.
            is_can_change = false;

          // mouseUpDo closes both popups, clears the item references and focuses the ListBox.
          mouseUpDo();
        }
        /// <summary>
        /// Whole-pixel ActualHeight, so 312.6 becomes 312.
        /// </summary>
        private int GetListBoxLength()
        {
            return (int)AssociatedObject.ActualHeight;
        }
        /// <summary>
        /// draggedItem is cleared only together with a non-null find_item; the popups close
        /// regardless.
        /// </summary>
        private void mouseUpDo()
        {
            if (find_item != null)
            {
                find_item = null;
                draggedItem = null;
            }
            popup.IsOpen = false;
            m_seperator.IsOpen = false;
            if (AssociatedObject != null)
            {
                AssociatedObject.Focus();
            }
        }
        /// <summary>
        /// Hit-tests at x = 10, 6 pixels above the separator's top, and returns the index of the
        /// row there, which is the row the line sits under; -1 if no row is there. A line top of
        /// 116 probes y = 110.
        /// </summary>
        private int GetWhiteLineIndex()
        {
            var index = -1;
            var probePoint = new Point(10, m_seperator.PlacementRectangle.Top - 6);
            var hitElement = AssociatedObject.InputHitTest(probePoint);
            if (hitElement != null)
            {
                var item = Helpers.get_nearest_parent_with_type<ListBoxItem>(hitElement as DependencyObject);

                if (item != null)
                {
                    index = AssociatedObject.Items.IndexOf(item);
                }
            }
            return index;
        }

        private Popup popup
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
    }
}
