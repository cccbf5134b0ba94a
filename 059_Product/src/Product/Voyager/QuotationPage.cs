/*
 * Builds a quotation screen as a two-pane layout. The left pane is a tabbed container holding two
 * security-list widgets, plus live-show and watch tabs whose content is created on first
 * selection. The right pane is a `quotationlayout` whose current page supplies the chart module.
 * Keyboard, mouse-wheel and layout messages become chart page commands, period cycling, stepping
 * through securities, or a jump to the multi-stock page. `pre_args` holds the browsing context:
 * block, security list, index and sort. `go_to_next_security` and `handle_to_next_code` step
 * through that list. `goto_multi_stock_page` picks a security source by block and hands the result
 * to `VoyagerRiseSecuritiesEvent`, which raises events on the nearest `WeldalioWindow`.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    partial class QuotationPage : WidgetLayout
    {
        /// <summary>
        /// Split at construction into `Child_0`, which holds `LeftContainer`, and `Child_1`, which
        /// holds `main_layout`; it is also what the page shows as its `Content`.
        /// </summary>
        private RecursiveLayouter RootLayouter;
        private RecursiveLayouter left_layouter;
        private RecursiveLayouter middle_right_layouter;
        private TabItemAnimation FavouriteListTag;
        private TabItemAnimation WatchAssistTag;
        private TabItemAnimation LastListTag;
        private TabItemAnimation LiveShowTag;
        private Widget FavouriteListWidget;
        private Widget LastListWidget;
        /// <summary>
        /// Wraps the root layouter's grid; its current page supplies `ChartGridModule`, and its
        /// `PageChanged` message drives `bind_sub_page`.
        /// </summary>
        private quotationlayout main_layout;
        /// <summary>
        /// Backing field for the `security` property; `goto_multi_stock_page` reads it directly in
        /// its industry branch, while the other methods read the property.
        /// </summary>
        private Security _security;

        public F10WebPage m_f10_page;
        /// <summary>
        /// `AdjustRightBottomArea` indexes rows 3 and 4, so this grid needs at least five row
        /// definitions before that method runs; the initializer here only fixes the width at 265.
        /// </summary>
        private Grid tape_grid = new Grid() { Width = 265.0 };
        /// <summary>
        /// Holds the most recent sorted-list request from `goto_multi_stock_page`;
        /// `handle_to_next_code` cancels it and sets it to null, so a late reply cannot raise
        /// multi-stock events after the user has paged on.
        /// </summary>
        private Weldalio.Sdk.Requestor security_list_requestor;

        #region method

        /// <summary>
        /// Row 4 holds the sub grid and row 3 the tape. For JalsavanIndex markets row 3 always sizes to
        /// its content. Elsewhere row 3 gives up its space to a visible sub grid.
        /// </summary>
        private void AdjustRightBottomArea(bool IsSubGridVisible, Weldalio.Sdk.Security security)
        {
            // With the sub grid visible and a market other than JalsavanIndex, row 4 becomes 100*
            // and row 3 becomes 0, so the sub grid fills the space. For the Auto unit the numeric
            // 100 has no effect.
            tape_grid.RowDefinitions[4].Height = IsSubGridVisible ? new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star) : new System.Windows.GridLength(0);
            if (security.market.IsOneOf(Weldalio.Sdk.Markets.JalsavanIndex))
            {
                tape_grid.RowDefinitions[3].Height = new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Auto);          
            }
            else
            {
                tape_grid.RowDefinitions[3].Height = IsSubGridVisible ? new System.Windows.GridLength(0) : new System.Windows.GridLength(100.0, System.Windows.GridUnitType.Star);
            }
        }

        private WidgetContainer sub_security_grid_container = new WidgetContainer(true);
        private Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>();
        private TabItem MarketAnalysisTag = new TabItem();
        private bool first_visiable = true;
        /// <summary>
        /// Set to 2, 3 or 4 by Ctrl+4, Ctrl+9 and Ctrl+6. `VoyagerRiseSecuritiesEvent` sends it as
        /// both row and column count, so Ctrl+9 asks for a 3 by 3 grid.
        /// </summary>
        public int multi_stock_row_count = 2;
        private readonly releted_page stub_relative_label = new releted_page();
        private Weldalio.Sdk.Market[] enable_relative_quotation_tag_markets = new Weldalio.Sdk.Market[] { Weldalio.Sdk.Markets.ShanghaiStockA, Weldalio.Sdk.Markets.ShanghaiStockB, Weldalio.Sdk.Markets.ShenzhenStockA, Weldalio.Sdk.Markets.ShenzhenStockB };

        /// <summary>
        /// Wiring order matters here: the root layouter is divided before its children are read,
        /// `main_layout` is created on the root grid before page subscriptions, and `Content` is
        /// assigned last, once the tree is assembled.
        /// </summary>
        public QuotationPage()
        {

            PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);


            MouseWheel += HandleMouseWheel;
            KeyDown += HandleKeyDown;

            RootLayouter = MakeRootLayouter();

            // The first length is Auto and the second 100*. `Child_0` gets the 250-wide left
            // container and `Child_1` the quotation layout.
            RootLayouter.DivideToChilds(System.Windows.Controls.Dock.Left, System.Windows.GridLength.Auto, new GridLength(100, GridUnitType.Star));//宽100%
            middle_right_layouter = RootLayouter.Child_1;
            main_layout = new quotationlayout(RootLayouter.ActualGrid);
            middle_right_layouter.SetContent(main_layout);

            left_layouter = RootLayouter.Child_0;

            // Replaces the container created by the field initializer, so all handlers below
            // attach to this instance.
            LeftContainer = MakeLeftContainer();
            LeftContainer.Width = 250;
            left_layouter.SetContent(LeftContainer);

            ///---------------------- 匹配工具
            (ConsoleCommands.keyboard_elf_result_cast as Weldalio.Sdk.ConsoleCommand).command_binding.Executed += handled_keyboard_event;
            ///---------- 行情主体届面的事件
            LeftContainer.SelectionChanged += new SelectionChangedEventHandler((sender, e) =>
                {
                    // The recent-list tab makes `LastListWidget` the default castor. Any other
                    // tab, including live show and watch, makes the favourites widget the default.
                    // `go_to_next_security` and `goto_multi_stock_page` read
                    // `default_castor.security` when `pre_args` has no security yet.
                    if (LeftContainer.SelectedItem == LastListTag)
                    {
                        default_castor = LastListWidget as ISecurityCastable;

                        // `Hidden`, not `Collapsed`, so the hidden list keeps its layout space and
                        // the two lists can swap without the pane resizing.
                        LastListWidget.Visibility = Visibility.Visible;
                        FavouriteListWidget.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        default_castor = FavouriteListWidget as ISecurityCastable;

                        LastListWidget.Visibility = Visibility.Hidden;
                        FavouriteListWidget.Visibility = Visibility.Visible;
                    }

                });


            // Only `PageChanged` matters here: it moves the message subscription to the newly
            // current page. All other message types are ignored at layout level.
            main_layout.EventMessageNotifyed += new EventMessageNotify((e) =>
            {
                switch (e)
                {
                    case MessageType.PageChanged:
                        bind_sub_page();
                        break;
                    default:
                        break;

                }
            });

            // The first page is bound here. Later pages are bound on PageChanged. The handler is
            // removed before it is added, so a page that becomes current again holds it once.
            bind_sub_page();
            // The index and hongkong pages are subscribed whether or not they are current, so
            // their layout-button and open/close messages reach `handle_message_nofify` even
            // before they are ever shown.
            var index = main_layout.GetPageByName(QuotationLayoutKeys.INDEX);
            if (index != null)
            {
                index.EventMessageNotifyed -= handle_message_nofify;
                index.EventMessageNotifyed += handle_message_nofify;
            }

            var hongkong = main_layout.GetPageByName(QuotationLayoutKeys.hongkong);
            if (hongkong != null)
            {
                hongkong.EventMessageNotifyed -= handle_message_nofify;
                hongkong.EventMessageNotifyed += handle_message_nofify;
            }
            // `HandleIsVisibleChanged` is defined in another part of this partial class.
            IsVisibleChanged += HandleIsVisibleChanged;
           
            Content = RootLayouter;

            // Publishes `add_over_lap` through a shared delegate, so code elsewhere can add an
            // overlay to this page's current main chart.
            command_delegate_class.add_over_lap_delegate = new delegate_add_over_lap(add_over_lap);
  
        }

        /// <summary>
        /// Requires the current page's chart module to implement `IQuotationChartSet`; if it does
        /// not, `sub_page` is null and reading `cur_main_chart_widget` throws. When the set has no
        /// main chart, the call does nothing.
        /// </summary>
        public void add_over_lap(Security security, string name, bool reload = false)
        {
            var sub_page = ChartGridModule as IQuotationChartSet;
            var main_chart = sub_page.cur_main_chart_widget;
            if (main_chart != null)
            {
                (main_chart as IChartGroupConfigurable).add_over_lap(security, name, reload);
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, however often the same page
        /// becomes current again.
        /// </summary>
        private void bind_sub_page()
        {
            var sub_page = main_layout.get_current_page();
            if (sub_page != null)
            {
                sub_page.EventMessageNotifyed -= handle_message_nofify;
                sub_page.EventMessageNotifyed += handle_message_nofify;
            }
        }

        /// <summary>
        /// Handles messages from the subscribed sub pages. Only the layout-button click persists
        /// the left pane state; `CloseAll` and `OpenAll` change visibility without saving it.
        /// </summary>
        private void handle_message_nofify(MessageType type)
        {
            switch (type)
            {
                case MessageType.LeftLayoutButtonClick:
                    // Toggles between `Visible` and `Collapsed`, so the left pane gives up its
                    // width rather than leaving a gap.
                    var vis = LeftContainer.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    LeftContainer.Visibility = vis;
                    // The saved value is the negation of `IsVisible` in lower case. `"true"` means
                    // collapsed, so showing the pane on a visible page stores `"false"`.
                    var value = LeftContainer.IsVisible;

                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button",
                    "quotation_page_left_button", (!value).ToString().ToLower());
                    Weldalio.Sdk.Bratenor.Current.SendAction("", "", "左侧收缩.content", Weldalio.Sdk.Bratenor.input_mode_type.INPUT_MOUSE, "");
                    break;
                case MessageType.CloseAll:
                    LeftContainer.Visibility = Visibility.Collapsed;
                    break;
                case MessageType.OpenAll:
                    LeftContainer.Visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion

        #region property
            
        /// <summary>
        /// Null when the layout has no current page. Most callers cast this to `IQuotationChartSet`
        /// without a null check, so they rely on a current page with a chart module.
        /// </summary>
        public Widget ChartGridModule
        {
            get
            {
                var sub_page = main_layout.get_current_page();
                if (sub_page != null)
                {
                    return sub_page.ChartGridModule;
                }
                return null;
            }

        }

        /// <summary>
        /// A plain get/set over `_security`, with no change notification; setting it does not
        /// refresh any widget by itself.
        /// </summary>
        public Security security
        {

            get
            {
                return _security;
            }
            set
            {
                _security = value;
            }
        }

        #endregion

        #region CreateContainer
        RecursiveLayouter MakeRootLayouter()
        {
            var layouter = new RecursiveLayouter();
            layouter.IsEditMode = false;
            return layouter;
        }

        /// <summary>
        /// Tabs are added in the order recent, favourites, live show, watch. Favourites is selected
        /// before this container's `SelectionChanged` handler is attached, so that first selection
        /// triggers no lazy loading. `MakeFavouriteTag` sets `default_castor` directly for the same
        /// reason.
        /// </summary>
        WidgetContainer MakeLeftContainer()
        {
            var tab = new WidgetContainer(true);
            LastListTag = MakeLastListTag(tab);

            tab.AddTag(LastListTag);

            FavouriteListTag = MakeFavouriteTag(tab);
            tab.AddTag(FavouriteListTag);
            tab.SelectedItem = FavouriteListTag;
            LiveShowTag = MakeLiveShowTag(tab);
            tab.AddTag(LiveShowTag);

            WatchAssistTag = MakeWatchTag(tab);
            tab.AddTag(WatchAssistTag);
            // `SelectionChanged` bubbles, so selection changes inside a tab's content also arrive
            // here. The `IsMouseOver` and `e.Source is TabControl` tests separate real tab clicks
            // from those.
            tab.SelectionChanged += new SelectionChangedEventHandler((sender, e) =>
            {
                var tabcontrl = tab.SelectedItem;
                if (tabcontrl == null || !(tabcontrl is TabItem))
                {
                    return;
                }
                // Live show and watch tabs start with null content. The null check creates their
                // widgets only on first selection and never again.
                if (tabcontrl == LiveShowTag && (tabcontrl as TabItemAnimation).Content == null)
                {
                    Widget live_show = ModuleHost.GetViewableModule(InternalKeys.LiveShow).CreateWidget();
                    (tabcontrl as TabItemAnimation).Content = live_show;
                }
                else if (tabcontrl == WatchAssistTag && (tabcontrl as TabItemAnimation).Content == null)
                {
                    (tabcontrl as TabItemAnimation).Content = GetWatchTagGrid();
                }
                // Reports only when the selected tab is under the mouse, so keyboard or
                // programmatic selection is not recorded as a click.
                if ((tabcontrl as TabItem).IsMouseOver)
                {
                    Weldalio.Sdk.Bratenor.Current.SendAction("", "", (tabcontrl as TabItem).Header.ToString() + ".content", Weldalio.Sdk.Bratenor.input_mode_type.INPUT_DEFAULT, "");
                    if ((WatchAssistTag as TabItem).IsSelected && e.Source is TabControl)//盯盘按钮单项点击
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.current, BratenorUserInput.mouse_click, BratenorBurying.none, new string[] { "盯盘助手" });

                    }
                    if ((LiveShowTag as TabItem).IsSelected && e.Source is TabControl)//直播按钮单项点击
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.current, BratenorUserInput.mouse_click, BratenorBurying.none, new string[] { "直播" });

                    }
                }
            });
            // The recent-list tab exists and its widget is built, but the tab header starts
            // hidden.
            LastListTag.Visibility = Visibility.Hidden;
            return tab;
        }

        public TabItemAnimation MakeFavouriteTag(WidgetContainer container)
        {
            // `CastGroup` `InLayout` ties the list's security casts to this layout. Assigning
            // `default_castor` here makes favourites the default source before any tab change.
            FavouriteListWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityList).CreateWidget();
            FavouriteListWidget.CastGroup = WidgetGroups.InLayout;
            default_castor = FavouriteListWidget as ISecurityCastable;
            return new TabItemAnimation("Common.MyFavourite", FavouriteListWidget, container);
        }

        public TabItemAnimation MakeWatchTag(WidgetContainer container)
            {
                return new TabItemAnimation("Product.Watch", null, container);
            }

        TabItemAnimation MakeLastListTag(WidgetContainer container)
        {            
            // Uses the same module as the favourites list, but the block is fixed to `sh_sz_a` so
            // it lists that block instead.
            LastListWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityList).CreateWidget();
            LastListWidget.CastGroup = WidgetGroups.InLayout;
            (LastListWidget as IBlockSettable).block = Blocks.sh_sz_a;
            return new TabItemAnimation("Product.HsList", LastListWidget, container) { MaxWidth = 85 };
        }

        TabItemAnimation MakeLiveShowTag(WidgetContainer container)
        {
            return new TabItemAnimation("Product.LiveShow", null, container);
        }
        #endregion

        /// <summary>
        /// Maps the chart's period labels to `Period` values; any label not listed, including null,
        /// falls back to `Periods.day`.
        /// </summary>
        private Period get_period_with_expr(string expr)
        {
            switch (expr)
            {
                case "日K":  return Periods.day;
                case "60分钟": return Periods.sixty_min;
                case "30分钟": return Periods.thirty_min;
                case "15分钟": return Periods.fifteen_min;
                case "5分钟":  return Periods.five_min;
                case "1分钟":  return Periods.one_min;
                case "周线":   return Periods.week;
                case "月线":   return Periods.month;
                case "季线":   return Periods.season;
                case "年线":   return Periods.year;
            }
            return Periods.day;
        }

        /// <summary>
        /// Does nothing unless the candle view is shown and a period settable exists. For a sorted
        /// list [A, B, C]: current B gives C, current C gives day, and current day gives A, because
        /// `find` starts true. A period missing from the list also gives day. If the next entry is
        /// `candle_financial`, the result stays day.
        /// </summary>
        public void change_to_next_period()
        {
            var page = ChartGridModule as IQuotationChartSet;
            if (!page.CandleVisibility)
                return;
            var settable = page.period_settable;
            if (settable == null)
                return;

            bool find = false;
            Period change = Periods.day;

            if (settable.module_period.Equals(Periods.day))
                find = true;

            foreach (var period in Helpers.sort_list_period(Helpers.GetShowPeriods(false)))
            {
                if (find)
                {
                    if (period != Periods.candle_financial)
                        change = period;
                    find = false;
                    break;
                }
                else if (settable.module_period == period)
                {
                    find = true;
                }
            }

            change_period_and_button(change);
        }

        /// <summary>
        /// The key is the two-character code of the cast security; every path returns true.
        /// </summary>
        public override bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            var page = ChartGridModule as IQuotationChartSet;
            var key = args.new_security.code.ToString();

            // 由主页过来直接 切换到下一周期
            if (IsVisible && key == "08" && page.CandleVisibility)
            {
                // After stepping the period, the key still goes through `change_page` in the else
                // branch below.
                change_to_next_period();
            }

            if (key == "05") // 财务
            {
                if (!IsVisible)
                {
                    var tmp = new KeyboardElfResultCastArgs();
                    (ConsoleCommands.get_security_args_command as ConsoleCommand).command.Execute(tmp, Application.Current.MainWindow);
                    // When the page is not visible, the current security is fetched through a
                    // command, and only a good security switches to this page and is cast again
                    // before the financial view opens.
                    if (!tmp.new_security.IsBad)
                    {
                        ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                        (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command.Execute(tmp, Application.Current.MainWindow);
                    }
                }
                page.change_page(key);
                return true;
            }
            else
            {
                page.change_page(key);

                object date_time = null;
                if (args.from_type == where_from_type.find_date && args.extra_params.TryGetValue("location_time", out date_time))
                {
                    DateTime d;
                    // On a parse failure `d` is `DateTime.MinValue`, and that value is still
                    // passed on.
                    DateTime.TryParse(date_time.ToString(), out d);
                    page.SetCandleDate(d);
                }

                if (args.from_type == where_from_type.prev_next_date && args.extra_params.TryGetValue("location_time", out date_time))
                {
                    DateTime d;
                    DateTime.TryParse(date_time.ToString(), out d);

                    object key_obj = null;
                    if (args.extra_params.TryGetValue("Key", out key_obj))
                    {
                        // `Key.Prior` (Page Up) passes true as the direction flag, and any other
                        // stored key passes false. Without a stored key, both flags use the
                        // defaults of the else branch.
                        page.get_datetime(d, (Key)key_obj == Key.Prior ? true : false, true);
                    }
                    else
                    {
                        page.get_datetime(d, true, false);
                    }
                }
                return true;
            }
        }
        
        /// <summary>
        /// Fills the shared belongs window with the current security and the given exposed flag;
        /// Ctrl+R calls this with true.
        /// </summary>
        void set_belongs_header(bool isexpose)
        {
            belongs_window_factory.b_window.setContent(new BelongsConfiguare() { IsExposed = isexpose, securityName = "", security = security });
        }

        /// <summary>
        /// `Loaded` handler for the same window. It sets the content again, this time without
        /// `IsExposed`. Ctrl+R removes it before adding it, so one handler stays attached.
        /// </summary>
        void set_belongs_header(object sender, RoutedEventArgs e)
        {
            belongs_window_factory.b_window.setContent(new BelongsConfiguare() { securityName = "", security = security });
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)//鼠标滚轮控制翻页
        {
            // Wheel input while a text box or rich text box has focus is left to that control.
            if (Keyboard.FocusedElement!=null && Keyboard.FocusedElement is TextBox ||Keyboard.FocusedElement !=null && Keyboard.FocusedElement is RichTextBox)
            {
                return;
            }
            // A negative delta (wheel toward the user) moves to the next security; any other
            // delta, zero included, moves to the previous one.
            if (e.Delta < 0)
            {
                // The add/clear pair brackets the navigation, so the step is recorded as a mouse
                // gesture under `goto_page`.
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.current,BratenorUserInput.mouse_gesture);
                go_to_next_security(1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
            else
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.current, BratenorUserInput.mouse_gesture);
                go_to_next_security(-1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Bubbling `KeyDown`: a child that already handled Page Up or Page Down keeps the page
        /// from stepping securities. `Key.Next` is Page Down (+1) and `Key.Prior` is Page Up (-1).
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Next)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard, BratenorUserInput.shortcut_key);
                go_to_next_security(1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
            else if (e.Key == Key.Prior)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard, BratenorUserInput.shortcut_key);
                go_to_next_security(-1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
        }
        /// <summary>
        /// Placeholder instance; the constructor replaces it with the result of
        /// `MakeLeftContainer`.
        /// </summary>
        WidgetContainer LeftContainer = new WidgetContainer(true);
        /// <summary>
        /// Tunnelling handler, so it sees shortcuts before child controls. Text inputs are excluded
        /// so typing is not turned into commands.
        /// </summary>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (Keyboard.FocusedElement != null && Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement != null && Keyboard.FocusedElement is RichTextBox)
            {
                return;
            }

           if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control))  //ctrl+4 “两排显示 步骤五”
               {
                   multi_stock_row_count = 2;
                   goto_multi_stock_page();
                   e.Handled = true;
               }
           else if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control)) //ctrl+9 三排显示 步骤六
               {
                   multi_stock_row_count = 3;
                   goto_multi_stock_page();
                   e.Handled = true;
               }
           else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control)) //ctrl+6 四排显示 步骤七
               {
                   multi_stock_row_count = 4;
                   goto_multi_stock_page();
                   e.Handled = true;
               }
            else if (e.IsKeyPack(Key.R, ModifierKeys.Control))
            {
                var temp = belongs_window_factory.b_window.getWindow();
                temp.Show();
                set_belongs_header(true);
                temp.Loaded -= set_belongs_header;
                temp.Loaded += set_belongs_header;
            }
            else if (e.IsKeyPackSpecialAlt(Key.Q, ModifierKeys.Alt))
            {
                ShowStickyWindow();
            }
            else if (e.Key.IsOneOf(Key.F5, Key.Return))
            {
                (ChartGridModule as IQuotationChartSet).change_page(e.Key == Key.F5 ? "F5" : "Enter");
            }
            else if (e.Key == Key.F8)
            {
                // F8 walks the period list through `change_to_next_period`, but the event is not
                // marked handled.
                change_to_next_period();
            }
            else if (e.SystemKey == Key.F10 )
            {
                (ChartGridModule as IQuotationChartSet).change_page("F10");
                // WPF reports F10 as a system key, so `SystemKey` is tested rather than `Key`;
                // marking it handled stops the default menu activation.
                e.Handled = true;
            }
            else if (e.Key == Key.Insert || e.Key == Key.Delete)
            {
                if (e.Key == Key.Delete)
                {
                    // Delete is first offered to the chart set. When it reports the key consumed,
                    // the self-stock list is left alone.
                    var r = (ChartGridModule as IQuotationChartSet).change_page("Delete");
                    e.Handled = true;
                    if (r)
                        return;
                }

                // Only the first `ISecuritySettable` under the chart module is used, because of
                // the `break`.
                foreach (var widget  in ChartGridModule.find_visual_children<ISecuritySettable>())
                {
                    if (e.Key == Key.Insert )
                    {
                        
                        // When the favourites setting is `"true"`, new favourites go to position
                        // 0; otherwise they are appended.
                        if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                        {                          
                            DataService.Current.Provider.selfstock.insert_at(0, widget.security);
                        }
                        else
                        {
                            DataService.Current.Provider.selfstock.add(widget.security);
                        }
                    }
                    else
                    {
                            DataService.Current.Provider.selfstock.remove(widget.security);
                    }
                    break;
                }
            }
            else if (e.Key == Key.Tab)
            {
                (ChartGridModule as IQuotationChartSet).change_ma_show();
                // Marked handled so Tab toggles the moving-average display instead of moving
                // focus.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Browsing context: block, security list, current index, sort order, sort field and linked
        /// security. Paging and the multi-stock page read it.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        /// <summary>
        /// With a bad block and no list, a request is sent for the whole market of the current
        /// security, sorted by full code. The reply fills `pre_args` and steps from the found
        /// index. The direct call at the end then returns at once on the empty list. When the
        /// security is not in the reply, nothing moves.
        /// </summary>
        private void go_to_next_security(int offset)
        {
            if (pre_args.block == Blocks.bad)
            {
                if (pre_args.securities == null || pre_args.securities.Count <= 0)// floatsecuritylist 
                {
                    if (pre_args.new_security.IsBad)
                    {
                        // A bad security is replaced by the default castor's security, which is
                        // the favourites or recent list, depending on the selected tab.
                        pre_args.new_security = default_castor.security;
                    }
                    var market_sort_args = sort_args.make_sort_args<Field>(0, 0, sort_order.none, QuoteField.full_code);

                    var mkt_list_requester = new MarketListRequestArgs(pre_args.new_security.market, market_sort_args, market_list_func_type.all);

                    DataService.Current.Provider.SendRequest(mkt_list_requester).DoneUI((c, data) =>
                    {
                        var reply_data = data as dynamic;

                        // Each completed request is handed to the shared GC timer instance.
                        GC_Timer_Instance.GetInstance().AddNewRequest(c);

                        var final_security_list = (reply_data.securities as List<Security>);
                        var index = final_security_list.IndexOf(pre_args.new_security);

                        if (index >= 0)
                        {
                            pre_args.index = index;
                            pre_args.order = sort_order.none;
                            pre_args.sort_id = QuoteField.full_code;
                            pre_args.total_count = (int)reply_data.total;
                            pre_args.securities = final_security_list;


                            handle_to_next_code(offset);
                        }
                    });
                }
            }

            handle_to_next_code(offset);
        }
        /// <summary>
        /// Opens a notes window for the current security. A bad security opens nothing.
        /// </summary>
        void ShowStickyWindow()
        {
            
            if (security.IsBad)
                return;

            // Only one notes window is allowed per security. This check runs before the window
            // and widget are created.
            if(Helpers.ShowedWeldalioWindows.Any(q=>(Security)q.Tag == security))
                return;

            // Owned by the main window, centred, 500 by 360, and closable with Escape.
            var note_window = new WeldalioWindow(true,false) { Owner = Application.Current.MainWindow };
            note_window.EnableEscapeQuit();
            note_window.SetResourceReference(WeldalioWindow.TitleProperty, "Common.Module.MyNotes");
            note_window.Width = 500;
            note_window.Height = 360;
            note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var stickyNote = ModuleHost.GetViewableModule(InternalKeys.StickyNotes).CreateWidget();

            // The widget is tagged and registered before the window opens. Until it closes, the
            // duplicate check above blocks a second window for this security.
            stickyNote.Tag = security;
            Helpers.ShowedWeldalioWindows.Add(stickyNote);
           

            // The security is given to the notes widget only once the window has loaded.
            note_window.Loaded += (sender1, e1) =>
                {
                    (stickyNote as ISecuritySettable).security = security;
                    note_window.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));

                };
            // Closing removes the entry whose tag matches the window content's tag, which frees
            // the security for a new notes window.
            note_window.Closing += (sender2, e2) =>
                {
                    Helpers.ShowedWeldalioWindows.Remove(Helpers.ShowedWeldalioWindows.Find(q => (Security)q.Tag == (Security)(note_window.Content as Widget).Tag));
                };
            note_window.Content = stickyNote;
            note_window.Show();
        }

        /// <summary>
        /// There is no wraparound. With 50 securities, index 49 plus 1 gives 50 and returns, and
        /// index 0 minus 1 gives -1 and returns. A null list also returns, which covers paging
        /// before the list has loaded.
        /// </summary>
        private void handle_to_next_code(int offset)
        {
            //未加载完成时快速翻页，搜索坏码
            if (pre_args.securities == null || pre_args.index + offset < 0 || pre_args.index + offset >= pre_args.securities.Count)
                return;

            // 前移值 去掉请求
            if (security_list_requestor != null)
            {
                // Cancelling and clearing the pending list request keeps its reply from raising
                // multi-stock events after this step.
                security_list_requestor.Cancel();
                security_list_requestor = null;
            }

            // The new index is `pre_args.index + offset`, read before any field is assigned.
            // `total_count` is reset to the list's actual size.
            var args = pre_args;
            args.new_security = args.securities[pre_args.index + offset];
            args.index = pre_args.index + offset;
            args.source = this;
            args.total_count = args.securities.Count;
            args.from_type = where_from_type.next_security;


            // Switches to the quotation page before casting, so the cast security shows there even
            // when paging started elsewhere.
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command.Execute(args, Application.Current.MainWindow);
        }


        /// <summary>
        /// Always switches to the multi-stock page and, when a parent `WeldalioWindow` exists,
        /// raises the grid-size event first. Trend view sends the securities with the trend period.
        /// Otherwise it needs a period settable, and sends the securities with that period and the
        /// main index name. Without a settable, only the grid size is sent.
        /// </summary>
        private void VoyagerRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {

            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage);

            var window = this.get_nearest_logical_parent_with_type<WeldalioWindow>();
            if (window != null)
            {
                window.WeldalioRaiseEvent(RaseEventType.MutiStockCountChange, new MutiStockCountChangeArgs() { col = multi_stock_row_count, row = multi_stock_row_count });
                var page = ChartGridModule as IQuotationChartSet;
                if (page.TrendVisibility)
                {
                    window.WeldalioRaiseEvent(RaseEventType.LastSecurities, new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
                    window.WeldalioRaiseEvent(RaseEventType.MutiStockPeriodChange, new MutiStockPeriodChangeArgs() { period = Periods.trend, cur_show_pack_name = "" });
                }
                else
                {
                    var settable = page.period_settable;
                    if (settable == null)
                        return;

                    
                    window.WeldalioRaiseEvent(RaseEventType.LastSecurities, new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
                    string cur_show_package = "";
                    var group = (ChartGridModule as IQuotationChartSet).chart_group_configurable;
                    if (group != null)
                    {
                        cur_show_package = group.main_index_name;
                    }
                    window.WeldalioRaiseEvent(RaseEventType.MutiStockPeriodChange, new MutiStockPeriodChangeArgs() 
                    { 
                        period = settable.module_period ,                        
                        cur_show_pack_name =  cur_show_package,
                    });
                }
            }
        }

    
        /// <summary>
        /// Chooses where the multi-stock page gets its securities from. Branches that already have
        /// a list raise the event at once and return. Branches that need sorting or fetching assign
        /// `security_list_requestor`, and every such path reaches the shared `DoneUI` at the end
        /// with it set. A bad current security opens nothing.
        /// </summary>
        private void goto_multi_stock_page()
        {
            if (security.IsBad)
                return;

            // Bad and market-type blocks ask for the whole market of the current security. The
            // block keeps its id but is renamed to the security's full profile name.
            if (pre_args.block == Blocks.bad || pre_args.block == Blocks.market_type)
            {

                if (pre_args.new_security.IsBad)
                {
                    pre_args.new_security = default_castor.security;
                }
                var market_sort_args = sort_args.make_sort_args<Field>(0, 0, sort_order.none, QuoteField.full_code);

                var mkt_list_requester = new MarketListRequestArgs(pre_args.new_security.market, market_sort_args, market_list_func_type.all);

                DataService.Current.Provider.SendRequest(mkt_list_requester).DoneUI((c, data) =>
                {
                    var reply_data = data as dynamic;

                    GC_Timer_Instance.GetInstance().AddNewRequest(c);

                    VoyagerRiseSecuritiesEvent(
                        new Block(pre_args.block.id,  pre_args.new_security.profile.full_name),
                        reply_data.securities,
                        security
                        );
                });
                return;
            }


            // The general case asks for a sorted range starting at 0, with 200 as the count
            // argument, using the remembered order and field.
            var final_sort_args = sort_args.make_sort_args(0, 200, pre_args.order, pre_args.sort_id);

            if (pre_args.block == Blocks.my_favourite && pre_args.sort_id == QuoteField.zero)
            {
                // A zero sort field means no column sort. Manual ordering reads the provider's
                // self-stock list, and any other ordering uses the manager's own sorted query.
                var lastsecurities = SelfStockManager.instance.sort_type == SelfStockSortType.manual ? DataService.Current.Provider.selfstock.query() : SelfStockManager.instance.query();//读取自选股数据

                VoyagerRiseSecuritiesEvent(pre_args.block, lastsecurities, security);
                return;
            }

            if (pre_args.block == Blocks.my_recent && pre_args.sort_id == QuoteField.zero)
            {
                var lastsecurities = UserConfig.Current.securities;


                VoyagerRiseSecuritiesEvent(pre_args.block, lastsecurities, security);
                return;
            }
            else if (pre_args.block.isBlockStockId)
            {
                var securities = pre_args.securities;
                VoyagerRiseSecuritiesEvent(pre_args.block, securities, security);
                return;
            }

            // Recent securities with a real sort field are re-sorted by request. An empty recent
            // list opens nothing.
            if (pre_args.block == Blocks.my_recent)
            {
                var unsorted_security_list = UserConfig.Current.securities;

                if (unsorted_security_list.Count <= 0)
                    return;

                var rank_requester = new SortedSecurityListRequestArgs(unsorted_security_list, final_sort_args);

                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else if (pre_args.block == Blocks.local_securities)
            {
                var unsorted_security_list = pre_args.securities;

                if (unsorted_security_list == null || unsorted_security_list.Count <= 0)
                    return;

                // Invalid sort arguments mean the local list is shown as it is, without a request.
                if (final_sort_args.IsBad)
                { 
                    VoyagerRiseSecuritiesEvent(pre_args.block, unsorted_security_list, security);
                    return;
                }

                var rank_requester = new SortedSecurityListRequestArgs(unsorted_security_list, final_sort_args);

                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else if (pre_args.block == Blocks.my_favourite)
            {
                var unsorted_security_list = DataService.Current.Provider.selfstock.query();
                // The count is the full self-stock size, so favourites longer than 200 are not cut
                // off.
                var my_sort_args = sort_args.make_sort_args(0, unsorted_security_list.Count, pre_args.order, pre_args.sort_id);

                var rank_requester = new SortedSecurityListRequestArgs(unsorted_security_list, my_sort_args);

                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else if (pre_args.block == Blocks.jgc ||
                      pre_args.block == Blocks.today_focus_block ||
                pre_args.block == Blocks.recent_focus_block)
            {

                var unsorted_security_list = pre_args.securities;

                if (pre_args.securities == null || pre_args.securities.Count <= 0)
                { 
                    return;
                }

                VoyagerRiseSecuritiesEvent(pre_args.block, pre_args.securities, security);
                return;
            }
            else if (pre_args.block == Blocks.china_hongkong_compare && (int)pre_args.sort_id.id > 0)
            {
                var unsorted_security_list = china_hongkong_compare_data.instance.stock_list;
                if (unsorted_security_list == null)
                {
                    return;
                }
                var my_sort_args = sort_args.make_sort_args(0, unsorted_security_list.Count, pre_args.order, pre_args.sort_id);
                var rank_requester = new SortedSecurityListRequestArgs(unsorted_security_list, my_sort_args);

                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else if (pre_args.block == Blocks.china_hongkong_compare && (int)pre_args.sort_id.id < 0)
            {
                var unsorted_security_list = china_hongkong_compare_data.instance.stock_list;
                unsorted_security_list = china_hongkong_compare_data.instance.get_hk_security_list(unsorted_security_list);

                Field qf = pre_args.sort_id;
                // Negative ids arrive as unsigned values. If `latest`'s id were 5, a stored id of
                // 4294967291 casts to int as -5 and enters this branch. It equals `0u - 5`, so the
                // sort uses `latest`; any other negative id sorts by rise percentage.
                if(qf.id == 0u - ((Field)QuoteField.latest).id)
                {
                    qf = QuoteField.latest;
                }
                else
                {
                    qf = QuoteField.rise_percentage;
                }
                var my_sort_args = sort_args.make_sort_args(0, unsorted_security_list.Count, pre_args.order, qf);
                var rank_requester = new SortedSecurityListRequestArgs(unsorted_security_list, my_sort_args);

                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else if (pre_args.block == Blocks.industry_type)
            { 
                // Industry lists need a good security and valid sort arguments. The request is
                // built from the linked security in `pre_args`.
                if (_security.IsBad||final_sort_args.IsBad)
                {
                    return;
                }
                var rank_requester = new SortedRelatedSecuritiesRequestArgs(pre_args.link_security, final_sort_args );
                security_list_requestor = DataService.Current.Provider.SendRequest(rank_requester);
            }
            else
            {
                // With invalid sort arguments, the remembered list is shown if it has entries;
                // otherwise nothing happens.
                if (final_sort_args.IsBad)
                {
                    if (pre_args.securities != null && pre_args.securities.Count > 0)
                    {
                        VoyagerRiseSecuritiesEvent(pre_args.block, pre_args.securities, security);
                    }
                    return;
                }
                var collection_requester = new SortedCollectionRequestArgs((uint)pre_args.block.id, final_sort_args);
                security_list_requestor = DataService.Current.Provider.SendRequest(collection_requester);
            }

            // The reply's securities go to the multi-stock page under the original block.
            security_list_requestor.DoneUI((c, data) =>
            {
                dynamic reply_data = data;
                GC_Timer_Instance.GetInstance().AddNewRequest(c);

                VoyagerRiseSecuritiesEvent(pre_args.block, reply_data.securities, security);
            });


        }


        /// <summary>
        /// Forwards to the current chart set with an empty second argument, and so needs the
        /// current page to have a chart module.
        /// </summary>
        void change_period_and_button(Period change_period)
        {
            var page = ChartGridModule as IQuotationChartSet;
            page.change_period_and_button(change_period, "");
        }
    }
}
