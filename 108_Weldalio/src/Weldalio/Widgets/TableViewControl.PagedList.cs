/*
 * Shows a long list of code items through a fixed set of reused ListBoxItem slots instead of one
 * item per entry. TotalData holds every item, and base_info tracks the first shown index, the slot
 * count and the total count. UpdateCurrentList copies the slice that starts at that first index
 * into the slots. A custom vertical bar is bound to scroll_bar_manager; dragging it, turning the
 * wheel and pressing the arrow keys each shift the window by one row and refresh the slots. The
 * page size is PageCount when it is set, or list height divided by ItemHeight when PageCount is
 * -1, so ItemHeight must be set before data arrives through AddItemsToListBox. Enter and
 * double-click raise OnEnterHappend with the selected item.
 */
using Weldalio.Widgets.NewElfKeyBoard;
using System;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Timer = System.Timers.Timer;
using System.Threading;

namespace Weldalio.Widgets
{
    public class TableViewControl : UserControl, Weldalio.ContextInterface.SecurityBaseContext.ParamSettable
    {
        private Grid MainDock = new Grid();
        /// <summary>
        /// Binding source for the vertical bar (see init_bar); writing its properties moves or
        /// resizes the bar.
        /// </summary>
        private scroll_bar_manager manager = new scroll_bar_manager() { max_value = 0 };
        private Weldalio.UI.Controls.NewScrollBar vertical_bar = new Weldalio.UI.Controls.NewScrollBar() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 1, 0) };
        public ListBox _brief_list_box = new ListBox() { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
        /// <summary>
        /// Holds visible_begin (the TotalData index shown in slot 0), visible_count (the number of
        /// slots) and total_count (the number of items).
        /// </summary>
        private security_list_base_infomation base_info = new security_list_base_infomation();
        /// <summary>
        /// -1 means the page size follows the list box height through the SizeChanged handler; any
        /// other value fixes it.
        /// </summary>
        private int _PageCount = -1;
        public StockFromWhereType ControlType { get; set; }
        public int PageCount
        {
            get { return _PageCount; }
            set
            {
                // A zero hides the whole control and leaves the stored page count as it was.
                if (value == 0)
                {
                    this.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    _PageCount = value;
                    set_scrollbar_view_port_size(_PageCount);
                }
            }
        }
        public double ItemHeight
        {
            get;
            set;
        }
        public bool IsShowVerticalBar
        {
            set
            {
                manager.m_visible = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private ResponseDataModel<Core.CodeListItem> TotalData = new ResponseDataModel<CodeListItem>();
        public event OnListBoxEnterHandler OnEnterHappend;
        public event OnKeyBoardGoLastHandler HasCheckedLast;
        public event OnKeyBoardGoLastHandler HasCheckedFirst;

        public TableViewControl()
        {
            this.SetDefaultFontConfig();
            this.FontFamily = new System.Windows.Media.FontFamily("Microsoft Yahei");
            // The list box's own scroll bars are disabled because scrolling here means refilling
            // the slots, not moving them.
            _brief_list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            _brief_list_box.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            init_bar();
            MainDock.Children.Add(_brief_list_box);
            MainDock.Children.Add(vertical_bar);
            // The bar shares the Grid cell with the list and sits on its right edge; the high
            // Z-index keeps it drawn above the list.
            Panel.SetZIndex(vertical_bar, 999);
            this.Content = MainDock;
            this.PreviewMouseWheel += (sender, e) =>
            {
                on_preview_mouse_wheel(sender, e);
            };
            _brief_list_box.SizeChanged += (sender, e) =>
            {
                if (PageCount == -1)
                {
                    // For example, a height of 300 with ItemHeight 30 gives 10 rows, and a height
                    // of 20 gives 0, which Math.Max raises to 1.
                    int items_per_page = (int)(e.NewSize.Height / ItemHeight);
                    set_scrollbar_view_port_size(Math.Max(1, items_per_page));
                }
            };
            _brief_list_box.PreviewKeyDown += (sender, e) =>
            {
                on_preview_key_down(sender, e);
            };
            this.GotFocus += TableViewControl_GotFocus;
            // Each show or hide resets the window to the top with the first slot selected.
            this.IsVisibleChanged += (sender, e) =>
            {
                _brief_list_box.SelectedIndex = 0;
                set__scrollbar_value(0);
                UpdateCurrentList();
            };
            _brief_list_box.MouseDoubleClick += (sender, e) =>
            {
                // The double-click only counts when the pointer is over the selected slot.
                if (_brief_list_box.SelectedItem == null || !(_brief_list_box.SelectedItem as ListBoxItem).IsMouseOver)
                    return;

                Core.CodeListItem val = ((_brief_list_box.SelectedItem as ListBoxItem).Content as NewKeyboardElfItem).code_item;
                OnEnterHappend?.Invoke(val);
                e.Handled = true;
            };
            ListBoxExtension.SetBackgroundKey(_brief_list_box, Weldalio.UI.BrushKeys.Transparent);
        }

        private void init_bar()
        {
            // Every binding below resolves against manager through this DataContext.
            this.vertical_bar.DataContext = manager;
            this.vertical_bar.Orientation = Orientation.Vertical;
            this.vertical_bar.SmallChange = 1;
            Binding vis = new Binding("m_visible");
            vertical_bar.SetBinding(ScrollBar.VisibilityProperty, vis);

            Binding binding = new Binding("scroll_value");
            // TwoWay, so dragging the thumb writes scroll_value back to manager, and setting
            // scroll_value in code moves the thumb.
            binding.Mode = BindingMode.TwoWay;
            vertical_bar.SetBinding(ScrollBar.ValueProperty, binding);
            binding = new Binding("portview_size");
            vertical_bar.SetBinding(ScrollBar.ViewportSizeProperty, binding);

            binding = new Binding("max_value");
            vertical_bar.SetBinding(ScrollBar.MaximumProperty, binding);
            vertical_bar.ValueChanged += (sender, e) =>
            {
                // This skips the refresh when the change came from set__scrollbar_value, which has
                // already stored visible_begin.
                if (base_info.visible_begin != (int)vertical_bar.Value)
                {
                    base_info.visible_begin = (int)vertical_bar.Value;
                    UpdateCurrentList();
                }
            };
        }
        private void set_scrollbar_view_port_size(int size)
        {
            // While no page size has been set yet and there are fewer items than the new size, the
            // window is reset to the top.
            if (base_info.visible_count == 0 && base_info.total_count < size && base_info.total_count > 0)
            {
                set__scrollbar_value(0);
            }
            base_info.visible_count = size;
            manager.portview_size = size;
        }
        private void set__scrollbar_value(int value)
        {
            // Negative values are ignored; callers clamp with Math.Max before calling.
            if (value >= 0)
            {
                base_info.visible_begin = value;
                manager.scroll_value = value;
            }
        }
        public void ScrollToTop()
        {
            set__scrollbar_value(0);
            UpdateCurrentList();
        }

        private void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel is mapped onto the PageUp and PageDown keys, but each notch still moves
            // the window by only one row.
            Key key = e.Delta < 0 ? Key.PageDown : Key.PageUp;
            if (key == Key.PageUp)
            {
                set__scrollbar_value(Math.Max(0, base_info.visible_begin - 1));
                UpdateCurrentList();
            }
            else if (key == Key.PageDown)
            {
                int count = base_info.total_count;
                // The window stops when its last slot reaches the last item. With 20 items and 10
                // slots, begin 9 gives 19, which is not above 19, so it moves to 10; at begin 10
                // it gives 20, which is above 19, so it stops.
                if (base_info.visible_begin + base_info.visible_count > count - 1)
                {
                    e.Handled = true;
                    return;
                }
                set__scrollbar_value(Math.Max(0, base_info.visible_begin + 1));
                UpdateCurrentList();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Slot i receives TotalData[visible_begin + i], and slots past total_count are collapsed.
        /// With 12 items, 10 slots and begin 5, slots 0 to 6 show items 5 to 11 and slots 7 to 9
        /// are hidden.
        /// </summary>
        private void UpdateCurrentList()
        {
            int begin_from = base_info.visible_begin;
            int map_begin_from = 0;
            foreach (object item in _brief_list_box.Items)
            {
                if (begin_from < base_info.total_count)
                {
                    CodeListItem code_item = (begin_from >= 0 && begin_from < TotalData.Count) ? TotalData.ToList()[begin_from] : null;
                    if (code_item == null)
                        return;
                    // A slot gets its item view the first time it is filled; after that only its
                    // code_item is replaced.
                    if ((item as ListBoxItem).Content == null)
                    {
                        NewKeyboardElfItem item1 = new NewKeyboardElfItem();
                        // The special tag is shown only when the page size comes from the list
                        // height.
                        item1.isShowSpecialtag = PageCount == -1;
                        item1.code_item = code_item;
                        (item as ListBoxItem).Content = item1;
                    }
                    else
                    {
                        ((item as ListBoxItem).Content as NewKeyboardElfItem).code_item = code_item;
                    }
                    map_begin_from++;
                    (item as ListBoxItem).Visibility = Visibility.Visible;
                }
                else
                {
                    (item as ListBoxItem).Visibility = Visibility.Collapsed;
                }
                begin_from++;
            }
            // The bar is shown only when there are more items than slots.
            vertical_bar.Visibility = base_info.visible_count < base_info.total_count ? Visibility.Visible : Visibility.Collapsed;
        }

        private void set_scrollbar_maxvalue(int max)
        {
            if (max < base_info.visible_count)
                set__scrollbar_value(0);
            base_info.total_count = max;
            // The bar's maximum is the last valid visible_begin. With 25 items and 10 slots it is
            // 15; with 8 items and 10 slots it is 8, and the window was reset to 0 just before.
            manager.max_value = max <= base_info.visible_count ? max : Math.Max(0, max - base_info.visible_count);
        }

        /// <summary>
        /// Searches the visual tree depth first and returns the first T that the predicate accepts,
        /// or null. A T that fails the predicate is skipped, and its children are not searched.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : Visual
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (!(child is T result))
                {
                    result = GetVisualChild(child, predicate);
                    if (result != null)
                    {
                        return result;
                    }

                    continue;
                }

                if (predicate(result))
                {
                    return result;
                }
            }

            return default(T)!;
        }

        private void TableViewControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (PageCount != -1)
            {
                // Clearing the selection first makes the assignment of 0 a real change even when
                // slot 0 was already selected.
                _brief_list_box.SelectedIndex = -1;
                _brief_list_box.SelectedIndex = 0;
            }
        }
        public void AddItemsToListBox(ResponseDataModel<Core.CodeListItem> data)
        {
            if (data == null)
                return;
            // A fixed page that holds all the data needs no bar.
            if (PageCount != -1 && data.Count <= PageCount)
            {
                IsShowVerticalBar = false;
            }
            TotalData = data;
            // total_count is updated before the slots are built, so the UpdateCurrentList call
            // below works with the new count.
            set_scrollbar_maxvalue(TotalData.Count);
            if (_brief_list_box.Items.Count <= base_info.visible_count)
            {
                // Slots are only added, one per visible row up to visible_count, and each starts
                // collapsed until UpdateCurrentList fills it.
                for (int i = _brief_list_box.Items.Count; i < base_info.visible_count; i++)
                {
                    ListBoxItem item_ = new ListBoxItem()
                    {
                        MinHeight = ItemHeight,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        Visibility = Visibility.Collapsed,
                        Margin = new Thickness(0),
                        Padding = new Thickness(0),
                        BorderThickness = new Thickness(0)
                    };
                    _brief_list_box.Items.Add(item_);
                }
            }

            UpdateCurrentList();
            // The list starts with nothing selected after each load.
            _brief_list_box.SelectedIndex = -1;
        }
        public void on_preview_key_down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (PageCount != -1)
                {
                    var selIndex = _brief_list_box.SelectedItem;
                    if (selIndex != null)
                    {
                        var first = TotalData.First();
                        // Items are matched by code_display, so any selected item with the same
                        // display text as the first item also raises HasCheckedFirst.
                        if (first?.code_display == ((selIndex as ListBoxItem)?.Content as NewKeyboardElfItem).code_item.code_display)
                        {
                            HasCheckedFirst?.Invoke(ControlType);
                        }
                    }
                }

                // Inside the window, the selection moves up one slot.
                if (_brief_list_box.SelectedIndex != 0 && _brief_list_box.SelectedIndex > 0)
                {
                    _brief_list_box.SelectedIndex = _brief_list_box.SelectedIndex - 1;
                    e.Handled = true;
                }
                else if (_brief_list_box.SelectedIndex == 0)
                {
                    // On the top slot, the window shifts up one row and slot 0 is selected again;
                    // at begin 0 the window stays where it is.
                    _brief_list_box.SelectedIndex = -1;
                    set__scrollbar_value(Math.Max(0, base_info.visible_begin - 1));
                    UpdateCurrentList();
                    _brief_list_box.SelectedIndex = 0;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down)
            {
                if (PageCount != -1)
                {
                    var selIndex = _brief_list_box.SelectedItem;
                    if (selIndex != null)
                    {
                        var last = TotalData.Last();
                        if (last?.code_display == ((selIndex as ListBoxItem)?.Content as NewKeyboardElfItem).code_item.code_display)
                        {
                            HasCheckedLast?.Invoke(ControlType);
                        }
                    }
                }

                if (_brief_list_box.SelectedIndex < base_info.visible_count - 1)
                {
                    // This stops the selection before it passes the last item when the items do
                    // not fill the slots. With 4 items, begin 0 and slot 3 selected, 3 >= 3, so
                    // nothing moves.
                    if (base_info.visible_begin + _brief_list_box.SelectedIndex >= base_info.total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }
                    _brief_list_box.SelectedIndex = _brief_list_box.SelectedIndex + 1;
                    e.Handled = true;
                }
                else if (_brief_list_box.SelectedIndex == base_info.visible_count - 1)
                {
                    // This is the same end test as the wheel: with 20 items and 10 slots, begin 10
                    // on slot 9 gives 20 > 19, so the window stays.
                    if (base_info.visible_begin + base_info.visible_count > base_info.total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }
                    // On the bottom slot, the window shifts down one row while the selection stays
                    // on the last slot.
                    _brief_list_box.SelectedIndex = -1;
                    set__scrollbar_value(base_info.visible_begin + 1);
                    UpdateCurrentList();
                    _brief_list_box.SelectedIndex = base_info.visible_count - 1;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Enter)
            {
                // With nothing selected, the cast chain throws; the exception is caught, so Enter
                // then does nothing.
                try
                {
                    Core.CodeListItem val = ((_brief_list_box.SelectedItem as ListBoxItem).Content as NewKeyboardElfItem).code_item;
                    OnEnterHappend?.Invoke(val);
                    e.Handled = true;
                }
                catch { }
            }
        }

    }
}
