/*
 * Lets the user reorder securities in a DataGrid by dragging a single row with the left mouse
 * button. A press on a row records the dragged item, its index and its Security, captures the
 * mouse and raises the drag flags. Once the pointer moves more than 8 pixels vertically, a
 * floating copy of the row appears in one popup and a thin separator in another, snapped to the
 * row boundary nearest the pointer. On release the drop row is hit-tested again. If the grid is in
 * its default order, the dragged security is moved before or after the target through a store
 * chosen by the widget's block, and the widget is asked to reload. The flags _mouse_down,
 * isDragging and is_can_change carry state between the three mouse handlers, which OnAttached
 * hooks up and OnDetaching removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Weldalio.Sdk; 
using Weldalio.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Weldalio.Sdk.Util; 

namespace Weldalio.Widgets
{ 
    /// <summary>
    /// Attached to the grid of a SecurityGridWidget and reads that widget's block, sort field and
    /// Securities list to decide whether, and where, a dragged row may go.
    /// </summary>
    public class RowDragDropBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Created in OnAttached and dropped in OnDetaching; holds m_label and follows the pointer
        /// vertically while dragging.
        /// </summary>
        Popup popup { get; set; }
        /// <summary>
        /// Press position in grid coordinates; mouse_move measures the 8-pixel start threshold
        /// against it.
        /// </summary>
        Point MouseDownPoint;
        /// <summary>
        /// The entry of the widget's Securities list at dragindex, captured at press time; release
        /// compares drop targets against it and passes it to the move calls.
        /// </summary>
        Security dragsecurity;
        /// <summary>
        /// When false, the press handler returns at once, so no drag can start.
        /// </summary>
        public bool IsEnableDrag { get; set; } = true;
        /// <summary>
        /// Both drag flags are set together on a qualifying press and cleared on release or when
        /// the widget is hidden.
        /// </summary>
        bool _mouse_down = false;
        bool isDragging = false;
        /// <summary>
        /// Three-pixel-high line marking the insertion point between rows.
        /// </summary>
        Popup m_seperator = new Popup();
        /// <summary>
        /// The three text blocks show the 1-based row number and the values of columns 1 and 2 of
        /// the dragged row.
        /// </summary>
        TextBlock index_text = new TextBlock() { Padding = new Thickness(10, 0, 6, 0) };
        TextBlock code_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        TextBlock name_text = new TextBlock() { Padding = new Thickness(6, 0, 6, 0) };
        /// <summary>
        /// Floating copy of the dragged row, resized to the pressed row on each press.
        /// </summary>
        Label m_label = new Label();
        /// <summary>
        /// The pressed row during a drag; release reassigns it to the drop row and then clears it.
        /// </summary>
        DataGridRow find_row = null;

        /// <summary>
        /// obj is expected to be the owning SecurityGridWidget. The label and separator visuals are
        /// built once here and reused for every drag.
        /// </summary>
        public RowDragDropBehavior( object obj )
        {
            parent_module = obj as SecurityGridWidget;
            parent_module.IsVisibleChanged += (sender, e) =>
            {
                // Hiding the widget mid-drag clears the flags, so later moves or releases do not
                // continue a drag the user can no longer see.
                if ((bool)e.NewValue == false)
                {
                    _mouse_down = false;
                    isDragging = false;
                }
            };
            m_label.SetBackgroundKey(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.T4, OpacityKeys.Opacity5));

            // DockPanel docks children left by default, so index, code and name appear left to
            // right, with the name filling the rest.
            var dock_panel = new DockPanel();
            m_label.Content = dock_panel;
            dock_panel.Children.Add(index_text);
            dock_panel.Children.Add(code_text);
            dock_panel.Children.Add(name_text);
            code_text.SetForegroundKey(BrushKeys.SecurityName);
            name_text.SetForegroundKey(BrushKeys.SecurityName);
            index_text.SetForegroundKey(BrushKeys.C2);
            // A 3-pixel height with 1-pixel top and bottom borders leaves a one-pixel background
            // strip between two border lines.
            var label_seperator = new Label()
            {
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            label_seperator.SetBorderBrushKey(BrushKeys.L3);
            label_seperator.Height = 3;
            label_seperator.SetBackgroundKey(BrushKeys.T4);
            label_seperator.Padding = ThickNessHelper.zero;
            label_seperator.Margin = ThickNessHelper.zero;
            m_seperator.Child = label_seperator;
            m_label.HorizontalAlignment = HorizontalAlignment.Left;
        }
        /// <summary>
        /// Used when a hit test lands on no row. A point within the top 20 pixels yields the first
        /// row, so a drop goes before it. For example, Y = 12 returns the first row, while Y = 300
        /// returns null and callers fall back to the last row.
        /// </summary>
        DataGridRow get_first_row( Point point )
        {
            var panel = VirtualTreeHelpers.GetFirstVisualChild<DataGridRowsPresenter>(AssociatedObject);
            if ( panel.Children.Count > 0 && point.Y < 20 )
            {
                return panel.Children[0] as DataGridRow;
            }

            return null;
        }
        /// <summary>
        /// Last row container in the rows presenter, or null when the grid has no rows; callers
        /// treat it as dropping after the end.
        /// </summary>
        DataGridRow get_last_row( )
        {
            var panel = VirtualTreeHelpers.GetFirstVisualChild<DataGridRowsPresenter>(AssociatedObject);
            if( panel.Children.Count > 0 )
            {
                return panel.Children[panel.Children.Count - 1] as DataGridRow;
            }
            return null;
        }
        Object draggedItem;
        /// <summary>
        /// Position of the dragged item in the grid's Items. It also indexes the widget's
        /// Securities list, so the two lists are assumed to line up.
        /// </summary>
        int dragindex;
        SecurityGridWidget parent_module;

        /// <summary>
        /// The preview event is used for the press so this handler runs before the DataGrid handles
        /// the click itself.
        /// </summary>
        protected override void OnAttached( )
        {
            base.OnAttached();
            popup = new Popup { AllowsTransparency = true };
            AssociatedObject.PreviewMouseLeftButtonDown += mouse_left_button_down;
            AssociatedObject.MouseMove += mouse_move;
            AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
        }
        /// <summary>
        /// Unhooks the same three handlers that OnAttached added and discards the popup.
        /// </summary>
        protected override void OnDetaching( )
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= mouse_left_button_down;
            AssociatedObject.MouseMove -= mouse_move;
            AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            popup = null;
        }

        /// <summary>
        /// Starts a drag only for a plain single-row press on a DataRowView row of a reorderable
        /// block. It captures the mouse, fills the label and selects the row; every early return
        /// leaves the drag flags false.
        /// </summary>
        void mouse_left_button_down( object sender, MouseButtonEventArgs e )
        {
            if ( !IsEnableDrag )
                return;

            DependencyObject originalsource = e.OriginalSource as DependencyObject;
            // Ctrl or Shift clicks and multi-row selections are left to the grid's normal
            // selection handling.
            if ( originalsource == null || Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.LeftShift ) || AssociatedObject.SelectedItems.Count > 1 )
            {
                return;
            }
            // Securities in these two blocks are never reordered by dragging.
            if ( parent_module._block.Equals( Blocks.my_recent ) || parent_module._block.Equals( Blocks.local_securities ) )
            {
                return;
            }          

            MouseDownPoint = e.GetPosition(AssociatedObject);
            var row = AssociatedObject.InputHitTest(MouseDownPoint);
            if ( row != null )
            {
                var obj = row as DependencyObject;
                // The hit element is usually a cell part, so the code walks up to the containing
                // DataGridRow.
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(obj);
                if ( find_row != null )
                {
                    // The floating label takes the pressed row's size so it looks like the row
                    // being carried.
                    m_label.Height = find_row.ActualHeight;
                    m_label.Width = find_row.ActualWidth;
                    if (find_row.DataContext != null )
                    {
                        draggedItem = find_row.DataContext;
                        // Looks up the item's grid index; the check below also returns when the
                        // widget has no Securities list.
                        var index = AssociatedObject.Items.IndexOf(draggedItem);
                        if ( parent_module.Securities == null || index > parent_module.Securities.Count )
                        {
                            return;
                        }
                        dragindex = index;
                        // Only DataRowView items can start a drag; any other item leaves the flags
                        // unset.
                        var dr = draggedItem as System.Data.DataRowView;
                        if (dr != null)
                        {
                            // An empty row, or an index past the end of Securities, cannot be
                            // mapped to a security, so no drag starts.
                            if( dr.Row.ItemArray.Length == 0 || dragindex >= parent_module.Securities.Count )
                            {
                                return;
                            }

                                (find_row as UIElement).CaptureMouse();
                            // Shown 1-based: dragindex 0 displays "1".
                            index_text.Text = ( dragindex + 1 ).ToString();
                            // Columns 1 and 2 are read only when the row has at least three
                            // values.
                            if( dr.Row.ItemArray.Length > 2 )
                            {
                                code_text.Text = dr.Row.ItemArray[1].ToString();
                                name_text.Text = dr.Row.ItemArray[2].ToString();
                            }
                            // Takes the Security at the same index in the widget's list as a
                            // List<Security>.
                            dragsecurity = ( parent_module.Securities as List< Security > )[dragindex];
                            AssociatedObject.SelectedItem = find_row.DataContext;
                            _mouse_down = true;
                            isDragging = true;
                            // Cleared for each new drag; mouse_move sets it once the pointer
                            // targets a row other than the pressed one.
                            is_can_change = false;
                        }

                    }
                }
            }

        }
        /// <summary>
        /// Moves the floating label with the pointer and places the separator at the insertion
        /// boundary. Along the way it raises is_can_change once the target row differs from the
        /// pressed row; it never lowers it, so returning to the original row keeps it true.
        /// </summary>
        void mouse_move( object sender, MouseEventArgs e )
        {
            if ( !_mouse_down )
            {
                return;
            }

            if ( !isDragging || e.LeftButton != MouseButtonState.Pressed || draggedItem == null )
                return;
            Point currentposition = e.GetPosition(AssociatedObject);

            // Only vertical distance counts. With a press at Y = 40, a move to Y = 46 is ignored,
            // and a move to Y = 49 opens the popup.
            if ( Math.Abs( currentposition.Y - MouseDownPoint.Y ) < 8 )

                return;

            var data = draggedItem;

            popup.Child = m_label;

            popup.Width = AssociatedObject.ActualWidth;
            m_seperator.Width = AssociatedObject.ActualWidth;
            m_seperator.PlacementTarget = AssociatedObject;
            popup.PlacementTarget = AssociatedObject;
            if ( !popup.IsOpen )
                popup.IsOpen = true;
            Size size = new Size(popup.ActualWidth, popup.ActualHeight);
            // Half the label height, e.g. 12 for a 24-pixel row. It centres the floating label on
            // the pointer and offsets the hit test below.
            int height = ( int )m_label.ActualHeight / 2;
            popup.PlacementRectangle = new Rect(
            new Point(0, currentposition.Y - height),  // * This is for *  left/top of the rectangle
            size);                                     // * This is for *  width/height of the rectangle
            // Hit-testing half a row below the pointer makes the insertion point switch rows at
            // each row's midpoint. With 24-pixel rows starting at 0, a pointer at Y = 40 tests Y =
            // 52 in the row spanning 48 to 72, so the separator sits at 40 - (40 - 48) - 4 = 44,
            // just above that row.
            var row_2 = AssociatedObject.InputHitTest(new Point(currentposition.X, currentposition.Y + height));
            if ( row_2 != null )
            {
                var dr = row_2 as DependencyObject;
                var end_row = Helpers.get_nearest_parent_with_type<DataGridRow>(dr);
                if (end_row != null )
                {
                    var position = e.GetPosition(end_row);
                    m_seperator.PlacementRectangle = new Rect(new Point(0, currentposition.Y - position.Y - 4),  // * This is for *  left/top of the rectangle
            new Size(size.Width, 3));
                    m_seperator.IsOpen = true;
                    // Pointing at any row other than the pressed one marks the drop as a real
                    // move.
                    if( end_row != find_row )
                        is_can_change = true;
                }
                else
                {
                    // The hit landed inside the grid but not on a row. The top 20 pixels map to
                    // the first row; anything else maps to the last row, with the line placed
                    // under it.
                    DataGridRow firstrow = get_first_row(currentposition);
                    if (firstrow == null )
                    {
                        firstrow = get_last_row();
                        if ( firstrow != find_row )
                            is_can_change = true;
                        var position = e.GetPosition(firstrow);
                        // Adding the row height moves the separator from the last row's top edge
                        // to its bottom edge, showing a drop after the end.
                        m_seperator.PlacementRectangle = new Rect(new Point(0, currentposition.Y - position.Y - 4 + firstrow.ActualHeight),  // * This is for *  left/top of the rectangle
           new Size(size.Width, 3));
                        m_seperator.IsOpen = true;
                        return;
                    }
                    if( firstrow != find_row )
                        is_can_change = true;
                    var position_1 = e.GetPosition(firstrow);
                    m_seperator.PlacementRectangle = new Rect(new Point(0, currentposition.Y - position_1.Y - 4),  // * This is for *  left/top of the rectangle
           new Size(size.Width, 3));
                    m_seperator.IsOpen = true;
                }
            }
            else
            {
                //鼠标在上下边缘
                if( currentposition.Y < 0 || currentposition.Y > AssociatedObject.ActualHeight )
                {
                    // Outside the grid vertically, both popups close; release then sees the
                    // separator closed and moves nothing.
                    m_seperator.IsOpen = false;
                    popup.IsOpen = false;
                    return;
                }

                // Nothing was hit but the pointer is inside the grid, so the same first-row or
                // last-row fallback applies.
                DataGridRow firstrow = get_first_row(currentposition);
                if ( firstrow == null )
                {
                    firstrow = get_last_row();
                    if ( firstrow != find_row )
                        is_can_change = true;
                    var position = e.GetPosition(firstrow);
                    m_seperator.PlacementRectangle = new Rect(new Point(0, currentposition.Y - position.Y - 4 + firstrow.ActualHeight),  // * This is for *  left/top of the rectangle
       new Size(size.Width, 3));
                    m_seperator.IsOpen = true;
                    return;
                }
                if ( firstrow != find_row )
                    is_can_change = true;
                var position_1 = e.GetPosition(firstrow);
                m_seperator.PlacementRectangle = new Rect(new Point(0, currentposition.Y - position_1.Y - 4),  // * This is for *  left/top of the rectangle
       new Size(size.Width, 3));
                m_seperator.IsOpen = true;
            }
            // Only the paths that place the line at a row's top reach this; the last-row branches
            // return before the cursor changes.
            AssociatedObject.Cursor = WeldalioCours.Hand;
        }

        /// <summary>
        /// True when the drop target differs from the pressed row. It is cleared on each new press,
        /// when the drop lands on the dragged security itself, and after the sort-order dialog.
        /// </summary>
        bool is_can_change;
        /// <summary>
        /// Ends the drag and, when allowed, applies the move. It resolves the drop row the same way
        /// mouse_move placed the separator, refuses moves under a non-default sort, and then picks
        /// the block-specific store to move before, after or to the end.
        /// </summary>
        void mouse_left_button_up( object sender, MouseButtonEventArgs e )
        {
            if ( !isDragging )
            {
                return;
            }
            _mouse_down = false;
            isDragging = false;
            if ( find_row != null )
                find_row.ReleaseMouseCapture();
            // A closed separator means the threshold was never passed or the pointer left the
            // grid, so the release acts as a plain click.
            if ( !m_seperator.IsOpen  )
            {
                AssociatedObject.Cursor = Cursors.Arrow;
                return;
            }
            object data_index = null;//这个index是最后放置上去那个元素的索引
            int height = ( int )m_label.ActualHeight / 2;
            AssociatedObject.Cursor = Cursors.Arrow;
            Point currentposition = e.GetPosition(AssociatedObject);
            // Uses the same half-row offset as mouse_move, so the row chosen matches where the
            // separator was drawn.
            var row = AssociatedObject.InputHitTest(new Point(currentposition.X, currentposition.Y + height));
            if (row == null && find_row != null )//往上拖到了DataGrid外部
            {
                // Retries one row height higher than the release point.
                row = AssociatedObject.InputHitTest( new Point( currentposition.X, currentposition.Y - find_row.ActualHeight ) );
            }
            // Set only when the drop falls back to the last row, meaning the security goes after
            // it rather than before it.
            bool last = false;
            if ( row != null )
            {
                var orginalsource = row as DependencyObject;
                // Drop-row resolution order: nearest parent row, then the first row if near the
                // top, then the last row.
                find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(orginalsource);
                if( find_row == null )
                {
                    find_row = get_first_row(currentposition);
                }
                if ( find_row == null )
                {
                    find_row = get_last_row();
                    last = true;
                }

                if ( find_row != null && find_row.DataContext != null )
                {
                    data_index = find_row.DataContext;
                }
            }
            if( data_index != null && is_can_change )
            {
                int index = (AssociatedObject.Items).IndexOf(data_index);
                if ( index >= 0  )
                {
                    // A drop index past the end of Securities yields BadSecurity, which later
                    // sends the dragged security to the end.
                    Security security = index < parent_module.Securities.Count ? (parent_module.Securities as List<Security>)[index] : Security.BadSecurity;
                    // The security just above the drop row. If it is the dragged one, moving
                    // before the drop row would leave the order unchanged; for example, dragging
                    // index 3 onto index 4.
                    Security before_sec = (index - 1) >= 0 && (index - 1) < parent_module.Securities.Count ? (parent_module.Securities as List<Security>)[index - 1] : Security.BadSecurity;
                    // Dropping onto the dragged security's own row is not a move.
                    if ( security.Equals( dragsecurity ) )
                    {
                        is_can_change = false;
                    }

                    SelfStockSortType sort_type = SelfStockManager.instance.sort_type;
                    // Either a quote field sort or the CurrentSort mode counts as a non-default
                    // order, in which moves are refused.
                    if ( parent_module.sort_field != QuoteFields.zero || sort_type == SelfStockSortType.CurrentSort )
                    {
                        if (is_can_change && !before_sec.Equals( dragsecurity ))
                        {
                            // Both popups close first so they do not float over the modal dialog;
                            // ShowDialog blocks until the dialog is dismissed, and the move is
                            // then cancelled.
                            popup.IsOpen = false;
                            m_seperator.IsOpen = false;
                           MessageBoxControl frameworkElement = new MessageBoxControl("仅默认排序可改变顺序", message_box_button_type.message_box_confirm);
                            WeldalioWindow window = new WeldalioWindow(false, false)
                            {
                                Content = frameworkElement,
                                Width = 310,
                                Height = 170,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            };
                            WeldalioWindow module_window = window;

                            module_window.Focus();
                            module_window.Owner = WeldalioWindow.GetParentWindow(AssociatedObject);
                            module_window.ShowInTaskbar = false;
                            module_window.Loaded += (sender1, e1) =>
                            {
                                module_window.SetTitleContent("自选股");
                                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                            };
                            module_window.ShowDialog();
                            is_can_change = false;
                        }
                    }

                    //Sort order is "SelfStock"
                    if( is_can_change && parent_module.sort_field == QuoteFields.zero && sort_type != SelfStockSortType.CurrentSort )
                    {
                        // With both securities valid, the dragged one is moved relative to the
                        // drop target, before it or after it when the drop fell back to the last
                        // row.
                        if ( !Security.IsNullOrBad(dragsecurity) && !Security.IsNullOrBad(security) )
                        {
                            if ( last )
                            {
                                if ( parent_module._block.Equals( Blocks.my_favourite ) )
                                {
                                    // For this block the dragged security is removed first and
                                    // then inserted after the target.
                                    NewProtocol.SelfStock.Remove( dragsecurity );
                                    NewProtocol.SelfStock.MoveSecuritiesAfter( security, new Security[] { dragsecurity } );
                                }
                                else if( parent_module._block.Equals( Blocks.LocalStrategy ) )
                                {
                                    ( LocalStrategyManager.Instanse as IStrategyDragSetable ).MoveSecurityAfter( security, dragsecurity );
                                }
                                else
                                {
                                    // Block stock changes are followed by SaveDoc to persist the
                                    // new order.
                                    BlockStockManager.current.MoveSecurityAfter( parent_module._block.id, security, dragsecurity );
                                    NewProtocol.BlockStock.SaveDoc();
                                }
                            }
                            else
                            {
                                if ( parent_module._block.Equals( Blocks.my_favourite ) )
                                {
                                    NewProtocol.SelfStock.MoveSecuritiesBefore( security, new Security[] { dragsecurity } );
                                }
                                else if( parent_module._block.Equals( Blocks.LocalStrategy ) )
                                {
                                    ( LocalStrategyManager.Instanse as IStrategyDragSetable ).MoveSecurityBefore( security, dragsecurity );
                                    
                                }
                                else
                                {
                                    BlockStockManager.current.MoveSecurityBefore( parent_module._block.id, security, dragsecurity );
                                    NewProtocol.BlockStock.SaveDoc();
                                }
                            }
                            // Records the dragged security on the widget as followcode before
                            // request_securites reloads the list.
                            parent_module.followcode = dragsecurity;
                            parent_module.request_securites();
                        }
                        else if( Security.IsNullOrBad(security) && !Security.IsNullOrBad(dragsecurity) )
                        {
                            // The drop target lies past the end of the list, so the dragged
                            // security is moved to the end of its block.
                            var seels = new List<Security>();
                            seels.Add( dragsecurity );
                            if( parent_module._block.Equals( Blocks.my_favourite ) )
                            {
                                NewProtocol.SelfStock.MoveSecuritiesToEnd( seels );
                            }
                            else if( parent_module._block.Equals( Blocks.LocalStrategy ) )
                            {
                                ( LocalStrategyManager.Instanse as IStrategyDragSetable ).MoveSecurityToEnd( (System.Collections.Generic.ICollection<Security>)seels );
                            }
                            else
                            {
                                BlockStockManager.current.ChangeSecuritiesToDown( parent_module._block.id, seels );
                            }
                            parent_module.request_securites();
                        }
                    }
                }
            }
            // Clearing these ends the drag's hold on the row and item, so the next press starts
            // fresh.
            if (find_row != null )
            {
                find_row = null;
                draggedItem = null;
            }
            // Both popups close and focus returns to the grid, whichever path the release took.
            popup.IsOpen = false;
            m_seperator.IsOpen = false;
            if ( AssociatedObject != null )
                AssociatedObject.Focus();
        }
    }
}
