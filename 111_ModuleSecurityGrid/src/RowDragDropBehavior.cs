/*
 * Lets the user reorder the securities in a DataGrid by dragging a row. Fields carry the drag
 * state across the three mouse handlers, which run in order: press, then move, then release. On
 * press it records the row under the pointer, its position in the grid's Items and the Security at
 * the same position in the parent widget's list. While the mouse moves, a popup holding a copy of
 * the row follows the pointer, and a thin separator popup marks the insertion point. On release it
 * resolves the drop row and, only under the default sort, moves the security before that row or to
 * the end, then asks the widget to reload its list.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows.Interop;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public class RowDragDropBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// The press point in grid coordinates, used for the 8-pixel start threshold in mouse_move.
        /// </summary>
        private Point MouseDownPoint;
        private Security dragsecurity;
        private bool _mouse_down;
        private bool isDragging;
        private Popup _popup;
        private Popup m_seperator = new Popup();
        /// <summary>
        /// Holds the source row from press until release; on release it is reassigned to hold the
        /// drop row.
        /// </summary>
        private DataGridRow find_row;
        /// <summary>
        /// index_text, code_text and name_text are laid out side by side in the drag image and show
        /// the dragged row's first three columns.
        /// </summary>
        private TextBlock index_text = new TextBlock() { Padding=new Thickness(10,0,6,0) };
        private TextBlock code_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        private TextBlock name_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        private Label m_label = new Label();
        private object draggedItem;
        private int dragindex;
        SecurityGridWidget parent_module;

        Cursor old_cursor;

        /// <summary>
        /// Cleared on each press and set once the pointer is over a row other than the source row.
        /// Once set, it stays true for the rest of that drag; the release handler clears it for a
        /// drop onto the dragged security itself.
        /// </summary>
        bool is_can_change;


        /// <summary>
        /// obj is cast with as. Every handler below dereferences parent_module, so obj must be a
        /// SecurityGridWidget.
        /// </summary>
        public RowDragDropBehavior(Object obj)
        {
            parent_module = obj as SecurityGridWidget;
            m_label.SetBackgroundKey("Brush.DragMask");
            DockPanel pane = new DockPanel();
            m_label.Content = pane;
            pane.Children.Add(index_text);
            pane.Children.Add(code_text);
            pane.Children.Add(name_text);
            code_text.SetForegroundKey("Brush.SecurityCode");
            name_text.SetForegroundKey("Brush.SecurityCode");
            index_text.SetForegroundKey("Brush.Text");

            // The separator is a 3-pixel label filled with the text brush and edged top and bottom
            // with the drag-mask brush, so it reads as an insertion line between rows.
            Label seperatorLable = new Label() { BorderThickness = new Thickness(0, 1, 0, 1) };
            seperatorLable.SetBorderBrushKey("Brush.DragMask");
            seperatorLable.Height = 3;
            seperatorLable.SetBackgroundKey("Brush.Text");
            seperatorLable.Padding = new Thickness(0);
            seperatorLable.Margin = new Thickness(0);
            m_seperator.Child = seperatorLable;
            m_label.HorizontalAlignment = HorizontalAlignment.Left;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // AllowsTransparency lets the semi-transparent drag-mask background of the drag image
            // show the grid beneath it.
            popup = new Popup { AllowsTransparency = true };
            // The tunneling Preview event is used so the press is seen before the DataGrid runs
            // its own handling of the click.
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.mouse_left_button_down;
            this.AssociatedObject.MouseMove += this.mouse_move;
            this.AssociatedObject.MouseLeftButtonUp += this.mouse_left_button_up;

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.mouse_left_button_down;
            this.AssociatedObject.MouseMove -= this.mouse_move;
            this.AssociatedObject.MouseLeftButtonUp -= this.mouse_left_button_up;
            popup = null;
        }

        private void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {

            DependencyObject source = e.OriginalSource as DependencyObject;
            DataGrid tt = this.AssociatedObject;
            // No drag starts when Ctrl or Shift is held (multi-select gestures), when more than
            // one row is selected, or in the my_recent block.
            if (source == null || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || tt.SelectedItems.Count > 1|| parent_module._block.Equals(Blocks.my_recent))
            {
                return;
            }
            MouseDownPoint = e.GetPosition(AssociatedObject);
            IInputElement hit = AssociatedObject.InputHitTest(this.MouseDownPoint);
            if (hit != null)
            {
                DependencyObject temp_obj = hit as DependencyObject;
                // The hit element is usually a cell's inner visual, so the code walks up the tree
                // to its containing DataGridRow.
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(temp_obj);
                if (find_row != null)
                {
                    // The drag image is sized to match the source row; its height later sets the
                    // half_row offset.
                    m_label.Height = find_row.ActualHeight;
                    m_label.Width = find_row.ActualWidth;
                    if (find_row.DataContext != null)
                    {
                         //record dragged item
                         draggedItem = find_row.DataContext;
                  
                         
                      
                        // The drag works only if the grid's Items and parent_module.securities are
                        // in the same order. This check and the one below require the index to be
                        // below securities.Count before any lookup.
                        int tempindex = this.AssociatedObject.Items.IndexOf(draggedItem);
                        if (parent_module.securities == null || tempindex > parent_module.securities.Count)
                        {
                            return;
                        }

                        dragindex = tempindex;
                        // The row's DataContext is expected to be a DataRowView; column 0 is shown
                        // as the index, and columns 1 and 2 as code and name only when the row has
                        // more than two columns.
                        var rowview = draggedItem as System.Data.DataRowView;
                        if (rowview.Row.ItemArray.Length == 0 || dragindex >= parent_module.securities.Count)
                        {
                            return;
                        }
                        // Capturing the mouse keeps the move and release events coming to the grid
                        // even when the pointer leaves the row.
                        find_row.CaptureMouse();
                        index_text.Text = rowview.Row.ItemArray[0].ToString();
                        if (rowview.Row.ItemArray.Length > 2)
                        {
                            code_text.Text = rowview.Row.ItemArray[1].ToString();
                            name_text.Text = rowview.Row.ItemArray[2].ToString();
                        }

                        // The Security is taken by position, so it is right only while the list
                        // order matches the grid's rows.
                        dragsecurity = (parent_module.securities as List<Security>)[dragindex];

                        AssociatedObject.SelectedItem = find_row.DataContext;
                        _mouse_down = true;
                        isDragging = true;
                        is_can_change = false;
                    }
                }
            }

        }

        private void mouse_move(object sender, MouseEventArgs e)
        {
           
            // Move events with no drag armed by a press are ignored.
            if (!_mouse_down)
            {
                return;
            }

            if (!this.isDragging || e.LeftButton != MouseButtonState.Pressed || draggedItem == null)
            {
                return;
            }

            // get the position of the mouse relative to the grid
            Point posit = e.GetPosition(this.AssociatedObject);
            // Nothing is shown until the pointer moves at least 8 pixels vertically. For example,
            // a press at Y=100 followed by a move to Y=105 is ignored, while a move to Y=108 opens
            // the popup.
            if (Math.Abs(posit.Y - this.MouseDownPoint.Y) < 8)
            {
                return;
            }

            popup.Child = m_label;
            popup.Width = AssociatedObject.ActualWidth;
            m_seperator.Width = AssociatedObject.ActualWidth;
            m_seperator.PlacementTarget = AssociatedObject;
            popup.PlacementTarget = AssociatedObject;


            if (!this.popup.IsOpen)
            {
                this.popup.IsOpen = true;
            }
            Size size = new Size(this.popup.ActualWidth, this.popup.ActualHeight);
            // half_row is half the row height, e.g. 24 gives 12. The drag image is centered on the
            // pointer, and the probe half a row below the pointer picks the row whose top edge is
            // nearest the cursor.
            int half_row = (int)m_label.ActualHeight / 2;
            this.popup.PlacementRectangle = new Rect(0, posit.Y - half_row, size.Width, size.Height);


            // find the item that's being dragged over
            IInputElement el = AssociatedObject.InputHitTest(new Point(posit.X, posit.Y + half_row));
            if (el != null)
            {

                //search through parents
                DataGridRow row = Helpers.get_nearest_parent_with_type<DataGridRow>(el as DependencyObject);
                if (row != null)
                {

                   

                    Point temppoint = e.GetPosition(row);
                    // posit.Y - temppoint.Y is the target row's top in grid coordinates; the line
                    // is drawn just above that edge.
                    m_seperator.PlacementRectangle = new Rect(0, posit.Y - temppoint.Y - 4, size.Width, 3);
                    m_seperator.IsOpen = true;
                    // Reaching any row other than the source marks the drag as able to change the
                    // order.
                    if (row != find_row)
                    {
                        is_can_change = true;
                    }

                }
                else
                {
                    //鼠标位于表格最上方
                    DataGridRow to_row = get_first_row(posit);
                    // Outside the top 20 pixels no first row is returned, so the probe falls back
                    // to the last row and the separator is drawn at that row's bottom edge.
                    if (to_row == null)
                    {
                        to_row = get_last_row();
                        if (to_row != find_row)
                        {
                            is_can_change = true;
                        }

                         Point point = e.GetPosition(to_row);
                        m_seperator.PlacementRectangle = new Rect(0, posit.Y - point.Y - 4 + to_row.ActualHeight, size.Width, 3);
                        m_seperator.IsOpen = true;
                        return; ;
                    }

                    // Near the top of the grid the first row container is the target, and the
                    // separator is drawn at its top edge.
                    if (to_row != find_row)
                    {
                        is_can_change = true;
                    }

                     Point point_temp = e.GetPosition(to_row);
                    m_seperator.PlacementRectangle = new Rect(0, posit.Y - point_temp.Y-4 , size.Width, 3);
                    m_seperator.IsOpen = true;
                }

            }
            else
            {
                //容错处理，鼠标移出可视范围时关闭提示

                if (posit.Y < 0 || posit.Y > AssociatedObject.ActualHeight)
                {
                    
                    // Only the popups are hidden here; the drag state and is_can_change are kept,
                    // so moving back into the grid shows them again.
                    m_seperator.IsOpen = false;
                    this.popup.IsOpen = false;
                    return;
                }
                // Uses the same fallback as the branch above: the first row when within 20 pixels
                // of the top, otherwise the bottom edge of the last row.
                DataGridRow to_row = get_first_row(posit);
                if (to_row == null)
                {
                    to_row = get_last_row();
                    if (to_row != find_row)
                    {
                        is_can_change = true;
                    }

                    Point mm = e.GetPosition(to_row);
                    m_seperator.PlacementRectangle = new Rect(0, posit.Y - mm.Y - 4 + to_row.ActualHeight, size.Width, 3);
                    m_seperator.IsOpen = true;
                    return; ;
                }

                if (to_row != find_row)
                {
                    is_can_change = true;
                }

                 Point tpoint= e.GetPosition(to_row);
                m_seperator.PlacementRectangle = new Rect(0, posit.Y - tpoint.Y- 4, size.Width, 3);
                m_seperator.IsOpen = true;
            }

            // Reset to the arrow cursor on release.
            this.AssociatedObject.Cursor = WeldalioCours.Hand;
        }

        /// <summary>
        /// Returns the first row container of the grid's DataGridRowsPresenter, but only when the
        /// point is within 20 pixels of the grid top; otherwise it returns null. The grid's
        /// template must contain a rows presenter.
        /// </summary>
        private DataGridRow get_first_row(Point point)
        {
            DataGridRowsPresenter pre = Helpers.get_first_visual_child<DataGridRowsPresenter>(AssociatedObject);
            if (pre.Children.Count > 0 && point.Y < 20)
            {
                return pre.Children[0] as DataGridRow;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Returns the last row container the rows presenter holds, or null when it has none.
        /// </summary>
        private DataGridRow get_last_row()
        {
            DataGridRowsPresenter pre = Helpers.get_first_visual_child<DataGridRowsPresenter>(AssociatedObject);
            if (pre.Children.Count > 0)
            {
                return pre.Children[pre.Children.Count - 1] as DataGridRow;
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// Does nothing unless a press armed a drag. A click that never moved still reaches the
        /// code below, but is_can_change is still false, so nothing is reordered.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            if (!this.isDragging)
            {
                return;
            }

            // The drag flags are cleared first, so the drag ends whichever way the drop resolves.
            _mouse_down = false;
            isDragging = false;
            object dropTarget = null;
            int half_row = (int)m_label.ActualHeight / 2;
            //释放鼠标
            if (find_row != null)
            {
                find_row.ReleaseMouseCapture();
            }
        
            this.AssociatedObject.Cursor = Cursors.Arrow;
            Point posit = e.GetPosition(this.AssociatedObject);
            // Uses the same half-row probe as mouse_move, so the drop target matches the row the
            // separator pointed at.
            IInputElement el = this.AssociatedObject.InputHitTest(new Point(posit.X, posit.Y + half_row));

            //如果鼠标在列表中，以下几段代码计算最后方法的参数Security格式
            if (el == null && find_row != null)
            {
                
                // If the probe lands below the last row, it is retried one row height above the
                // pointer, so a release just under the rows still finds a row.
                el = this.AssociatedObject.InputHitTest(new Point(posit.X, posit.Y - find_row.ActualHeight));
            }
            

          
            // Set only when the drop falls back to the last row; the dragged security then goes
            // after that row instead of before it.
            bool is_to_end = false;
        
            // Here find_row is reused to hold the drop row, tried first from the hit element, then
            // as the top row, then as the last row.
            if (el != null)
            {

                //search through parents
                DependencyObject temp_obj = el as DependencyObject;
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(temp_obj);
                if (find_row == null)
                {
                    find_row = get_first_row(posit);
                    
                }

                if (find_row == null)
                {
                    find_row = get_last_row();
                    is_to_end = true;
                }

                if (find_row != null && find_row.DataContext != null)
                {
                    dropTarget = find_row.DataContext;
                }

            }

            //change    如果记录被拖拽到其他stock上方
            if (dropTarget != null && is_can_change)
            {

                // The drop row's index maps to parent_module.securities by position. An index past
                // the list yields BadSecurity, and that case is handled as a move to the end
                // further below.
                int index = this.AssociatedObject.Items.IndexOf(dropTarget);
                if (index >= 0)
                {
                    Security drop_seucrity = index < parent_module.securities.Count ? (parent_module.securities as List<Security>)[index] : Security.BadSecurity;
                    // This is the security just above the drop row. If it is the dragged one, the
                    // drop would leave the order unchanged.
                    Security before_drop_seucrity = index - 1 >= 0 && index - 1 < parent_module.securities.Count ? (parent_module.securities as List<Security>)[index - 1] : Security.BadSecurity;

                  
                    // Dropping onto the dragged security's own row changes nothing.
                    if (drop_seucrity.Equals(dragsecurity))
                    {
                        is_can_change = false;
                    } 


                    SelfStockSortType sortType = SelfStockManager.instance.sort_type;
                    // A column sort or the Custom self-stock sort blocks reordering. A modal
                    // message, saying only the default sort can change the order, is shown unless
                    // the drop would leave the order unchanged anyway.
                    if (parent_module.sort_field != QuoteField.zero || sortType == SelfStockSortType.Custom)
                    {
                        if (is_can_change && !before_drop_seucrity.Equals(dragsecurity))
                        {
                            // The drag popups are closed before the modal dialog so they do not
                            // stay on screen while it blocks.
                            this.popup.IsOpen = false;
                            m_seperator.IsOpen = false;
                            MessageBoxControl mbc = new MessageBoxControl("仅默认排序可改变顺序", message_box_button_type.OK);
                            WeldalioWindow module_window = new WeldalioWindow(false, false)
                            {
                                Content = mbc,
                                Width = 310,
                                Height = 170,
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                            };
                            module_window.Focus();
                            module_window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this.AssociatedObject);
                            module_window.ShowInTaskbar = false;
                            module_window.Loaded += (sender1, e1) =>
                            {
                                module_window.SetTitleContent("自选股");
                                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                            };
                            // ShowDialog blocks until the user closes the message, and
                            // is_can_change is cleared afterwards.
                            module_window.ShowDialog();

                            is_can_change = false;
                        }
                    }

                   
                    // A move needs sort_field to be zero, and under the Custom sort type it also
                    // needs the drop to be directly below the dragged security.
                    if (is_can_change && parent_module.sort_field == QuoteField.zero)
                    {
                        if (!dragsecurity.IsBad && !drop_seucrity.IsBad)
                        {
                            // Example: with rows A,B,C,D, dragging A onto C moves A before C,
                            // giving B,A,C,D. When the drop fell back to the last row, A is placed
                            // after D instead.
                            if (is_to_end)
                            {
                                // The my_favourite block is reordered through the self-stock
                                // provider; every other block goes through BlockStockManager with
                                // the block id.
                                if (parent_module._block.Equals(Blocks.my_favourite))
                                {
                                    //自选股有特殊处理
                                    DataService.Current.Provider.selfstock.remove(dragsecurity);
                                    DataService.Current.Provider.selfstock.insert_after(drop_seucrity, dragsecurity);
                                }
                                else
                                {
                                    BlockStockManager.current.MoveSecurityAfter(parent_module._block.id, drop_seucrity, dragsecurity);
                                }
                                
                            }
                            else
                            {
                                if (parent_module._block.Equals(Blocks.my_favourite))
                                {
                                    DataService.Current.Provider.selfstock.move_before(drop_seucrity, dragsecurity);
                                }
                                else
                                {
                                    BlockStockManager.current.MoveSecurityBefore(parent_module._block.id, drop_seucrity, dragsecurity);

                                }
                            }

                            
                            // The moved security is stored in followcode before the list is
                            // requested again.
                            parent_module.followcode = dragsecurity;
                            parent_module.request_securites();
                        }
                        else if (drop_seucrity.IsBad && !dragsecurity.IsBad)
                        {
                            // A drop past the known securities sends the dragged security to the
                            // end, passed as a one-item list.
                            List<Security> dragsecurities = new List<Security>();
                            dragsecurities.Add(dragsecurity);


                            if (parent_module._block.Equals(Blocks.my_favourite))
                            {
                                DataService.Current.Provider.selfstock.go_to_end(dragsecurities);
                            }
                            else
                            {
                                BlockStockManager.current.ChangeSecuritiesToDown(parent_module._block.id, dragsecurities);
                            }
                            
                            parent_module.request_securites();
                        }

                    }

                }

            }
            // Per-drag references are cleared. The popups are closed and the grid is refocused
            // whether or not anything moved.
            if (find_row != null)
            {
                this.find_row = null;
                this.draggedItem = null;
            }
            popup.IsOpen = false;
            m_seperator.IsOpen = false;
            if (this.AssociatedObject != null)
            {


                this.AssociatedObject.Focus();
            }

        }


        /// <summary>
        /// Wraps _popup. It is created in OnAttached and set to null in OnDetaching.
        /// </summary>
        private Popup popup
        {
            get
            {
                return this._popup;
            }

            set
            {
                this._popup = value;
            }
        }
    }
}
