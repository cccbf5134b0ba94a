/*
 * Reorders the rows of a list by dragging them with the left mouse button. The list is a
 * StackPanel whose first child is a ScrollViewer holding an inner StackPanel of StrategyItem rows;
 * an optional second child is treated as the place after the list. A press (unless the parent
 * widget is in modify mode, or left Ctrl or Shift is down) picks the StrategyItem or
 * WeldalioTopTag under the cursor and arms the drag. Moving 8 pixels or more vertically floats a
 * copy label in a popup and opens a thin separator popup at the row that would receive the drop.
 * Release hit-tests near the cursor for a target, removes the dragged row and reinserts it by
 * index depending on whether the release was below or above the press, then sends the resulting
 * block ids to BlockStockManager.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Module.TorteLio
{
    public class BlockStrategyDrag : Behavior<StackPanel>
    {
        /// <summary>
        /// 鼠标左键按下的坐标
        /// </summary>
        private Point MouseDownPoint;
        /// <summary>
        /// 是否渲染跳窗
        /// </summary>
        public bool IsNeedShowTip = true;
        /// <summary>
        /// 是否显示提示tip
        /// </summary>
        private bool IsShowTip = false;
        /// <summary>
        /// Static, so it is shared by every instance; SortBlockList empties the current list object
        /// and then replaces the reference with the ids from the latest drag.
        /// </summary>
        public static List<int> listItemIds = new List<int>();
        /// <summary>
        /// 鼠标抬起目标元素high
        /// </summary>
        int row_height = 0;
        /// <summary>
        /// 鼠标抬起坐标获取到的目标元素
        /// </summary>
        object targetItem = null;
        /// <summary>
        /// 鼠标左键td是否按下
        /// </summary>
        private bool _mouse_down = false;
        /// <summary>
        /// 是否正在滑动，鼠标是否按下
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// 跳出的源item 的容器
        /// </summary>
        private Popup _popup;

        /// <summary>
        /// Shows the 3-pixel line that marks the drop position during a move; the constructor sets
        /// its child.
        /// </summary>
        private Popup m_seperator = new Popup();

        /// <summary>
        /// This and the next two text blocks sit left to right in the DockPanel that fills m_label.
        /// </summary>
        private TextBlock index_text = new TextBlock()
        {
            Padding = new Thickness(10, 0, 6, 0)
        };

        private TextBlock code_text = new TextBlock()
        {
            Padding = new Thickness(6, 0, 6, 0)
        };

        private TextBlock name_text = new TextBlock()
        {
            Padding = new Thickness(6, 0, 6, 0)
        };

        /// <summary>
        /// Floating copy of the dragged row; the press sizes it to that row and mouse_move makes it
        /// the popup's child.
        /// </summary>
        private Label m_label = new Label();

        /// <summary>
        /// 当前获取到鼠标元素
        /// </summary>
        private StrategyItem find_row;
        /// <summary>
        /// 拖动时的StockItem 目标 ，源
        /// </summary>
        object draggedItem;
        /// <summary>
        /// 源item的高度
        /// </summary>

        int ItemHeight;

        /// <summary>
        /// Shift+左键 选中条数计数器
        /// </summary>
        int dragindex;
        /// <summary>
        /// 鼠标获取到的targetItem index
        /// </summary>
        int targetIndex;
        /// <summary>
        /// 当前获取到的最后一个元素
        /// </summary>
        UIElement last_row;
        /// <summary>
        /// item列表
        /// </summary>
        StackPanel ListSItems;
        /// <summary>
        /// 所属的辅助栏组件
        /// </summary>
        BlockStrategyHelperBarWidget parent_module;

        /// <summary>
        /// Position of the pressed row in the inner list, or -1 until a row is pressed; release
        /// only reorders when it is not -1.
        /// </summary>
        private int hitIndex = -1;

        Cursor old_cursor;

        Point LastLinePoint;

        /// <summary>
        /// Set by mouse_move once the hovered row differs from the pressed row; release only
        /// reorders when it is true, and clears it at the end.
        /// </summary>
        bool is_can_change = false;

        /// <summary>
        /// GetAfterDragBlockIDList returns an empty list until this is true; a press clears it and
        /// a completed release sets it.
        /// </summary>
        bool isDragged = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public BlockStrategyDrag(object obj)
        {
            // The argument must be a BlockStrategyHelperBarWidget, because mouse_left_button_down
            // calls IsModifyMode on parent_module without a null check.
            parent_module = obj as BlockStrategyHelperBarWidget;
            m_label.SetBackgroundKey("Brush.DragMask");

            // DockPanel lets its last child, name_text, fill the remaining width by default.
            DockPanel vp = new DockPanel();
            m_label.Content = vp;

            vp.Children.Add(index_text);
            vp.Children.Add(code_text);
            vp.Children.Add(name_text);

            code_text.SetForegroundKey("Brush.SecurityCode");
            name_text.SetForegroundKey("Brush.SecurityCode");
            index_text.SetForegroundKey("Brush.Text");

            // With Height 3 and 1-pixel top and bottom borders, the line is a 1-pixel
            // text-coloured stripe between two drag-mask stripes.
            Label dash_line = new Label()
            {
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            dash_line.SetBorderBrushKey("Brush.DragMask");
            dash_line.Height = 3;
            dash_line.SetBackgroundKey("Brush.Text");
            
            dash_line.Padding = new Thickness(0);
            dash_line.Margin = new Thickness(0);
            m_seperator.Child = dash_line;

            m_label.HorizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// 获得拖动后的板块ID列表
        /// </summary>
        /// <returns></returns>
        public List<int> GetAfterDragBlockIDList()
        {
            // Walks the inner list's children in their current visual order, skipping children
            // that are not StrategyItem rows and rows whose block IsBad; for rows with ids 3, 7
            // (bad) and 5 the result is [3, 5].
            List<int> list = new List<int>();
            if (isDragged)
            {
                ScrollViewer v = this.AssociatedObject.Children[0] as ScrollViewer;
                StackPanel psItems = v.Content as StackPanel;

                foreach (var item in psItems.Children)
                {
                    StrategyItem stockItem = item as StrategyItem;
                    if (stockItem != null)
                    {
                        var id = stockItem.block.id;
                        if (!stockItem.block.IsBad)
                        {
                            list.Add(id);
                        }

                    }

                }

            }

            return list;
        }

        /// <summary>
        /// 附件时的事件
        /// </summary>
        protected override void OnAttached()
        {
            // The popup must exist before the first move, since mouse_move and the release use it;
            // OnDetaching sets it back to null.
            base.OnAttached();
            popup = new Popup()
            {
                AllowsTransparency = true
            };

            #region 左键拖动

            // Preview (tunneling) events reach the panel before the rows and their child controls
            // handle the mouse.
            AssociatedObject.PreviewMouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.PreviewMouseMove += mouse_move;
            AssociatedObject.PreviewMouseWheel += mouse_wheel;
            AssociatedObject.PreviewMouseLeftButtonUp += mouse_left_button_up;
            #endregion

        }

        private void mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls only while the left button is held, one line per notch: positive Delta
            // scrolls up, negative scrolls down, zero does nothing.
            if (e.LeftButton ==  MouseButtonState.Pressed)
            {
                if (e.Delta > 0)
                {
                    ScrollViewer vs = this.AssociatedObject.Children[0] as ScrollViewer;
                    vs.LineUp(); 
                }
                else if(e.Delta < 0)
                {
                    ScrollViewer vs = this.AssociatedObject.Children[0] as ScrollViewer;
                    vs.LineDown();
                }
            }
        }

        /// <summary>
        /// 分离时的事件
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();


            AssociatedObject.PreviewMouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.PreviewMouseMove -= mouse_move;
            AssociatedObject.PreviewMouseWheel -= mouse_wheel;
            AssociatedObject.PreviewMouseLeftButtonUp -= mouse_left_button_up;
            popup = null;
        }
        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            // Presses are ignored while the parent widget reports modify mode, and so are presses
            // with left Ctrl or left Shift held.
            if (this.parent_module.IsModifyMode())
            { return; }
            DependencyObject source = (DependencyObject)e.OriginalSource;
            if (source == null)
            { return; }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
            {
                return;
            }
            //获得鼠标左键按下坐标
            this.MouseDownPoint = e.GetPosition(this.AssociatedObject);
            // Hit-tests at the press point, which is relative to the associated panel.
            UIElement obj = this.AssociatedObject.InputHitTest(this.MouseDownPoint) as UIElement;

            // Presses on a Path or Border to the right of the second child's width minus 25 are
            // ignored; with a 300-pixel second child, that means X above 275. With no second child
            // the limit is 0, so every Path or Border hit is ignored.
            double list_width = 0;
            if (this.AssociatedObject.Children.Count >= 2)
            {
                list_width = (this.AssociatedObject.Children[1] as FrameworkElement).ActualWidth - 25;
            }

            if (obj != null)
            {
                if (this.MouseDownPoint.X > list_width)
                {
                    if (obj is Path || obj is Border)
                    {
                        return;
                    }
                }

                DependencyObject d = obj as DependencyObject;
                // If the hit lies inside both a StrategyItem and a WeldalioTopTag, the row branch
                // runs second and replaces draggedItem.
                find_row = d.get_nearest_parent_with_type<StrategyItem>();

                WeldalioTopTag topTag = d.get_nearest_parent_with_type<WeldalioTopTag>();

                // A WeldalioTopTag is marked as dragged only so that moving it later shows the "cannot
                // move" tip. It is never reordered.
                if(topTag != null)
                {
                    draggedItem = topTag;
                    if(topTag.IsChecked == false)
                    {
                        topTag.IsChecked = true;
                    }
                    
                    _mouse_down = true;
                    isDragged = false;
                    isDragging = true;
                }

                if (find_row != null)
                {
                    draggedItem = find_row;

                    // dragindex and hitIndex both get the pressed row's position in the inner
                    // list, or -1 if the row is not its direct child.
                    int index = ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel)
                               .Children.IndexOf(draggedItem as UIElement);
                    dragindex = index;
                
                    StackPanel listSItems = (this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel
                              ;
                    hitIndex = listSItems.Children.IndexOf(find_row);
                    // Capturing the mouse keeps move and release events coming while the pointer
                    // is outside the panel; the release frees it.
                    this.AssociatedObject.CaptureMouse();
                    ItemHeight = (int)find_row.ActualHeight;


                    _mouse_down = true;
                    isDragging = true;
                    isDragged = false;

                    this.name_text.Text = find_row.IwencaiQuery;


                    // The floating label takes the pressed row's current size, so the copy matches
                    // the row.
                    m_label.Height = find_row.ActualHeight;
                    m_label.Width = find_row.ActualWidth;
                    
                    find_row.isChecked = true;
                }


            }

        }

        /// <summary>
        /// 鼠标移动时
        /// </summary>
        void mouse_move(object sender, MouseEventArgs e)
        {
           
            // Move handling runs only after an armed press, while the left button is still down,
            // and with a dragged element set.
            if (_mouse_down == false)
            {
                return;
            }

            if (!this.isDragging || e.LeftButton != MouseButtonState.Pressed || this.draggedItem == null)
            {
                return;
            }

            //计算y坐标轴是否超过最小一定界限
            Point point = e.GetPosition(this.AssociatedObject);

            // Vertical dead zone: after a press at Y=100, a move to Y=106 does nothing and Y=108
            // continues; horizontal movement alone never starts a drag.
            if (Math.Abs(point.Y - this.MouseDownPoint.Y) < 8)
            {
                return;
            }

            WeldalioTopTag topTag = draggedItem as WeldalioTopTag;

            // A top-tag drag only flags the tip for the release; no popup or separator is shown.
            if (topTag != null)
            {
                IsShowTip = true;
                return;
            }

            StrategyItem item = draggedItem as StrategyItem;

            this.popup.Child = m_label;
            this.popup.Width = this.AssociatedObject.ActualWidth;

            if (item != null)
            {
                m_seperator.Width = item.ActualWidth;
            }
            else
            {
                m_seperator.Width = ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel)
                 .ActualWidth;
            }

            m_seperator.PlacementTarget = this.AssociatedObject;
            this.popup.PlacementTarget = this.AssociatedObject;
            if (!popup.IsOpen)
            {
                popup.IsOpen = true;
            }

            // The rectangle's top is the cursor Y minus half the label height; a 30-pixel label at
            // cursor Y=120 gives y=15 and a top of 105.
            Size size = new Size(this.popup.ActualWidth, this.popup.ActualHeight);
            int y = (int)m_label.ActualHeight / 2;
            this.popup.PlacementRectangle = new Rect(0, point.Y - y, size.Width, size.Height);

            // Probes half a label height below the cursor, so the row under the label's lower half
            // becomes the drop candidate.
            IInputElement var = this.AssociatedObject.InputHitTest(new Point(point.X, point.Y + y));
            if (var != null)
            {
                StrategyItem listboxitem = (var as DependencyObject).get_nearest_parent_with_type<StrategyItem>();

                if (listboxitem != null)
                {
                    Point mousePoint = e.GetPosition(listboxitem);
                   
                    // Cursor Y minus the cursor's offset inside the row gives the row's top in
                    // panel coordinates; the line goes 4 pixels above it. With the cursor at 120,
                    // 20 pixels into the row, the top is 100 and the line is at 96.
                    m_seperator.PlacementRectangle = new Rect(0, (point.Y - mousePoint.Y - 4), size.Width, 3);


                    // Hidden only when the row's top lies more than its own height plus 4 pixels
                    // below the cursor.
                    if ((point.Y - mousePoint.Y - 4) - listboxitem.ActualHeight > point.Y)
                    {
                        m_seperator.IsOpen = false;
                    }
                    else
                    {
                        m_seperator.IsOpen = true;
                    }


                    if (listboxitem != find_row)
                    {
                        is_can_change = true;
                    }
                }
                else
                {
                    // No row under the probe: within the top 50 pixels the line marks the first
                    // row; otherwise it marks the element after the list returned by get_last_row.
                    UIElement firstrow = get_first_row(point);
                    if (firstrow == null)
                    {
                        UIElement lastrow = get_last_row();

                        StrategyItem stockItem = lastrow as StrategyItem;

                        if (stockItem != null)
                        {
                            row_height = (int)stockItem.ActualHeight;
                        }
                        else
                        {
                            FrameworkElement f = lastrow as FrameworkElement;
                            if (f != null)
                            {
                                row_height = (int)f.ActualHeight;
                            }
                        }

                        if (lastrow != find_row)
                        {
                            is_can_change = true;
                        }

                        Point mousePoint = e.GetPosition(lastrow);
                        m_seperator.PlacementRectangle = new Rect(0, (point.Y - mousePoint.Y - 4), size.Width, 3);


                        if ((point.Y - mousePoint.Y - 4) - row_height > point.Y)
                        {
                            m_seperator.IsOpen = false;
                            return;
                        }
                        else
                        {
                            m_seperator.IsOpen = true;
                        }

                        // The after-the-list branches return here, so the hand cursor at the end
                        // is set only when hovering a row or the top area.
                        return;
                    }
                    else
                    {
                        if (firstrow != find_row)
                        {
                            is_can_change = true;
                        }

                        Point mousePoint = e.GetPosition(firstrow);

                        StrategyItem stockItem = firstrow as StrategyItem;

                        if (stockItem != null)
                        {
                            row_height = (int)stockItem.ActualHeight;
                        }
                        else
                        {
                            FrameworkElement f = firstrow as FrameworkElement;
                            if (f != null)
                            {
                                row_height = (int)f.ActualHeight;
                            }
                        }

                        m_seperator.PlacementRectangle = new Rect(0, (point.Y - mousePoint.Y - 4), size.Width, 3);


                        if ((point.Y - mousePoint.Y - 4) - row_height > point.Y)
                        {
                            m_seperator.IsOpen = false;
                        }
                        else
                        {
                            m_seperator.IsOpen = true;
                        }
                    }


                }
            }
            else
            {
                // Nothing at all under the probe: the same first-row or after-the-list choice as
                // above.
                UIElement firstrow = get_first_row(point);
                if (firstrow == null)
                {
                    UIElement lastrow = get_last_row();

                    StrategyItem stockItem = lastrow as StrategyItem;

                    if (stockItem != null)
                    {
                        row_height = (int)stockItem.ActualHeight;
                    }
                    else
                    {
                        FrameworkElement f = lastrow as FrameworkElement;
                        if (f != null)
                        {
                            row_height = (int)f.ActualHeight;
                        }
                    }

                    if (lastrow != find_row)
                    {
                        is_can_change = true;
                    }

                    Point mousePoint = e.GetPosition(lastrow);
                    m_seperator.PlacementRectangle = new Rect(0, (point.Y - mousePoint.Y - 4), size.Width, 3);


                    if ((point.Y - mousePoint.Y - 4)- row_height > point.Y)
                    {
                        m_seperator.IsOpen = false;
                        return;
                    }
                    else
                    {
                        m_seperator.IsOpen = true;
                    }

                    return;
                }
                else
                {
                    if (firstrow != find_row)
                    {
                        is_can_change = true;
                    }

                    Point mousePoint = e.GetPosition(firstrow);

                    StrategyItem stockItem = firstrow as StrategyItem;

                    if (stockItem != null)
                    {
                        row_height = (int)stockItem.ActualHeight;
                    }
                    else
                    {
                        FrameworkElement f = firstrow as FrameworkElement;
                        if (f != null)
                        {
                            row_height = (int)f.ActualHeight;
                        }
                    }
                    m_seperator.PlacementRectangle = new Rect(0, (point.Y - mousePoint.Y - 4), size.Width, 3);


                    if ((point.Y - mousePoint.Y - 4) - row_height > point.Y)
                    {
                        m_seperator.IsOpen = false;
                    }
                    else
                    {
                        m_seperator.IsOpen = true;
                    }
                }


                m_seperator.IsOpen = true;
            }

            this.AssociatedObject.Cursor = WeldalioCours.Hand;
        }

        private UIElement get_first_row(Point point)
        {
            // Takes the dragged element's nearest StackPanel ancestor, the inner list; the first
            // child is returned only while the point is less than 50 pixels from the panel's top
            // and is a StrategyItem, otherwise null.
            StackPanel panel = new StackPanel();
            if (draggedItem != null)
            {
                panel = (draggedItem as FrameworkElement).get_nearest_parent_with_type<StackPanel>();
            }

            if (panel.Children.Count > 0 && point.Y < 50)
            {
                return panel.Children[0] as StrategyItem;
            }

            return null;
        }

        private UIElement get_last_row()
        {
            // The panel's second child serves as the drop place after the list; null when the
            // panel has fewer than two children.
            if (this.AssociatedObject.Children.Count >= 2)
            {
                return this.AssociatedObject.Children[1];
            }

            return null;
        }

        /// <summary>
        /// 鼠标左键松开时
        /// </summary>
        void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            // Releasing a top-tag drag only shows the tip and ends the drag state.
            if (IsShowTip && IsNeedShowTip)
            {
                // Shows a modal tip; ShowDialog blocks until it is closed, and then the top-tag
                // drag state ends without any reorder or sort.
                Window tip = Weldalio.Sdk.Helpers.make_Tip("\"利空股票池\"不可移动");
                tip.ShowDialog();
                IsShowTip = false;
                isDragging = false;
                return;
            }

            //鼠标松开后的坐标
            if (isDragging == false)
            {
                return;
            }

            _mouse_down = false;

            this.isDragging = false;

            // Uses the same half-label offset as mouse_move, so the release target matches the row
            // the separator marked.
            int height = (int)m_label.ActualHeight / 2;


            this.targetItem = null;

            this.AssociatedObject.ReleaseMouseCapture();

            this.AssociatedObject.Cursor = System.Windows.Input.Cursors.Arrow;

            //获取鼠标抬起坐标
            Point mousp = e.GetPosition(this.AssociatedObject);

            IInputElement var = this.AssociatedObject.InputHitTest(new Point(mousp.X, mousp.Y + height));

            // If nothing lies below the cursor, the code tries one pressed-row height above it.
            if (var == null && find_row != null)
            {
                var = this.AssociatedObject.InputHitTest(new Point(mousp.X, mousp.Y - find_row.ActualHeight));
            }

            // ismodayn is true only when the release is below the press; an equal Y leaves it
            // false and is handled like an upward move.
            bool ismodayn = false;

            if (this.MouseDownPoint.Y < mousp.Y)
            {
                ismodayn = true;
            }
            else if (this.MouseDownPoint.Y > mousp.Y)
            {
                ismodayn = false;
            }

            if (var != null)
            {
                DependencyObject lis = var as DependencyObject;
                // find_row now holds the row at the release point; the pressed row is still in
                // draggedItem.
                find_row = lis.get_nearest_parent_with_type<StrategyItem>();

                if (find_row == null)
                {
                    StrategyItem firstrow = get_first_row(mousp) as StrategyItem;

                    if (firstrow != null)
                    {
                        find_row = firstrow;
                    }
                }
                if (find_row == null && ismodayn == true)
                {
                    last_row = get_last_row();
                }


                if (find_row != null && find_row != null)
                {
                    this.targetItem = find_row;
                }

                if ((find_row == null && last_row != null) && ismodayn == true)
                {
                    targetItem = last_row;
                }

            }

            // Moving down with nothing under the probe targets the element after the list.
            if (ismodayn && var == null)
            {
                targetItem = get_last_row();
            }


            //不为空则循环对比 得到获取的index
            if (targetItem != null && is_can_change)
            {
                ScrollViewer s = this.AssociatedObject.Children[0] as ScrollViewer;

                ListSItems = s.Content as StackPanel;


                //该行为鼠标抬起获取到的坐标 目标坐标
                StrategyItem blockItem = targetItem as StrategyItem;

                // Moving down to a row that is not last inserts at targetIndex-1, because removing
                // the dragged row above shifts the target up. For [A,B,C,D], dragging A onto C (2)
                // gives [B,A,C,D]; onto last D (3) gives [B,C,D,A]; dragging D up onto B (1) gives
                // [A,D,B,C].
                if (blockItem != null)
                {
                    targetIndex = ListSItems.Children.IndexOf(blockItem);

                    bool is_last = false;

                    if (targetIndex == ListSItems.Children.Count - 1)
                    {
                        is_last = true;
                    }

                    if (ListSItems.Children.IndexOf(blockItem) >= 0 && hitIndex != -1)
                    {
                        UIElement drag_item = draggedItem as UIElement;

                        if (drag_item != null)
                        {
                            is_can_change = false;
                            if (ismodayn)
                            {
                                if (is_last)
                                {
                                    ListSItems.Children.Remove(drag_item);
                                    ListSItems.Children.Insert(targetIndex, drag_item);
                                }
                                else
                                {
                                    ListSItems.Children.Remove(drag_item);
                                    ListSItems.Children.Insert(targetIndex - 1, drag_item);
                                }

                            }
                            else
                            {
                                ListSItems.Children.Remove(drag_item);
                                ListSItems.Children.Insert(targetIndex, drag_item);
                            }
                        }
                    }
                }
                else if (targetItem is FrameworkElement && hitIndex != -1)
                {
                    UIElement drag_item = draggedItem as UIElement;

                    if (drag_item != null)
                    {
                        Point point = new Point(mousp.X, mousp.Y - 8);
                        int target_index = this.GetChildrenIndexByPosition(point) + 1;

                        // With a row found at 2 among 5 rows, target_index is 3: a downward move
                        // inserts at 2 after removal, an upward move at 3; an index past the end
                        // appends instead.
                        if (IsHaveInChildrenByIndex(target_index))
                        {
                            if (target_index != 0)
                            {
                                is_can_change = false;
                                if (ismodayn)
                                {
                                    ListSItems.Children.Remove(drag_item);
                                    ListSItems.Children.Insert(target_index - 1, drag_item);
                                }
                                else
                                {
                                    ListSItems.Children.Remove(drag_item);
                                    ListSItems.Children.Insert(target_index, drag_item);
                                }
                            }


                        }
                        else if (target_index != 0)
                        {
                            is_can_change = false;
                            if (ismodayn)
                            {
                                ListSItems.Children.Remove(drag_item);
                                ListSItems.Children.Add(drag_item);
                            }
                            else
                            {
                                ListSItems.Children.Remove(drag_item);
                                ListSItems.Children.Add(drag_item);
                            }
                        }
                    }
                }
            }

            // Every release that reaches here sends the current order through SortBlockList, even
            // when nothing moved.
            isDragged = true;
            SortBlockList();
            if (find_row != null)
            {
                find_row = null;
                draggedItem = null;
            }

            // Both popups close and is_can_change is cleared, so the next drag starts without a
            // pending change.
            this._popup.IsOpen = false;
            m_seperator.IsOpen = false;
            is_can_change = false;
        }

        /// <summary>
        /// 用于排序接口（移除重组数据结构体内数据方法不同）
        /// </summary>
        private void SortBlockList()
        {
            // Clearing first empties the list object that other holders of the old reference still
            // see; an empty result, for example when every row is bad, skips the manager call.
            listItemIds.Clear();
            listItemIds = GetAfterDragBlockIDList();
            if(listItemIds.Count != 0) { 
            BlockStockManager.current.SortBlockList(listItemIds);
            }

        }

        /// <summary>
        /// 获得item 的index
        /// </summary>
        private int GetChildrenIndexByPosition(Point point)
        {
            // Returns the inner-list index of the row at the point, or -1. If there is no row
            // there and targetItem is a FrameworkElement, it retries 12 pixels above the
            // separator's top, so a separator at 196 is probed at 184.
            int index = -1;
            IInputElement var = this.AssociatedObject.InputHitTest(point);
            object blockItem = null;
            if (var != null)
            {
                blockItem = (var as DependencyObject).get_nearest_parent_with_type<StrategyItem>();
                if (blockItem != null)
                {
                    StrategyItem stockItem = blockItem as StrategyItem;
                    if (stockItem != null)
                    {
                        index = ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel)
                            .Children.IndexOf(stockItem);
                    }
                }
            }

            if (var == null || blockItem == null)
            {
                if (this.targetItem is FrameworkElement)
                {
                    int len = 12;//坐标偏移量
                    Point newPoint = new Point(point.X, m_seperator.PlacementRectangle.Top - len);
                    IInputElement newHit = this.AssociatedObject.InputHitTest(newPoint);
                    if (newHit != null)
                    {
                        StrategyItem item = (newHit as DependencyObject).get_nearest_parent_with_type<StrategyItem>();
                        if (item != null && item != null)
                        {
                            index = ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel)
                                .Children.IndexOf(item);
                        }
                    }
                }
            }

            return index;
        }
        /// <summary>
        /// 根据index 获得在不在items
        /// </summary>
        private bool IsHaveInChildrenByIndex(int index)
        {
            // The result is true exactly when index is less than the child count; negative indexes
            // also give true.
            bool isHave = false;
            int childrenCount =
                ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel)
                    .Children.Count;

            if (index + 1 > childrenCount)
            {
                isHave = false;
            }
            else if (index < childrenCount)
            {
                isHave = true;
            }

            return isHave;
        }

        /// <summary>
        /// Wraps _popup; OnAttached sets it and OnDetaching sets it to null.
        /// </summary>
        private Popup popup
        {
            get { return this._popup; }
            set { this._popup = value; }
        }
    }
}
