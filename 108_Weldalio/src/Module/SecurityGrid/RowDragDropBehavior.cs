/*
 * Lets the user reorder securities in the attached DataGrid by dragging a single row. A
 * left-button press records the pressed row, its item index and the matching Security from the
 * parent widget's securities list, then captures the mouse on that row. Moves of 8 pixels or more
 * show a floating preview of the row and a thin insertion line at the target row. Release resolves
 * the drop row and, when the grid is in default order, asks the favourites store or the block
 * manager to move the security before or after it, then requests a reload. The three handlers
 * share state through instance fields, so a press must arm the drag before moves and the release
 * act.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Data;
using System.Reflection;
using System.Collections.Generic;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Module.SecurityGrid
    {
    public class RowDragDropBehavior : Behavior<DataGrid>
        {
        /// <summary>
        /// Press position in grid coordinates; mouse_move measures the 8-pixel drag threshold from
        /// it.
        /// </summary>
        Point MouseDownPoint;
        /// <summary>
        /// Security under the pressed row; on release it is compared with the drop target and
        /// handed to the move calls.
        /// </summary>
        Security dragsecurity = null;
        /// <summary>
        /// _mouse_down and isDragging are set together on an accepted press and cleared together on
        /// release.
        /// </summary>
        private bool _mouse_down = false;
        private bool isDragging = false;
        private Popup _popup;
        /// <summary>
        /// Row under the press; the release handler overwrites it with the drop row before using
        /// it.
        /// </summary>
        private DataGridRow find_row = null;
        private object draggedItem = null;
        /// <summary>
        /// Item index of the pressed row in the grid, also used as its index into the parent's
        /// securities list.
        /// </summary>
        private int dragindex = 0;
        /// <summary>
        /// Widget that owns the grid; it supplies the securities list, block, sort field and the
        /// reload call. The `as` cast leaves it null for an argument of any other type.
        /// </summary>
        SecurityGridWidget parent_module = null;
        /// <summary>
        /// Thin popup drawn as the insertion line between rows; whether it is open decides on
        /// release if a drop is attempted.
        /// </summary>
        Popup m_seperator = new Popup();
        Cursor old_cursor = null;
        /// <summary>
        /// True once the drag has pointed at a row other than the pressed one; reset on each
        /// accepted press.
        /// </summary>
        bool is_can_change = false;
        /// <summary>
        /// Text parts of the drag preview, filled from the pressed row's first three columns.
        /// </summary>
        TextBlock index_text = new TextBlock() { Padding = new Thickness(10, 0, 6, 0) };
        TextBlock code_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        TextBlock name_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        /// <summary>
        /// Drag preview shown in the popup; it holds the three text blocks in a DockPanel.
        /// </summary>
        Label m_label = new Label();

        /// <summary>
        /// Builds the preview and the insertion line once per behavior instance; both are reused
        /// for every drag.
        /// </summary>
        public RowDragDropBehavior(object obj)
            {
            parent_module = obj as SecurityGridWidget;

            m_label.SetBackgroundKey(BrushKeys.DragMask);
            DockPanel panel = new DockPanel();
            m_label.Content = panel;
            panel.Children.Add(index_text);
            panel.Children.Add(code_text);
            panel.Children.Add(name_text);
            code_text.SetForegroundKey(BrushKeys.SecurityCode);
            name_text.SetForegroundKey(BrushKeys.SecurityCode);
            index_text.SetForegroundKey("Brush.Text");

            // The insertion line is a 3-pixel label with top and bottom borders in the drag-mask
            // brush around a text-coloured fill, giving a thin band.
            Label seperator_line = new Label() { BorderThickness = new Thickness(0, 1, 0, 1) };
            seperator_line.SetBorderBrushKey(BrushKeys.DragMask);
            seperator_line.Height = 3;
            seperator_line.SetBackgroundKey("Brush.Text");
            seperator_line.Padding = ThickNessHelper.zero;
            seperator_line.Margin = ThickNessHelper.zero;

            m_seperator.Child = seperator_line;
            m_label.HorizontalAlignment = HorizontalAlignment.Left;
            }

        /// <summary>
        /// Creates the preview popup with transparency allowed and subscribes the three mouse
        /// handlers; OnDetaching removes the handlers and drops the popup.
        /// </summary>
        protected override void OnAttached()
            {
            base.OnAttached();
            popup = new Popup
            {
                AllowsTransparency = true
            };

            // The press uses the tunnelling Preview event so it runs before the DataGrid handles
            // the click; moves and release use bubbling events, which also arrive from the row
            // that holds mouse capture.
            AssociatedObject.PreviewMouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.MouseMove += mouse_move;
            AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            }

        protected override void OnDetaching()
            {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseMove -= mouse_move;
            AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            popup = null;
            }

        /// <summary>
        /// Arms a drag for the pressed row. Presses with left Ctrl or Shift held, with more than
        /// one row selected, or in the recent block return early and leave the grid's normal
        /// selection handling alone.
        /// </summary>
        private void mouse_left_button_down(object sender, MouseButtonEventArgs e)
            {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            //get the current users drag start point
            //this is used as a comparisoin to know when the user is performing an unexpected drag. such as a slight mouse move while clicking the row button or cell.  
            if (dep == null || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift)
                || AssociatedObject.SelectedItems.Count > 1 || parent_module._block.Equals(Blocks.my_recent))
                {
                return;
                }

            MouseDownPoint = e.GetPosition(AssociatedObject);

            //get the location  
            IInputElement element = AssociatedObject.InputHitTest(MouseDownPoint);

            if (element != null)
                {
                DependencyObject dbject = element as DependencyObject;

                //get the datagridrow from the clicked po    int
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(dbject);
                if (find_row != null)
                    {
                    // The preview label takes the pressed row's size so it matches the row it
                    // stands for.
                    m_label.Height = find_row.ActualHeight;
                    m_label.Width = find_row.ActualWidth;

                    //make sure that there is a datacontext to the item. if there is no data context then the item is some sort of default drag item. 
                    if (find_row.DataContext != null)
                        {
                        //get the dragged item form the clicked location
                        draggedItem = find_row.DataContext;
                        //get the index of this data item
                        int rowIndex = AssociatedObject.Items.IndexOf(draggedItem);
                        // rowIndex is the item's position among the grid's items, and the same
                        // number is later used to index securities.
                        if (parent_module.securities == null || rowIndex > parent_module.securities.Count)
                            return;
                        dragindex = rowIndex;
                        DataRowView dragView = draggedItem as DataRowView;
                        // An empty row or an index at or past the end of the securities list ends
                        // the press before any capture or state change, so rows without a matching
                        // security cannot be dragged.
                        if (dragView.Row.ItemArray.Length == 0 || dragindex >= parent_module.securities.Count)
                            return;

                        //set the definitions on where to bind to text, scale, and color    
                        find_row.CaptureMouse();
                        // Column 0 feeds the index text; columns 1 and 2 feed code and name only
                        // when the row has more than two columns, otherwise those two blocks keep
                        // the text they already had.
                        index_text.Text = dragView.Row.ItemArray[0].ToString();
                        if (dragView.Row.ItemArray.Length > 2)
                            {
                            code_text.Text = dragView.Row.ItemArray[1].ToString();
                            name_text.Text = dragView.Row.ItemArray[2].ToString();
                            }
                        // The security is read from the widget's list at the grid index, so the
                        // grid items and securities must share the same order.
                        dragsecurity = (parent_module.securities as List<Security>)[dragindex];
                        // The row captured the mouse just above, so moves and the release reach
                        // the row and bubble up to the grid's handlers even when the cursor leaves
                        // the grid.
                        AssociatedObject.SelectedItem = find_row.DataContext;
                        _mouse_down = true;
                        //set this to ready for drag
                        this.isDragging = true;
                        is_can_change = false;
                        }
                    }
                }
            }

        
    
        /// <summary>
        /// Drives the drag feedback while the left button is held. It centres the preview on the
        /// cursor, draws the insertion line at the target row, and sets is_can_change once the
        /// target differs from the pressed row. It does nothing until a press has armed the drag.
        /// </summary>
        private void mouse_move(object sender, MouseEventArgs e)
            {
            if (_mouse_down == false)
                return;
            if (this.isDragging && e.LeftButton == MouseButtonState.Pressed && draggedItem != null)
                {
                Point currentPosition = e.GetPosition(AssociatedObject);
                // Vertical moves under 8 pixels are ignored, so a slight jitter during a click
                // neither opens the preview nor sets is_can_change. Example: a press at Y=100
                // followed by a move to Y=106 returns here; a move to Y=109 goes on.
                if (Math.Abs(currentPosition.Y - MouseDownPoint.Y) < 8) return;

                // The preview and the separator are sized to the grid's current width and anchored
                // to the grid, so their placement rectangles are in grid coordinates.
                popup.Child = m_label;
                popup.Width = AssociatedObject.ActualWidth;

                m_seperator.Width = AssociatedObject.ActualWidth;
                m_seperator.PlacementTarget = AssociatedObject;

                popup.PlacementTarget = AssociatedObject;

                if (popup.IsOpen == false)
                    {
                    popup.IsOpen = true;
                    }

                Size popupSize = new Size(popup.ActualWidth, popup.ActualHeight);
                // The preview is centred on the cursor. For a 25-pixel label, label_height is 12,
                // and a cursor at Y=200 puts the preview's top at 188. The hit test then probes
                // the preview's bottom edge at Y=212, so the target is the row under the lower
                // half of the preview.
                int label_height = (int)m_label.ActualHeight / 2;
                popup.PlacementRectangle = new Rect(0, currentPosition.Y - label_height, popupSize.Width, popupSize.Height);
                IInputElement element = AssociatedObject.InputHitTest(new Point(currentPosition.X, currentPosition.Y + label_height));
                if (element != null)
                    {
                    // The nearest enclosing DataGridRow of whatever element was hit is the target
                    // row.
                    DataGridRow _hover_row = Helpers.get_nearest_parent_with_type<DataGridRow>(element as DependencyObject);
                    if (_hover_row != null)
                        {
                        Point position_in_row = e.GetPosition(_hover_row);
                        // The cursor's Y in the grid minus its Y inside the hovered row gives that
                        // row's top edge; subtracting 4 puts the 3-pixel line just above it.
                        // Example: cursor at 130 and 10 pixels into the row gives a top of 120 and
                        // a line from 116 to 119.
                        m_seperator.PlacementRectangle = new Rect(0, currentPosition.Y - position_in_row.Y - 4, popupSize.Width, 3);
                        m_seperator.IsOpen = true;

                        // is_can_change is never cleared during a drag, so moving back onto the
                        // start row leaves it set; the release handler compares securities to
                        // catch a drop onto itself.
                        if (_hover_row != find_row)
                            is_can_change = true;

                        }
                    else
                        {
                        // The probe hit the grid but no row. A cursor near the top (Y below 20,
                        // such as over the column header) targets the first generated row;
                        // otherwise the last generated row is used, with the line drawn under it
                        // by adding its height.
                        DataGridRow _top_row = get_first_row(currentPosition);//first line
                        if (_top_row == null)//last line
                            {
                            _top_row = get_last_row();
                            if (_top_row != null)
                                {
                                if (_top_row != find_row)
                                    is_can_change = true;
                                Point position_in_row = e.GetPosition(_top_row);
                                m_seperator.PlacementRectangle = new Rect(0, currentPosition.Y - position_in_row.Y - 4 + _top_row.ActualHeight, popupSize.Width, 3);
                                m_seperator.IsOpen = true;
                                }
                            return;
                            }
                        else
                            {
                            if (_top_row != find_row)
                                is_can_change = true;
                            Point position_in_row = e.GetPosition(_top_row);
                            m_seperator.PlacementRectangle = new Rect(0, currentPosition.Y - position_in_row.Y - 4, popupSize.Width, 3);
                            m_seperator.IsOpen = true;
                            }
                        }
                    }
                else
                    {
                    // Nothing was hit. If the cursor has left the grid vertically, both popups
                    // close, and the release handler sees the closed separator and skips the drop.
                    if (currentPosition.Y < 0 || currentPosition.Y > AssociatedObject.ActualHeight)
                        {
                        m_seperator.IsOpen = false;
                        popup.IsOpen = false;
                        return;
                        }
                    DataGridRow _top_row = get_first_row(currentPosition);//first line
                    if (_top_row == null)//last line
                        {
                        _top_row = get_last_row();
                        if (_top_row != null)
                            {
                            if (_top_row != find_row)
                                is_can_change = true;
                            Point position_in_row = e.GetPosition(_top_row);
                            m_seperator.PlacementRectangle = new Rect(0, currentPosition.Y - position_in_row.Y - 4 + _top_row.ActualHeight, popupSize.Width, 3);
                            m_seperator.IsOpen = true;
                            }
                        return;
                        }
                    else
                        {
                        if (_top_row != find_row)
                            is_can_change = true;
                        Point position_in_row = e.GetPosition(_top_row);
                        m_seperator.PlacementRectangle = new Rect(0, currentPosition.Y - position_in_row.Y - 4, popupSize.Width, 3);
                        m_seperator.IsOpen = true;
                        }
                    }
                // The hand cursor is set only on paths that reach this point; the last-row
                // branches return before it.
                AssociatedObject.Cursor = WeldalioCours.Hand;
                }
            }
        /// <summary>
        /// Returns the first row container of the grid's rows presenter, but only when the point is
        /// within 20 pixels of the grid's top; null tells callers to use the last row. Children
        /// holds generated containers, so with row virtualization this is the first realized row
        /// rather than item 0.
        /// </summary>
        private DataGridRow get_first_row(Point point)
            {
            DataGridRowsPresenter rowsPresenter = Helpers.get_first_visual_child<DataGridRowsPresenter>(AssociatedObject);
            if (rowsPresenter.Children.Count > 0 && point.Y <20)
                {
                return rowsPresenter.Children[0] as DataGridRow;
                }
            return null;
            }
        /// <summary>
        /// Returns the last generated row container, or null when the presenter has none.
        /// </summary>
        private DataGridRow get_last_row()
            {
            DataGridRowsPresenter rowsPresenter = Helpers.get_first_visual_child<DataGridRowsPresenter>(AssociatedObject);
            if (rowsPresenter.Children.Count > 0)
                {
                return rowsPresenter.Children[rowsPresenter.Children.Count - 1] as DataGridRow;
                }
            return null;

            }
        /// <summary>
        /// Ends the drag. It releases capture, finds the drop row, and when the target differs from
        /// the start and the grid is in default order, moves the dragged security and reloads the
        /// list. It then clears drag state and closes both popups.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
            {
            if (this.isDragging == false)
                return;
            _mouse_down = false;
            isDragging = false;

            if (find_row != null)
                find_row.ReleaseMouseCapture();
            // A closed separator means no target was shown or the cursor left the grid, so the
            // press counts as a plain click and only the cursor is reset.
            if (m_seperator.IsOpen==false)
                {
                AssociatedObject.Cursor = Cursors.Arrow;
                return;
                }
            object matched = null;
            int label_height = (int)m_label.ActualHeight / 2;
            AssociatedObject.Cursor = Cursors.Arrow;
            Point current_position = e.GetPosition(AssociatedObject);
            // The drop row is probed half a label height below the cursor, as during the move. If
            // that misses, for example below the last row, a second probe is made one dragged-row
            // height above the cursor.
            IInputElement hover_element = AssociatedObject.InputHitTest(new Point(current_position.X, current_position.Y + label_height));
            if (hover_element == null)
                {
                if (find_row != null)
                    {
                    hover_element = AssociatedObject.InputHitTest(new Point(current_position.X, current_position.Y - find_row.ActualHeight));
                    }
                }
            bool is_the_last = false;//是否是最后一行
            if (hover_element != null)
                {
                DependencyObject dbject = hover_element as DependencyObject;
                // Falls back in the same order as mouse_move: the enclosing row, then the first
                // row near the top, then the last row. The last-row case sets is_the_last so the
                // drop goes after that row.
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(dbject);
                if (find_row == null)
                    find_row = get_first_row(current_position);
                if (find_row == null)
                    {
                    is_the_last = true;
                    find_row = get_last_row();
                    }


                if (find_row != null)
                    {
                    if (find_row.DataContext != null)
                        matched = find_row.DataContext;
                    }
                }
            if (matched != null && is_can_change)
                {

                int index = AssociatedObject.Items.IndexOf(matched);
                if (index >= 0)
                    {

                    // An index past the end of securities, meaning a grid row with no matching
                    // security, maps to Security.BadSecurity. up_security is the item just above
                    // the target, or BadSecurity when the target is index 0.
                    Security hover_security = index < parent_module.securities.Count ? (parent_module.securities as List<Security>)[index] : Security.BadSecurity;
                    Security up_security = index - 1 >= 0 && index - 1 < parent_module.securities.Count ? (parent_module.securities as List<Security>)[index - 1] : Security.BadSecurity;
                    // Dropping onto the dragged security itself cancels the move.
                    if (hover_security.Equals(dragsecurity))
                        is_can_change = false;
                    SelfStockSortType sort_type = SelfStockManager.instance.sort_type;
                    // A grid sorted by a column, or a manager sort type of Change, blocks
                    // reordering with a modal message. The message is skipped when the row above
                    // the target is the dragged one, because inserting before the target would
                    // keep the order. Example: dragging index 2 onto index 3 makes up_security the
                    // item at index 2, the dragged one, so no dialog appears.
                    if (parent_module.sort_field != QuoteFields.zero || sort_type == SelfStockSortType.Change)//非默认排序,跳出提示框
                        {
                        if (is_can_change)
                            if (up_security.Equals(dragsecurity) == false)
                                {
                                // Both popups are closed before the modal dialog opens so the
                                // preview and the insertion line are not left showing while it
                                // blocks.
                                popup.IsOpen = false;
                                m_seperator.IsOpen = false;
                            MessageBoxControl message_control = new MessageBoxControl("仅默认排序可改变顺序");
                                WeldalioWindow module_window = new WeldalioWindow(false, false)
                                {
                                    Content = message_control
                                        ,
                                    Width = 310
                                        ,
                                    Height = 170
                                        ,
                                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                                };
                                module_window.Focus();
                                module_window.Owner = WeldalioWindow.GetParentWindow(AssociatedObject);
                                module_window.ShowInTaskbar = false;
                                message_control.LeftButtonVisibility = Visibility.Collapsed;
                                message_control.RightButton.SetContentKey("Common.DialogOk");
                                module_window.Loaded += new RoutedEventHandler((object sender1, RoutedEventArgs e1) => {
                                    module_window.SetTitleContent("自选股");
                                    module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                                });
                                module_window.ShowDialog();
                                is_can_change = false;
                                }
                        }
                    // The move happens only in default order. Favourites go through the SelfStock
                    // protocol object; other blocks go through the block manager, keyed by block
                    // id.
                    if (is_can_change && parent_module.sort_field == QuoteFields.zero && sort_type != SelfStockSortType.Change)
                        {
                        if (!(dragsecurity.IsBad) && !(hover_security.IsBad))
                            {
                            if (is_the_last)//最后一个
                                {

                                if (parent_module._block.Equals(Blocks.my_favourite))
                                    {
                                     // For favourites, the dragged security is removed and then
                                     // reinserted after the last row's security. Other blocks use
                                     // a single MoveSecurityAfter call.
                                     NewProtocol.SelfStock.Remove(dragsecurity);
                                     NewProtocol.SelfStock.MoveSecuritiesAfter(hover_security, new Security[] { dragsecurity});

                                    }
                                else
                                    {
                                    BlockStockManager.current.MoveSecurityAfter(parent_module._block.id, hover_security, dragsecurity);
                                    }

                                }
                            else//不是最后一个
                                {
                                if (parent_module._block.Equals(Blocks.my_favourite))
                                    {
                                    // When the target is not the last-row fallback, the dragged
                                    // security is inserted before the target row's security.
                                    NewProtocol.SelfStock.MoveSecuritiesBefore(hover_security, new Security[] { dragsecurity });

                                    }
                                else
                                    {
                                    BlockStockManager.current.MoveSecurityBefore(parent_module._block.id, hover_security, dragsecurity);
                                    }

                                }
                            // followcode is given the moved security before request_securites
                            // reloads the list.
                            parent_module.followcode = dragsecurity;
                            parent_module.request_securites();
                            }
                        else if (hover_security.IsBad && !dragsecurity.IsBad)
                            {
                            // A target row with no matching security, while a real security is
                            // dragged, sends the dragged security to the end of the list.
                            List<Security> securities = new List<Security>();
                            securities.Add(dragsecurity);
                            if (parent_module._block.Equals(Blocks.my_favourite))
                                {
                                NewProtocol.SelfStock.MoveSecuritiesToEnd(securities);
                                }
                            else
                                {
                                BlockStockManager.current.ChangeSecuritiesToDown(parent_module._block.id, securities);
                                }
                            parent_module.request_securites();
                            }
                        }
                    }
                }
            // draggedItem is cleared only when a row was resolved; the next accepted press sets
            // both fields again.
            if (find_row != null)
                {
                find_row = null;
                draggedItem = null;
                }

            // Both popups close on every path that gets this far, whether or not anything moved.
            popup.IsOpen = false;
            m_seperator.IsOpen = false;
            if (AssociatedObject != null)
                AssociatedObject.Focus();
            }

        /// <summary>
        /// Wrapper around _popup. OnAttached creates the popup and OnDetaching sets it to null, so
        /// the handlers depend on the behavior being attached.
        /// </summary>
        Popup popup
            {
            get { return _popup; }
            set { _popup = value; }
            }
        }
    }
