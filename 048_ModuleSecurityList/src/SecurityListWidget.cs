/*
 * Shows a scrollable list of securities from the current block (favourites, recently visited, a
 * user block, or a list handed over by another widget) with a fixed pool of reusable brief rows.
 * When the size changes, a timer works out how many 54-pixel rows fit and rebuilds the pool. Each
 * refresh then fills the rows from _list starting at base_info.visible_begin and asks for realtime
 * quotes for the securities on screen. A custom scroll bar bound to a scroll_bar_manager, the
 * mouse wheel and the arrow and page keys all move visible_begin. Selecting a row broadcasts a
 * keyboard_elf_result_cast, and OnkeyboardHandle takes casts from other widgets to follow their
 * security, list and sort.
 */
using Blocks = Weldalio.DataModel.Business.Blocks;
using Block = Weldalio.Core.Block;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
using Weldalio.Core.Extension;
using System.Windows.Documents;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.UI.Controls;
using Theme = Weldalio.UI.Theme;

namespace Module.SecurityList
{
    /// <summary>
    /// 股票列表
    /// </summary>
    public class SecurityListWidget : Widget, ISecurityCastable, IBlockSettable, IDefaultSet, IkeyboardHandle, ILinkSecuritySettable
    {
        /// <summary>
        /// Nominal row height in pixels, used to work out how many rows fit. For example, a list
        /// 300 high leaves 285 usable pixels, which gives 5 rows of 54 with 15 pixels left over.
        /// </summary>
        const double listboxitem_height = 54;
        /// <summary>
        /// Base height of a row, set by updatelayout_rows before create_items runs. The rows are
        /// sized from it, so it has to be set before the rows are built.
        /// </summary>
        double item_height;
        /// <summary>
        /// Pixels left over after the whole rows fit. create_items and updatelayout_rows spread
        /// them over the rows one pixel at a time.
        /// </summary>
        public double more_height = 0;
        /// <summary>
        /// Pending list request. request_securities cancels and clears it before it rebuilds the
        /// view.
        /// </summary>
        private Requestor security_list_requestor;
        /// <summary>
        /// Exposed through ILinkSecuritySettable and sent with each cast that go_to_selecurity
        /// makes.
        /// </summary>
        private Security link_security;
        /// <summary>
        /// The security that should stay selected while rows are refilled. update_list_stock and
        /// update_select_stock match rows against it, and BadSecurity means no security is
        /// remembered.
        /// </summary>
        private Security page_security;
        /// <summary>
        /// Cached source list for the recent and user-block views, also sent with outgoing casts.
        /// Setting it to null while the block is my_recent makes the next request reload from
        /// UserConfig.
        /// </summary>
        private List<Security> _local_securities;
        /// <summary>
        /// The outstanding realtime quote request. request_commit_real_time cancels it and replaces
        /// it on every call.
        /// </summary>
        public Requestor ListRealTimeRequestor;
        /// <summary>
        /// The last security passed to cast_security.
        /// </summary>
        private Security _security;
        /// <summary>
        /// The full ordered list being paged. Row i shows _list[visible_begin + i].
        /// </summary>
        private List<Security> _list;
        /// <summary>
        /// A cast that arrived before any rows existed (visible_count was 0). updatelayout_rows
        /// replays it once it knows the page count.
        /// </summary>
        private KeyboardElfResultCastArgs handleKeyArgs;
        /// <summary>
        /// Pushes the security to each ISecuritySettable under ParentLayout that is also IGroupable
        /// and in the same CastGroup. The widget itself is skipped, and so are settables that are
        /// not IGroupable.
        /// </summary>
        public void cast_security(Security security)
        {
            _security = security;
            foreach (var securitysettable in Helpers.find_logic_children<ISecuritySettable>(ParentLayout))
            {
                if (securitysettable is IGroupable)
                {
                    IGroupable i = securitysettable as IGroupable;
                    if (i.CastGroup == CastGroup && i != this)
                    {
                        securitysettable.Security = security;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the single-argument overload, but any settable found in un_set (compared with
        /// ==) keeps its current security.
        /// </summary>
        public void cast_security(Security security, List<ISecuritySettable> un_set)
        {
            _security = security;
            foreach (var securitysettable in Helpers.find_logic_children<ISecuritySettable>(ParentLayout))
            {
                if (securitysettable is IGroupable)
                {
                    IGroupable i = securitysettable as IGroupable;
                    if (i.CastGroup == CastGroup && i != this && !un_set.Any(item => item == securitysettable))
                    {
                        securitysettable.Security = security;
                    }
                }
            }
        }

        /// <summary>
        /// Paging state: measured height and width, visible_begin, visible_count and total_count.
        /// The scroll and refill logic reads and writes all of these.
        /// </summary>
        public security_list_base_infomation base_info = new security_list_base_infomation();
        /// <summary>
        /// DataContext of vertical_bar. Its properties are bound in init_bar, so writing them moves
        /// the bar, and dragging the thumb writes scroll_value back through the TwoWay binding.
        /// </summary>
        public scroll_bar_manager manager = new scroll_bar_manager();
        /// <summary>
        /// The only scrolling control. The list box's own scroll bars are turned off, so this bar
        /// drives paging.
        /// </summary>
        private ScrollBar vertical_bar = new ScrollBar();
        /// <summary>
        /// Holds exactly the row pool built by create_items. Each item is a ListBoxItem whose
        /// Content is a brief widget.
        /// </summary>
        private ListBox _brief_list_box = new ListBox();
        private MenuItem StockBlockMenu = new MenuItem();
        /// <summary>
        /// Merged into the current selection when securities are added to a block, and cleared
        /// after every such use.
        /// </summary>
        private HashSet<Security> MultiSelectSecurities = new HashSet<Security>();
        /// <summary>
        /// Tells request_securities which row to select after a refill: first or last after
        /// keyboard paging. Only the user-block and cast-list branch acts on first and last.
        /// </summary>
        enum selected_mode {
            normal,
            first,
            last,
        }

        #region 视口检测刷新

        /// <summary>
        /// 视口检测刷新定时器
        /// </summary>
        private readonly DispatcherTimer updatelayout_rows_timer = new DispatcherTimer(DispatcherPriority.Send);
        #endregion
        /// <summary>
        /// Compared with the order in incoming casts. A difference forces a refill.
        /// </summary>
        private sort_order list_sort_order = sort_order.descending;
        /// <summary>
        /// Field the cast list is sorted by. QuoteField.zero means no sort, and for favourites zero
        /// also makes every request reload the list.
        /// </summary>
        private Field sort_id = QuoteField.zero;
        public SecurityListWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // Short first interval so the first layout pass runs soon after sizing.
            // updatelayout_rows raises it to 300 ms after a successful pass.
            updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            updatelayout_rows_timer.Tick += new EventHandler(updatelayout_rows);

            // With the inner ScrollViewer turned off, the list never scrolls by itself, so the
            // rows always match visible_begin.
            _brief_list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            _brief_list_box.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            // Broadcasts only while visible, so refills of a hidden list send no casts.
            this._brief_list_box.SelectionChanged += (sender, e) =>
            {
                if (_brief_list_box.IsVisible)
                {
                    go_to_selecurity();
                }
            };
            
            // Records the new size and starts the timer, which puts off the row rebuild to
            // updatelayout_rows.
            _brief_list_box.SizeChanged += (sender, e) =>
            {
                this.base_info.height = e.NewSize.Height;
                this.base_info.width = e.NewSize.Width;
                // When the window is maximized the interval goes back to 10 ms so the rows are
                // rebuilt quickly. Otherwise whatever interval was last set is kept.
                if (this.ParentWindow.WindowState == WindowState.Maximized)
                {
                    this.updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                }
                this.updatelayout_rows_timer.Start();
            };
            this.PreviewMouseWheel += (sender, e) => {
                on_preview_mouse_wheel(sender, e);
            };
            // Refreshes only while the recent block is shown.
            UserConfig.Current.recent_changed += (sender, e) =>
            {
                if(_block == Blocks.my_recent) {
                    request_securities();
                }
            };
            // Marks that focus and selection came from this list.
            _brief_list_box.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                FocusState.is_form_list = true;
            };

            // The context menu holds delete-favourite, add-favourite and the block submenu.
            // ContextMenuOpening shows only one of the two favourite items.
            ContextMenu = new ContextMenu();
            MenuItem miDelete = new MenuItem();
            StockBlockMenu.Header = "加入板块股";
            InitSockBlockItems();
            // Fills the first MaxCount placeholder items with the current blocks, storing each
            // block in Tag, and collapses the unused ones. With MaxCount 10 and 3 blocks, items 0
            // to 2 are shown and items 3 to 9 are hidden. The separator sits at Count-2, just
            // before "新建板块", and is hidden when there are no blocks.
            StockBlockMenu.SubmenuOpened += (sender, e) => {
                int id = 0;
                foreach (var block in BlockStockManager.current.GetBlockList())
                {
                    if(id >= BlockStockManager.current.MaxCount) {
                        break;
                    }
                    // Relies on items 0 to MaxCount-1 being the MenuItems that InitSockBlockItems
                    // created.
                    var item = StockBlockMenu.Items[id] as MenuItem;
                    item.Visibility = Visibility.Visible;
                    item.Header = block.name;
                    item.Tag = block;
                    id++;
                }
                var line = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
                if(line != null) {
                    if(id == 0) {
                        line.Visibility = Visibility.Collapsed;
                    } else {
                        line.Visibility = Visibility.Visible;
                    }
                }
                for(; id < BlockStockManager.current.MaxCount; ++id) {
                    (StockBlockMenu.Items[id] as MenuItem).Visibility = Visibility.Collapsed;
                }
            };
            miDelete.Header = "删除自选股";
            ContextMenu.Items.Add(miDelete);
            // Removes the selected row's security from the favourites, but only when it is not
            // IsBad.
            miDelete.Click += (ss, ee) =>
            {
                Security security = get_selected_security();
                if (!security.IsBad)
                {
                    DataService.Current.Provider.selfstock.remove(security);
                }
            };

            MenuItem miAdd = new MenuItem { Header = "加入自选股" };
            ContextMenu.Items.Add(miAdd);
            // Adds the selected row's security to the favourites.
            miAdd.Click += (s3, e3) =>
            {
                Security security = get_selected_security();
                DataService.Current.Provider.selfstock.add(security);
            };
            ContextMenu.Items.Add(StockBlockMenu);
            // Checks whether the selection is already a favourite and shows delete or add to
            // match.
            this.ContextMenuOpening += (sender1, e1) =>
            {
                Security security = get_selected_security();
                if (DataService.Current.Provider.selfstock.contains(security))
                {
                    miDelete.Visibility = Visibility.Visible;
                    miAdd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    miDelete.Visibility = Visibility.Collapsed;
                    miAdd.Visibility = Visibility.Visible;
                }
            };
            // Marks the right click as coming from the list.
            this._brief_list_box.PreviewMouseRightButtonDown += (s2, e2) =>
            {
                FocusState.is_form_list = true;
                Security security = get_selected_security();
                if (e2.OriginalSource is Border)
                {
                    FocusState.is_form_list = true;
                }
            };
        }

        /// <summary>
        /// Builds the submenu layout that SubmenuOpened depends on: MaxCount empty MenuItems, then
        /// a separator, then "新建板块". Changing this order moves the separator away from index
        /// Count-2.
        /// </summary>
        private void InitSockBlockItems() {
            for(int i = 0; i < BlockStockManager.current.MaxCount; i++) {
                var item = new MenuItem();
                StockBlockMenu.Items.Add(item);
                // Reads the target block from the Tag filled in during SubmenuOpened and adds the
                // chosen securities to it.
                item.Click += (sender, e) => {
                    BlockStockItem stock = (sender as MenuItem).Tag as BlockStockItem;

                    BlockStockManager.current.AddSecurityToBlock(stock.id, GetSelectedSecuritiesWithMuitlSelect());
                };
            }

            var separator = new Separator{Height = 1, Margin = new Thickness(0, 2, 0, 2)};
            separator.SetBackgroundKey("Brush.Border");
            StockBlockMenu.Items.Add(separator);

            var menuitem = new MenuItem { Header = "新建板块" };
            menuitem.Click += new RoutedEventHandler(CreateNewBlock);
            StockBlockMenu.Items.Add(menuitem);
        }

        /// <summary>
        /// Returns just the selected security, or the selection merged into MultiSelectSecurities
        /// when that set is not empty. Being a HashSet, the merge drops duplicates. The set is
        /// cleared in both cases.
        /// </summary>
        private List<Security> GetSelectedSecuritiesWithMuitlSelect() {
            var securities = get_selected_securities();
            if(MultiSelectSecurities.Count!=0) {
                foreach(var security in securities) {
                    MultiSelectSecurities.Add(security);
                }
                securities = MultiSelectSecurities.ToList<Security>();
            }

            MultiSelectSecurities.Clear();
            return securities;
        }

        /// <summary>
        /// A one-element list. When nothing is selected it holds default(Security).
        /// </summary>
        private List<Security> get_selected_securities() {
            var security = get_selected_security();
            var array = new List<Security>();
            array.Add(security);
            return array;
        }

        /// <summary>
        /// Refuses to create a block once the count reaches MaxCount, because the submenu has only
        /// MaxCount slots. A block returned by the dialog is registered only if it is not IsBad.
        /// </summary>
        private void CreateNewBlock(object sender, RoutedEventArgs e) {
            if(BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount) {
                Helpers.ShowMaxBlockTip(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                return;
            }
            var block = Helpers.ShowCreateNewBlockWindow(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            if(!block.IsBad) {
                BlockStockManager.current.AddBlock(block.name, block.id);
            }
        }

        public static Brush macro_brush = QuickBrushes.DataMacro;
        /// <summary>
        /// Starts on the favourites block.
        /// </summary>
        Block _block = Blocks.my_favourite;
        /// <summary>
        /// Acts only when the block really changes. Switching to my_recent drops the cache so the
        /// next request reads the recent list fresh, and any switch triggers a refresh.
        /// </summary>
        public Block block
        {
            get { return _block; }
            set
            {
                if (_block != value)
                {
                    _block = value;
                    if (_block == Blocks.my_recent)
                    {
                        this._local_securities = null;
                    }
                    request_securities();
                }
            }
        }

        /// <summary>
        /// Always reports true, and the setter does nothing.
        /// </summary>
        public bool is_sort_default_header
        {
            get { return true; }
            set { }
        }

        public Security security
        {
            get { return _security; }
        }

        Security ISecurityCastable.Security => security;

        Security ILinkSecuritySettable.link_security
        {
            get { return link_security; }
            set { link_security = value; }
        }

        /// <summary>
        /// Sends the selected security to each ISetFunctionSearchSecurity in the main window. If
        /// the security is not IsBad, it remembers it as page_security and runs
        /// keyboard_elf_result_cast. The cast index is the absolute list position: row 2 with
        /// visible_begin 40 gives 42. Setting source to this makes this widget's own
        /// OnkeyboardHandle ignore the echo.
        /// </summary>
        private void go_to_selecurity()
        {
            Security current_security = get_selected_security();

            foreach (var settable in Helpers.find_visual_children<ISetFunctionSearchSecurity>(Application.Current.MainWindow))
            {
                settable.SetSecurity(get_selected_security());
            }
            if (!current_security.IsBad)
            {
                page_security = current_security;
                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs
                {
                    new_security = current_security,
                    block = _block,
                    index = this._brief_list_box.SelectedIndex + this.base_info.visible_begin,
                    order = list_sort_order,
                    sort_id = sort_id,
                    link_security = link_security,
                    from_type = where_from_type.respond_keyboard,
                    source = this,
                    securities = _local_securities
                };
                var cmd = (ConsoleCommand)Weldalio.Sdk.ConsoleCommands.keyboard_elf_result_cast;
                cmd.command.Execute(e, ParentWindow);
            }
        }

        /// <summary>
        /// Negative Delta pages down by 3 rows, positive pages up by 3, stopping at 0. Each move is
        /// followed by a refill.
        /// </summary>
        public void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.Next : Key.Prior;
            if (key == Key.Prior)
            {
                set__scrollbar_value(Math.Max(0, this.base_info.visible_begin -3));
                this.request_securities();
            }
            else if (key == Key.Next)
            {
                int total = this.base_info.total_count ;
                // Stops scrolling once the last item is on screen. With total 20 and 5 rows, begin
                // 15 gives 20 > 19 and stops, while begin 14 gives 19, which is not > 19, so it
                // moves to 17. Rows then show items 17 to 19 and the two unused rows are
                // collapsed.
                if (this.base_info.visible_begin + this.base_info.visible_count > total - 1)
                {
                    e.Handled = true;
                    return;
                }
                set__scrollbar_value(Math.Max(0, this.base_info.visible_begin + 3));
                this.request_securities();
            }
            e.Handled = true;

        }

        /// <summary>
        /// Binds the bar's visibility, value, viewport size and maximum to manager. ValueChanged
        /// turns the thumb position into visible_begin and refreshes only when the integer part
        /// changes.
        /// </summary>
        private void init_bar()
        {
            vertical_bar.BorderThickness = new Thickness(1);
            vertical_bar.DataContext = manager;
            vertical_bar.Orientation = Orientation.Vertical;
            vertical_bar.SmallChange = 1.0d;

            var m_visible = new Binding("m_visible");
            vertical_bar.SetBinding(ScrollBar.VisibilityProperty, m_visible);
            var scroll_v = new Binding("scroll_value") { Mode = BindingMode.TwoWay };
            vertical_bar.SetBinding(ScrollBar.ValueProperty, scroll_v);
            var view_port_siz = new Binding("portview_size");
            vertical_bar.SetBinding(ScrollBar.ViewportSizeProperty, view_port_siz);
            var max_v = new Binding("max_value");
            vertical_bar.SetBinding(ScrollBar.MaximumProperty, max_v);

            vertical_bar.LayoutUpdated += OnLayoutUpdated;
            vertical_bar.ValueChanged += (sender, e) =>
            {
                if (base_info.visible_begin != (int)vertical_bar.Value)
                {
                    base_info.visible_begin = (int)vertical_bar.Value;
                    request_securities();
                }
            };
        }
        /// <summary>
        /// Removes itself from LayoutUpdated once the bar's template has a Track with a Thumb and
        /// either repeat button.
        /// </summary>
        private void OnLayoutUpdated(object o, EventArgs e)
        {
            if (vertical_bar.Track != null && vertical_bar.Track.Thumb != null)
            {
                if (vertical_bar.Track.IncreaseRepeatButton != null)
                {
                    vertical_bar.LayoutUpdated -= OnLayoutUpdated;
                }
                if (vertical_bar.Track.DecreaseRepeatButton != null)
                {
                    vertical_bar.LayoutUpdated -= OnLayoutUpdated;
                }
            }
        }
        #region 视口检测刷新
        /// <summary>
        /// Timer handler that rebuilds the row pool to fit the height (minus 15 pixels). A height
        /// of zero or less returns with the timer still running, so the next tick tries again. If
        /// the row count is unchanged, it only resizes the rows. Otherwise it sets the viewport,
        /// recreates the rows, replays a deferred cast and refreshes.
        /// </summary>
        public void updatelayout_rows(object o, EventArgs e)
        {

            //控件高度 
            double _height = this.base_info.height - 15;
            double _width = this.base_info.width;
            if (_height <= 0)
            {
                return;
            }

            // Stops the timer so the rebuild runs once per burst of size changes, and slows later
            // runs to 300 ms.
            this.updatelayout_rows_timer.Stop();
            this.updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);

            double standard_item_height = listboxitem_height;

            // Whole rows only. For a usable height of 285 this gives 5 rows and more_height 15.
            int page_count = (int)(_height / standard_item_height);
            //多余的项的高度
            more_height = _height - page_count * standard_item_height;

            item_height = 0;

            item_height = standard_item_height;
            int page_count2 = page_count;
            // Same number of rows: only heights and widths are adjusted. With 17 spare pixels over
            // 5 rows, item_h is 3 and the remainder is 2, so the first two rows get 54-1+3+1 = 57
            // and the rest get 56.
            if (page_count2 == this._brief_list_box.Items.Count)
            {
                int more_h = (int)more_height;
                int item_h = more_h / page_count2;
                int more_temp = more_h % page_count2;
                foreach (var _item in this._brief_list_box.Items)
                {
                    (((_item as ListBoxItem).Content) as Widget).Height = item_height- 1 + item_h + (more_temp-- >0?1:0);
                    (((_item as ListBoxItem).Content) as Widget).Width = this._brief_list_box.ActualWidth;

                }
                return;
            }

            // Must come before create_items and the refill, because update_list_stock and the
            // paging checks read visible_count.
            this.set_scrollbar_view_port_size(page_count2);

            //同步状态需要用到已知的page_count做预计算，设计思路如此。
            if (this.handleKeyArgs != null)
            {
                this.create_items(page_count2);
                this.OnkeyboardHandle(this, this.handleKeyArgs);
                this.handleKeyArgs = null;
                this.request_securities();
            }
            else
            {
                this.create_items(page_count2);
                this.request_securities();
            }
        }
        #endregion

        /// <summary>
        /// 请求服务器，获取股票
        /// </summary>
        private void request_securities()
        {
            request_securities(selected_mode.normal);
        }

        /// <summary>
        /// Gathers the distinct non-bad securities shown by descendant ISecuritySettable rows and
        /// requests name, latest, code, rise and stop_brand for them, plus the sort field when it
        /// is not already one of these. It cancels any earlier request. The reply is converted to a
        /// dictionary and handed to each descendant ICommitRequest. It does nothing when hidden or
        /// when no row has a security.
        /// </summary>
        private void request_commit_real_time()
        {
            if (!IsVisible) return;

            List<Security> security_array = new List<Security>();
            foreach (var realtimePresent in Helpers.find_logic_children<ISecuritySettable>(this))
            {
                if (!realtimePresent.Security.IsBad && security_array.IndexOf(realtimePresent.Security) < 0)
                {
                    security_array.Add(realtimePresent.Security);
                }
            }
            if (security_array.Count <= 0)
            {
                return;
            }

            List<Field> quote_fields = new List<Field>() {
                QuoteField.security_name,
                QuoteField.latest,
                QuoteField.full_code,
                QuoteField.rise_percentage,
                QuoteField.stop_brand
            };
            // RealSortField returns zero for fields that are already in the base set, so no column
            // is requested twice.
            if (!RealSortField().Equals(QuoteField.zero))
            {
                quote_fields.Add(RealSortField());
            }
            var args = new RealtimeRequestArgs(security_array, quote_fields);


            if (ListRealTimeRequestor != null)
            {
                ListRealTimeRequestor.Cancel();
                ListRealTimeRequestor = null;
            }

            ListRealTimeRequestor = DataService.Current.Provider.SendRequest(args);
            ListRealTimeRequestor.DoneUI((req, data) =>
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
                var d = (data as RealtimeReplyData);
                foreach (var widget in Helpers.find_logic_children<ICommitRequest>(this))
                {
                    widget.OnCommitDataReady(d.data.ConvertToObjectDic());
                }
            });

        }
        /// <summary>
        /// Builds the view from the current block. It returns early when hidden or when the block
        /// is bad. Each branch then sets the scroll maximum to the list length, refills the rows
        /// and asks for quotes, in that order, because the refill reads total_count and the quote
        /// request reads the rows.
        /// </summary>
        private void request_securities(selected_mode mode)
        {
            if (security_list_requestor != null)
            {
                security_list_requestor.Cancel();
                security_list_requestor = null;
            }
            if (!IsVisible) return;
            if (_block == Blocks.bad) return;
            if (_block == Blocks.my_favourite)
            {
                // Favourites reload only when there is no sort or no list yet. The source depends
                // on SelfStockManager's sort_type. With a sort set and a list present, the current
                // list is kept.
                if (sort_id.Equals(QuoteField.zero) || _list == null)
                {
                    _list =SelfStockManager.instance.sort_type == SelfStockSortType.FavouriteManage? DataService.Current.Provider.selfstock.query():SelfStockManager.instance.query();
                    this._local_securities = _list;
                }
                this.set__scrollbar_maxvalue(_list.Count);
                this.update_list_stock();
                this.request_commit_real_time();
            }
            else if (_block == Blocks.my_recent) {
                // The recent list is read from UserConfig when the block switches to it. Later calls
                // reuse the cached list, so recent_changed does not pull in new entries once a list
                // is cached.
                if(this._local_securities == null) {
                    _list = Weldalio.Sdk.Internals.UserConfig.Current.securities;
                    this._local_securities = _list;
                } else {
                    _list = this._local_securities;
                }

                this.set__scrollbar_maxvalue(_list.Count);
                this.update_list_stock();
                this.request_commit_real_time();
            }
            else
            {
                // User blocks use the list cached by the last cast. Other blocks keep whatever
                // _list holds, and a null list ends the request.
                if (_block.isBlockStockId) {
                    _list = _local_securities;
                }

                if (_list == null)
                {
                    return;
                }
                this.set__scrollbar_maxvalue(_list.Count);
                this.update_list_stock();
                // After keyboard paging, selects the first or last row so the cursor stays at the
                // edge the user moved towards.
                if (mode == selected_mode.first)
                {
                    this._brief_list_box.SelectedIndex = 0;
                }
                else if (mode == selected_mode.last)
                {
                    this._brief_list_box.SelectedIndex = this._brief_list_box.Items.Count-1;
                }
                this.request_commit_real_time();
            }

        }

        /// <summary>
        /// Clears the list box and builds page_count brief rows with an empty security. Rows are
        /// spread to the height the same way as in updatelayout_rows, so item_height and
        /// more_height must be set first. Widths follow the list box's ActualWidth.
        /// </summary>
        private void create_items(int page_count)
        {
            this._brief_list_box.Items.Clear();
            if (page_count <= 0)
            {
                return;
            }
            Security security = default(Security);
            Thickness th = new Thickness(3, 0, 0, 0);

            int more_h = (int)more_height;
            int item_h = more_h / page_count;
            int more_temp = more_h % page_count;

            for (int i = 0; i < page_count; ++i)
            {
                Widget widget = make_brief(security);
                widget.Height = item_height- 1 + item_h + (more_temp-- > 0 ? 1 : 0);
                ListBoxItem listboxitem = new ListBoxItem
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                };
                // Uses the mouse-over brush for the selected background while the list is
                // inactive, so the selection stays visible after focus moves away.
                listboxitem.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("Item.MouseOver.Background");

                widget.Width = _brief_list_box.ActualWidth;
                listboxitem.Content = widget;
                listboxitem.Padding = th;
                listboxitem.BorderThickness = new Thickness(0, 0, 0, 1);
                _brief_list_box.Items.Add(listboxitem);
            }
        }

        /// <summary>
        /// Returns sort_id, or zero when sort_id is name, latest, full code, rise percentage or
        /// futures rise percentage. Callers use zero to mean no extra sort column.
        /// </summary>
        private Field RealSortField()
        {
            Field sort_real_id = sort_id;
            if (sort_real_id.Equals(QuoteField.security_name)
                || sort_real_id.Equals(QuoteField.latest)
                || sort_real_id.Equals(QuoteField.full_code)
                || sort_real_id.Equals(QuoteField.rise_percentage)
                || sort_real_id.Equals(QuoteField.futures_rise_percentage))
            {
                sort_real_id = QuoteField.zero;
            }
            return sort_real_id;
        }

        /// <summary>
        /// The six fields each brief row displays: the fixed quote fields plus the sort field from
        /// RealSortField, with QuoteField.zero in the second slot.
        /// </summary>
        private List<Field> RealTimeFields
        {
            get
            {
                List<Field> quote_fields = new List<Field>() {
                    QuoteField.security_name,
                    QuoteField.zero,
                    QuoteField.latest,
                    QuoteField.full_code,
                    RealSortField(),
                    QuoteField.rise_percentage,
                };
                return quote_fields;
            }
        }

        /// <summary>
        /// Creates one brief row from the SecurityBrief module with a 3-by-2 label layout. The row
        /// is flagged IsCommitRequest, which matches request_commit_real_time delivering quotes to
        /// ICommitRequest children. The label for the sort field takes its format and colour from
        /// FieldConvertors, and the colour falls back to FieldColor when the field has no entry.
        /// </summary>
        private Widget make_brief(Security security)
        {
            Widget _widget = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();

            _widget.IsLayoutBackgroundEnabled = false;
            if (_widget is ICommitRequest)
            {
                (_widget as ICommitRequest).IsCommitRequest = true;
            }
            (_widget as IShowStopBrandSettable).IsStopShow = true;

            SecurityFieldAndLayouts brief_field = new SecurityFieldAndLayouts();
            brief_field.IsShowPriceBackgroundFlash = true;
            Field sort_real_id = RealSortField();

            FieldValueColor sorted_value_color = FieldValueColor.FieldColor;
            FieldValueFormat sorted_value_format = FieldValueFormat.Latest;
            FieldConvertors.TextMap.TryGetValue(sort_real_id, out sorted_value_format);
            if (!FieldConvertors.ColorMap.TryGetValue(sort_real_id, out sorted_value_color))
            {
                sorted_value_color = FieldValueColor.FieldColor;
            }
            brief_field.Fields = RealTimeFields;
            brief_field.LabelLayout.column_count = 3;
            brief_field.LabelLayout.row_count = 2;


            LabelConfig sorted_label_config = null;
            // Margin-trading fields (ui_text containing "融资融券") are shown with the BigNumber
            // format instead of the mapped one.
            if (sort_real_id is IwencaiField && (sort_real_id as IwencaiField).ui_text.Contains("融资融券"))
            {
                sorted_label_config = new LabelConfig(60, 27, false, sorted_value_color, FieldValueFormat.BigNumber, HorizontalAlignment.Right, VerticalAlignment.Top, "FontSize.Normal") { is_show_tip = false, bold_font = true, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7 };
            }
            else
            {
                sorted_label_config = new LabelConfig(60, 27, false, sorted_value_color, sorted_value_format, HorizontalAlignment.Right, VerticalAlignment.Top, "FontSize.Normal") { is_show_tip = false, bold_font = true, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7 };
            }
            LabelConfig label_name = new LabelConfig(120, 27, false, FieldValueColor.FieldColor3, FieldValueFormat.Text, HorizontalAlignment.Left, VerticalAlignment.Bottom, "FontSize.Normal") { is_show_tip = true, bold_font = false, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7, margin_th = new Thickness(4, 0, 0, 0), IsSpan2Columns = true };
            brief_field.LabelLayout.label_configs = new List<LabelConfig>
                    {
                        label_name,
                        new LabelConfig(0, 27, false, FieldValueColor.FieldColor, FieldValueFormat.Text, HorizontalAlignment.Right, VerticalAlignment.Bottom, "FontSize.Normal") { is_show_tip = false, bold_font = false, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7 },
                        new LabelConfig(95, 27, false, FieldValueColor.Digit, FieldValueFormat.RisePercentage, HorizontalAlignment.Right, VerticalAlignment.Bottom, "FontSize.Normal") { is_show_tip = true, bold_font = false, is_tip_fixed = true, field_name_color = FieldValueColor.Gray7 },
                        new LabelConfig(60, 27, false, FieldValueColor.Gray7, FieldValueFormat.Text, HorizontalAlignment.Left, VerticalAlignment.Top, "FontSize.Normal") { is_show_tip = false, bold_font = false, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7, margin_th = new Thickness(4, 0, 0, 0) },
                        sorted_label_config,
                        new LabelConfig(95, 27, false, FieldValueColor.Digit1, FieldValueFormat.TotalVolume, HorizontalAlignment.Right, VerticalAlignment.Top, "FontSize.Normal") { is_show_tip = false, bold_font = false, is_tip_fixed = false, field_name_color = FieldValueColor.Gray7 },
                    };

            (_widget as IFieldLayoutsSettable).fields_and_layouts = brief_field;
            (_widget as ISecuritySettable).Security = security;
            return _widget;

        }

        /// <summary>
        /// Builds a one-label brief showing just the given field for the security. It returns null
        /// when the field is zero.
        /// </summary>
        private Widget make_tool_tip_brief(Security security, Field id)
        {
            if (id.Equals(QuoteField.zero))
            {
                return null;
            }
            Widget _widget = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            _widget.SetBackgroundKey("Data.axis_label");
            SecurityFieldAndLayouts brief_field = new SecurityFieldAndLayouts();
            FieldValueFormat value_format = FieldValueFormat.Latest;
            FieldConvertors.TextMap.TryGetValue(id, out value_format);
            brief_field.Fields = new List<Field>() {            
                id,
            };
            brief_field.LabelLayout.column_count = 1;
            brief_field.LabelLayout.row_count = 1;
            brief_field.LabelLayout.label_configs = new List<LabelConfig>
                    {
                        new LabelConfig(double.NaN, 22, true, FieldValueColor.Gray2, value_format, HorizontalAlignment.Left, VerticalAlignment.Top, "FontSize.Normal") { is_show_tip = false, bold_font = false, is_tip_fixed = false, field_name_color = FieldValueColor.Gray2 },
                    };
            (_widget as IFieldLayoutsSettable).fields_and_layouts = brief_field;
            (_widget as ISecuritySettable).Security = security;
            return _widget;
        }

        /// <summary>
        /// Two columns: the list stretches in the first and the scroll bar sizes to fit in the
        /// second.
        /// </summary>
        Grid grid = new Grid();
        /// <summary>
        /// Subscribes to favourite and block-content changes, puts the list and bar into the grid,
        /// sends page commands and keys to the paging handlers, and binds the bar.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            DataService.Current.Provider.selfstock.changed_ui += self_stock_changed_hander;
            // Handles changes only for the user block currently shown. Securities not already in
            // _list are appended, and the view refreshes only if something was added.
            BlockStockManager.current.RegistorBlockSecurities(e => {
                var evt = e as BlockSecuritiesChangedReplyData;
                if(_block.isBlockStockId && _block.id == evt.blockid) {
                    bool hasChange = false;
                    foreach(var security in evt.AddSecurities) {
                        if(_list.IndexOf(security) < 0) {
                            _list.Add(security);
                            hasChange = true;
                        }
                    }

                    if(hasChange) {
                        request_securities();
                    }
                }
            });
            WidgetLayout layout = new WidgetLayout();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Catches PageUp and PageDown on the bar before the default handling so paging moves
            // by a whole viewport.
            CommandManager.AddPreviewExecutedHandler(vertical_bar, (sender, e) => {
                excuted_page_down(sender, e);
            });
            grid.Children.Add(_brief_list_box);
            _brief_list_box.PreviewKeyDown += (sender, e) =>
            {
                on_preview_key_down(sender, e);
            };
            init_bar();
            IsVisibleChanged += (sender, e) =>
            {
                bool v = (bool)e.NewValue;
            };

            grid.Children.Add(vertical_bar);
            Grid.SetColumn(vertical_bar, 1);
            layout.Content = grid;
            return layout;
        }

        /// <summary>
        /// Applies favourite additions and deletions. In the favourites view, _list gets the new
        /// entries and loses the deleted ones. In other views, a refresh happens only when an
        /// affected security is in _list. Entries that do not parse, or a null _list, are ignored.
        /// </summary>
        private void self_stock_changed_hander(SelfStock sender, SelfStockSecuritiesDataPack args)
        {
            bool update = false;
            foreach (string s in args.AddSecurities)
            {
                Security stock = Security.FromString(s);
                if(!stock.IsBad && _list != null)
                {
                    if (_block.Equals(Blocks.my_favourite))
                    {
                        if (_list.IndexOf(stock) < 0)
                        {
                            _list.Add(stock);
                            update = true;
                        }
                    }
                    else if (_list.IndexOf(stock) >= 0)
                    {
                        update = true;
                    }
                }
            }
            foreach (string s in args.DelSecurities)
            {
                Security stock = Security.FromString(s);
                if(!stock.IsBad && _list != null)
                {
                    if (_block.Equals(Blocks.my_favourite))
                    {
                        // Marks an update even when the security was not in the list, so any
                        // deletion refreshes the favourites view.
                        _list?.Remove(stock);
                        update = true;
                    }
                    else if (_list.IndexOf(stock) >= 0)
                    {
                        update = true;
                    }
                }

            }
            if (update)
            {
                request_securities();
            }
        }

        /// <summary>
        /// On the first sizing (visible_count 0), a non-empty list shorter than the page is
        /// scrolled to the top. The viewport then becomes the row count.
        /// </summary>
        private void set_scrollbar_view_port_size(int size)
        {
            if (this.base_info.visible_count == 0 && this.base_info.total_count < size && this.base_info.total_count > 0)
            {
                this.set__scrollbar_value(0);
            }
            this.base_info.visible_count = size;
            this.manager.portview_size = size;
        }

        /// <summary>
        /// Sets the scroll range so the thumb stops on the last full page. With 50 items and 10
        /// rows the maximum is 40, and visible_begin 40 shows items 40 to 49. If everything fits,
        /// the bar is hidden. A list shorter than the page also jumps back to the top.
        /// </summary>
        private void set__scrollbar_maxvalue(int max)
        {
            if (max < this.base_info.visible_count)
            {
                this.set__scrollbar_value(0);
            }
            this.base_info.total_count = max;
            if (max <= this.base_info.visible_count)
            {
                this.manager.max_value = max;
                this.set_scroll_bar_visibility(false);
            }
            else
            {
                this.manager.max_value = Math.Max(0, max - this.base_info.visible_count);
                this.set_scroll_bar_visibility(true);
            }
        }

        /// <summary>
        /// Negative values are ignored. visible_begin is written before scroll_value, so a
        /// ValueChanged raised through the binding finds them equal and does not refresh. Callers
        /// refresh themselves.
        /// </summary>
        private void set__scrollbar_value(int value)
        {
            if (value < 0)
            {
                return;
            }
            this.base_info.visible_begin = value;
            this.manager.scroll_value = value;
        }

        private void set_scroll_bar_visibility(bool is_show)
        {
            if (is_show)
            {
                this.manager.m_visible = Visibility.Visible;
            }
            else
            {
                this.manager.m_visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Moves scroll_value by one viewport, clamped to between 0 and max_value, and marks the
        /// command handled. The bar's ValueChanged then updates visible_begin and refreshes.
        /// </summary>
        private void excuted_page_down(object o, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ScrollBar.PageDownCommand || (e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageDown"))
            {
                if (this.manager.portview_size != double.NaN)
                {
                    this.manager.scroll_value = Math.Min(this.manager.max_value, this.manager.scroll_value + this.manager.portview_size);
                    e.Handled = true;
                }
            }
            else if (e.Command == ScrollBar.PageUpCommand || (e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageUp"))
            {
                if (this.manager.portview_size != double.NaN)
                {
                    this.manager.scroll_value = Math.Max(0, this.manager.scroll_value - this.manager.portview_size);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Up and PageUp move the selection up inside the page, or scroll by one row at the top.
        /// Down and PageDown do the mirror image. Insert and Delete add or remove the selected
        /// security as a favourite.
        /// </summary>
        public void on_preview_key_down(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Up || e.Key == Key.Prior)
            {
                FocusState.is_form_list = true;
                if (this._brief_list_box.SelectedIndex != 0 && this._brief_list_box.SelectedIndex > 0)
                {
                    // In the favourites view, clearing page_security makes the next refill
                    // broadcast the newly selected row through go_to_selecurity.
                    if(_block == Blocks.my_favourite) {
                        page_security = Security.BadSecurity;
                    }

                    this._brief_list_box.SelectedIndex--;
                    e.Handled = true;
                }
                else if (this._brief_list_box.SelectedIndex == 0)
                {
                    // At the top row: scroll up one item, forget the remembered security and
                    // select the first row after the refill.
                    set__scrollbar_value(Math.Max(0, this.base_info.visible_begin - 1));
                    this.page_security = Security.BadSecurity;
                    this.request_securities(selected_mode.first);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down || e.Key == Key.Next)
            {
                FocusState.is_form_list = true;
                if (this._brief_list_box.SelectedIndex < this._brief_list_box.Items.Count - 1)
                {
                    if(_block == Blocks.my_favourite) {
                        page_security = Security.BadSecurity;
                    }

                    // Stops at the last list entry. With total 12, begin 10 and row 1 selected,
                    // 10+1 >= 11, so the cursor does not move onto an empty row.
                    if(this.base_info.visible_begin + this._brief_list_box.SelectedIndex >= this.base_info.total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }
                    this._brief_list_box.SelectedIndex++;
                    e.Handled = true;
                }
                else if (this._brief_list_box.SelectedIndex == this.base_info.visible_count - 1)
                {
                    int total = this.base_info.total_count;
                    if (this.base_info.visible_begin + this.base_info.visible_count > total - 1)
                    {
                        e.Handled = true;
                        return;
                    }
                    set__scrollbar_value(this.base_info.visible_begin + 1);
                    this.page_security = Security.BadSecurity;
                    this.request_securities(selected_mode.last);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Insert || e.Key == Key.Delete)
            {
                Security security = get_selected_security();
                if (!security.IsBad)
                {
                    if (e.Key == Key.Insert)
                    {
                        // A personal setting decides whether Insert puts the favourite at the top
                        // or appends it.
                        if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                        {
                            DataService.Current.Provider.selfstock.insert_at(0, security);
                        }
                        else
                        {
                            DataService.Current.Provider.selfstock.add(security);
                        }
                    }
                    else
                    {
                        DataService.Current.Provider.selfstock.remove(security);
                    }
                    request_securities();
                }

            }
        }

        /// <summary>
        /// Reads the security from the selected row's content. It returns default(Security) when
        /// nothing is selected or the content is not ISecuritySettable.
        /// </summary>
        private Security get_selected_security()
        {
            object sel = _brief_list_box.SelectedItem;
            if (sel == null)
            {
                return default(Security);
            }
            Security security = default(Security);
            if ((sel as ListBoxItem).Content is ISecuritySettable)
            {
                security = ((sel as ListBoxItem).Content as ISecuritySettable).Security;
            }
            return security;
        }
        /// <summary>
        /// 利用当前的显示范围来更新股票
        /// </summary>
        private void update_list_stock()
        {
            if (_list == null)
            {
                return;
            }
            int val = base_info.visible_begin;
            ListBoxItem sel_item = null;

            foreach (var item in this._brief_list_box.Items)
            {
                if (val < _list.Count)
                {
                    Security security = val >= 0 && val < _list.Count ? _list[val] : Security.BadSecurity;
                    ((item as ListBoxItem).Content as ISecuritySettable).Security = security;
                    (item as ListBoxItem).Visibility = Visibility.Visible;
                    if (!page_security.IsBad && page_security == security)
                    {
                        sel_item = item as ListBoxItem;
                    }
                }
                else
                {
                    (item as ListBoxItem).Visibility = Visibility.Collapsed;
                }
                val += 1;
            }
            if (_block == Blocks.my_favourite && page_security.IsBad)
            {
                go_to_selecurity();
            }
            else if (sel_item != null)
            {
                this._brief_list_box.SelectedItem = sel_item;
            }
            else
            {
                this._brief_list_box.UnselectAll();
            }
        }

        /// <summary> 
        /// 根据存储的page_security更新选中项，以此来让选中项随着视口更换或者股票显示区域更换而变化
        /// </summary>
        private void update_select_stock()
        {
            if (_list == null)
            {
                return;
            }
            if (page_security.IsBad)
            {
                return;
            }
            bool finded = false;
            foreach (var item in this._brief_list_box.Items)
            {
                ListBoxItem lbi = item as ListBoxItem;
                if (lbi.IsVisible)//无须检测不可见的
                {
                    Security security = (lbi.Content as ISecuritySettable).Security;
                    if (page_security == security)
                    {
                        this._brief_list_box.SelectedItem = lbi;
                        finded = true;
                        break;
                    }
                }
            }
            if (!finded)
            {
                _brief_list_box.UnselectAll();
            }
        }
        /// <summary>
        /// Starting the feed refreshes the list and its quotes.
        /// </summary>
        public override void StartDataFeed()
        {
            request_securities();
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }
        #region IDefaultSet
        /// <summary>
        /// Returns to descending order. If a sort was set, it clears the sort, rebuilds the rows
        /// without the sort column and refreshes, which for favourites reloads the list.
        /// </summary>
        public void ReSet()
        {
            list_sort_order = sort_order.descending;
            if (!this.sort_id.Equals(QuoteField.zero))
            {
                this.sort_id = QuoteField.zero;
                this.create_items(this.base_info.visible_count);
                this.request_securities();
            }
        }
        #endregion

        #region IkeyboardHandle
        /// <summary>
        /// Follows a cast from another widget and ignores casts from itself. A cast from the
        /// recent-visit bar empties the list and drops any non-favourite block. A cast arriving
        /// before rows exist is kept for updatelayout_rows. The cast's list is adopted only when
        /// both sides agree on favourites-or-not and the cast is not from kkline. Changes in total,
        /// order or sort then force a refill. Otherwise only the selection moves.
        /// </summary>
        public void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e)
        {
            Security stock = e.new_security;
            var arr = e as KeyboardElfResultCastArgs;
            if (arr != null)
            {
                if (Equals(arr.source, this))
                {
                    return;
                }
            }
            var _ka = e;
            //最近浏览的股票
            if (_ka.from_type == where_from_type.recent_visit_bar)
            {
                if (!_block.Equals(Blocks.my_favourite))
                {
                    _block = Blocks.bad;
                }
                this._list = new List<Security>();//最近浏览那栏不接受同步状态。
                return;
            }
            else if (this.base_info.visible_count <= 0)
            {
                // Deferred because paging and row creation need the page count, which is unknown
                // until the first layout pass.
                this.handleKeyArgs = e;
                return;
            }

            Block block = _ka.block;
            if (!block.Equals(Blocks.bad))
            {
                // A favourites view does not adopt a non-favourite list, and a non-favourite view
                // does not adopt a favourites list. Turning block to bad skips adoption and the
                // comparisons below.
                if (_block.Equals(Blocks.my_favourite) && !_ka.block.Equals(Blocks.my_favourite))
                {
                    block = Blocks.bad;
                }
                else if (!_block.Equals(Blocks.my_favourite) && _ka.block.Equals(Blocks.my_favourite))
                {
                    block = Blocks.bad;
                }
                else if (_ka.from_type == where_from_type.kkline)
                {
                    block = Blocks.bad;
                }
                else
                {
                    _list = _ka.securities;
                    _local_securities = _ka.securities;
                }
            }
            page_security = _ka.new_security;
            int index = _list != null ? _list.IndexOf(_ka.new_security) : -1;
            if (!_ka.new_security.IsBad)
            {
                bool updated = false;
                if (block != Blocks.bad && _ka.from_type != where_from_type.self_select)
                {
                    if (block.Equals(_block))
                    {
                        updated = true;
                    }
                    if (_ka.total_count != base_info.total_count)
                    {
                        updated = true;
                        this.set__scrollbar_maxvalue(_ka.total_count);
                    }
                    if (_ka.order != list_sort_order)
                    {
                        this.list_sort_order = _ka.order;
                        updated = true;
                    }

                    // A different sort field changes the row layout, so the rows are rebuilt. Rows
                    // are also built here when the pool is empty.
                    if (!_ka.sort_id.Equals(this.sort_id) || this._brief_list_box.Items.Count <= 0)
                    {
                        this.sort_id = _ka.sort_id;
                        updated = true;
                        this.create_items(this.base_info.visible_count);
                    }
                }
                index = _list != null ? _list.IndexOf(_ka.new_security) : -1;
                page_security = _ka.new_security;
                // Scrolls when the security lies outside the page. With begin 10, 5 rows and index
                // 17, the value becomes 17 and the rows show items 17 to 21 before quotes are
                // requested.
                if (updated ||
                    (
                        (index >= 0) && (index < base_info.visible_begin || index >= base_info.visible_begin + base_info.visible_count)
                    ))
                {
                    if (index >= 0)
                    {
                        if (index < base_info.visible_begin || index >= base_info.visible_begin + base_info.visible_count)
                        {
                            set__scrollbar_value(index);//需同步滚动条.触发滚动条滚动事件，自动更改
                        }
                    }
                    update_list_stock();
                    request_commit_real_time();
                }
                else
                {
                    update_select_stock();//没更新代表头已经置项好了。已经符合新的情形。
                }
            }
            if (!_ka.new_security.IsBad && _ka.new_security != page_security)
            {
                page_security = _ka.new_security;
                if (_list != null)
                {
                    if (_block.Equals(Blocks.my_recent))
                    {
                        int i = _list != null ? _list.IndexOf(_ka.new_security) : -1;
                        if (i >= 0)
                        {
                            if (i < base_info.visible_begin || i >= base_info.visible_begin + base_info.visible_count)
                            {
                                set__scrollbar_value(i);
                                update_list_stock();
                            }
                        }
                    }
                    update_select_stock();
                }
            }

        }
        #endregion
    }
}
