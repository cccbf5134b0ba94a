/*
 * Builds the right-click tools menu for the chart grid widget, which holds a trend (intraday)
 * chart list and a candle (K-line) chart list. Each menu item either flips a display flag on the
 * first visible chart or sets a three-way mode. The new value is saved through personal_center
 * under a function_set key, and most items also report the click through WeldalioBratenor. Some
 * items are added only for Level-2 users or company users. A single IsVisibleChanged handler on
 * the menu runs each time it opens. It re-derives every item's visibility, enabled state and check
 * mark from the current security's market and from which chart list is showing, so the menu always
 * reflects the live chart state rather than the state at build time.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Core.Auth.V1;

using Weldalio.Core;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.DataModel.Business;

using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;


using Weldalio.Common;

using Weldalio.Sdk.ModuleModel;

using Weldalio.UI;



using Weldalio.Api.Quotes;

using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;

using Weldalio.UI.Controls;
using System.Windows.Media.Animation;
using System.Web;
using System.Text.Json;


using static Weldalio.Sdk.UiTextExtension;

namespace Weldalio.Widgets {
    public partial class ChartGridWidget : Widget, ISecuritySettable, IQuotationEvent, i_jeton_control_setable, IQuotationChartSet, ISecuritiesSettable, IWeekEventLanguage, INewThemeColorChangedInterface, IChangeCodeNotify, IGetFocusedSecurity {
        /// <summary>The company users' test windows (研报筛选, 超级资金, 热门股票), in ChartGridWidget_MenuHelper.InternalTests.cs.</summary>
        partial void AddInternalTestWindows(ContextMenu display_menu);

        /// <summary>
        /// Creates a new menu on every call and returns it. Handlers close over the local items, so
        /// each returned menu is self-contained apart from the shared fields averige_item,
        /// btn_unusualbigtrade, btn_makertpush and menu_sep, which every call adds and subscribes
        /// again.
        /// </summary>
        private ContextMenu MakeToolsMenu() {
            ContextMenu display_menu = new ContextMenu();
            if (display_menu.Items.Count > 0) {
                display_menu.Items.Clear();
            }
            // The info-mine item keeps its fixed Chinese header as well as the localized one,
            // because the open-time handler below finds it by comparing Header text with that
            // string.
            MenuItem miINFOMINE = new MenuItem();
            display_menu.Items.Add(miINFOMINE);

            miINFOMINE.Header = "信息地雷";
            miINFOMINE.set_header_text("Charting.InfoMine");
            // Toggles the info-mine bar on whichever chart is showing, trend first, and saves it
            // under a key specific to that chart type. For example, if the trend chart shows the
            // bar (true), a click sets it to false and stores "false" under show_informine_trend.
            // If neither list has a visible first chart, nothing changes.
            miINFOMINE.Click += (sender, e) => {
                // The Count check comes before indexing, so an empty trend_list falls through to
                // the candle branch instead of throwing.
                if (trend_list.Count > 0 && trend_list[0].IsVisible) {
                    var tmp = (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = !tmp;
                    // bool.ToString() yields "True" or "False", and ToLower turns that into the
                    // "true"/"false" form that the GetValue comparisons elsewhere expect.
                    personal_center.instance.SetValue("function_set/information/show_informine_trend", (!tmp).ToString().ToLower(), true);
                }else if (candle_list.Count > 0 && candle_list[0].IsVisible) {
                    var tmp = (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                    (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = !tmp;
                    personal_center.instance.SetValue("function_set/information/show_informine_candle", (!tmp).ToString().ToLower(), true);
                }
            };
            // Call-auction submenu with three exclusive modes stored under show_action: "auto"
            // (shown before the open and hidden after it), "true" (always shown) and "false"
            // (always hidden).
            var item_acution = new MenuItem();
            display_menu.Items.Add(item_acution);
            // These fixed headers are replaced by set_header_text below. The check marks are
            // driven by the stored mode, not by the header.
            var acution_auto_hide = new MenuItem() { Header = "开盘前显示，开盘后隐藏" };
            var acution_show = new MenuItem() { Header = "始终显示" };
            var acution_hide = new MenuItem() { Header = "始终隐藏" };

            item_acution.set_header_text("Charting.Acution");
            acution_auto_hide.set_header_text("Charting.AcutionAutoHide");
            acution_show.set_header_text("Charting.AcutionShow");
            acution_hide.set_header_text("Charting.AcutionHide");

            item_acution.Items.Add(acution_auto_hide);
            item_acution.Items.Add(acution_show);
            item_acution.Items.Add(acution_hide);
            // "Always show" stops the shared acution_timer first, so automatic switching cannot
            // override the fixed choice. It then persists "true" and turns on menu_is_show_jihe on
            // the trend chart. The timer is stopped even when the trend chart is hidden, while the
            // flag and the report need it visible.
            acution_show.Click += (sender, e) => {
                DrawLineTools_instance.instance.acution_timer.Stop();
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    personal_center.instance.SetValue("function_set/information/show_action", "true", true);
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                    WeldalioBratenor.Current.SendActionInPage(25129, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.竞价_右键_始终显示");
                }
            };
            // Mirror of always-show: stops the timer, stores "false" and clears menu_is_show_jihe
            // on a visible trend chart.
            acution_hide.Click += (sender, e) => {
                DrawLineTools_instance.instance.acution_timer.Stop();
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    personal_center.instance.SetValue("function_set/information/show_action", "false", true);
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                    WeldalioBratenor.Current.SendActionInPage(25131, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.竞价_右键_始终隐藏");
                }
            };
            // Auto mode is the only choice that restarts acution_timer, so after it the auction
            // display is again recomputed over time rather than fixed.
            acution_auto_hide.Click += (sender, e) => {
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    personal_center.instance.SetValue("function_set/information/show_action", "auto", true);
                    // The timer is stopped before update_acution_state(false) and started after
                    // it, so no tick can run while the state is being reset.
                    DrawLineTools_instance.instance.acution_timer.Stop();
                    update_acution_state(false);
                    DrawLineTools_instance.instance.acution_timer.Start();
                    WeldalioBratenor.Current.SendActionInPage(25132, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.竞价_右键_智能开启");
                }
            };
            //做配置文件的读取和显示
            acution_show.IsVisibleChanged += (sender, e) => {
                // Each of the three items works out its own check mark from the stored mode when
                // it becomes visible, that is, when the submenu opens, so the marks follow changes
                // made elsewhere.
                if (personal_center.instance.GetValue("function_set/information/show_action") == "true") {
                    acution_show.IsChecked = true;
                } else {
                    acution_show.IsChecked = false;
                }
            };
            // "Always hide" is the fallback mode. Any stored value other than "true" or "auto",
            // including "false", an empty string or a missing key, checks this item. Example: with
            // no value saved, only acution_hide is checked.
            acution_hide.IsVisibleChanged += (sender, e) => {
                string mode = personal_center.instance.GetValue("function_set/information/show_action");
                if (mode != "true" && mode != "auto") {
                    acution_hide.IsChecked = true;
                } else {
                    acution_hide.IsChecked = false;
                }
            };
            // The auto item is checked only for the exact value "auto".
            acution_auto_hide.IsVisibleChanged += (sender, e) => {
                if (personal_center.instance.GetValue("function_set/information/show_action") == "auto") {
                    acution_auto_hide.IsChecked = true;
                } else {
                    acution_auto_hide.IsChecked = false;
                }
            };

            // A second three-mode submenu for the fixed-price session (the KCB keys), stored under
            // show_kcb_action. It reuses the auction show/hide header keys and has the same
            // "true"/"false"/"auto" rules.
            var item_kcb = new MenuItem();
            display_menu.Items.Add(item_kcb);
            var kcb_auto_hide = new MenuItem();
            kcb_auto_hide.set_header_text("Charting.FixedPriceSwitch");
            var kcb_show = new MenuItem();
            kcb_show.set_header_text("Charting.AcutionShow");
            var kcb_hide = new MenuItem();
            kcb_hide.set_header_text("Charting.AcutionHide");
            item_kcb.set_header_text("Charting.AcutionKCB");
            item_kcb.Items.Add(kcb_auto_hide);
            item_kcb.Items.Add(kcb_show);
            item_kcb.Items.Add(kcb_hide);
            // Always show and always hide set menu_is_show_kcb directly on a visible trend chart.
            // Unlike the auction submenu, no timer is involved here.
            kcb_show.Click += (sender, e) => {
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_kcb = true;
                    personal_center.instance.SetValue("function_set/information/show_kcb_action", "true", true);
                    WeldalioBratenor.Current.SendActionInPage(25133, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.固价_右键_始终显示");
                }
            };
            kcb_hide.Click += (sender, e) => {
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_kcb = false;
                    personal_center.instance.SetValue("function_set/information/show_kcb_action", "false", true);
                    WeldalioBratenor.Current.SendActionInPage(25134, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.固价_右键_始终隐藏");
                }
            };
            // Auto mode does not set menu_is_show_kcb. It asks the chart to work out the state
            // through update_kcb_acution_state(false) and saves "auto".
            kcb_auto_hide.Click += (sender, e) => {
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    (trend_list[0] as IChartGroupConfigurable).update_kcb_acution_state(false);
                    personal_center.instance.SetValue("function_set/information/show_kcb_action", "auto", true);
                    WeldalioBratenor.Current.SendActionInPage(25135, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "个股.固价_右键_智能开启");
                }
            };
            //做配置文件的读取和显示
            kcb_show.IsVisibleChanged += (sender, e) => {
                // As for the auction submenu, these handlers map the stored KCB mode onto check
                // marks when the submenu opens. "true" checks show, "auto" checks auto, and
                // anything else checks hide.
                if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "true") {
                    kcb_show.IsChecked = true;
                } else {
                    kcb_show.IsChecked = false;
                }
            };
            // Same fallback rule: a missing or unexpected value checks the hide item.
            kcb_hide.IsVisibleChanged += (sender, e) => {
                string mode = personal_center.instance.GetValue("function_set/information/show_kcb_action");
                if (mode != "true" && mode != "auto") {
                    kcb_hide.IsChecked = true;
                } else {
                    kcb_hide.IsChecked = false;
                }
            };
            kcb_auto_hide.IsVisibleChanged += (sender, e) => {
                if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "auto") {
                    kcb_auto_hide.IsChecked = true;
                } else {
                    kcb_auto_hide.IsChecked = false;
                }
            };

            // averige_item is a field, not a local, so the open-time handler can compare items
            // against it by reference and switch its header between the MA line and the leading
            // line.
            display_menu.Items.Add(averige_item);

            // change_ma_show does the toggle. The check mark is set when the menu opens, from
            // menu_is_show_ma_line.
            averige_item.Click += (sender, e) => {
                change_ma_show();
            };
            var item_zdfx = new MenuItem() { Header = "涨停分析" };
            var item_dtfx = new MenuItem() { Header = "跌停分析" };
            var item_zdsx = new MenuItem() { Header = "重大事项" };
            item_zdfx.set_header_text("Charting.FluctuationAnalysis");
            item_dtfx.set_header_text("Charting.FallStopAnalysis");
            item_zdsx.set_header_text("Charting.ImportantThing");

            // Limit-up analysis toggle. It prefers the trend chart and falls back to the candle
            // chart. Both cases save under the same limit_analysis key, so the last toggle wins
            // for both chart types.
            item_zdfx.Click += (sender, e) => {
                if ((trend_list[0] != null && trend_list[0].IsVisible)) {
                    var tmp = (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                    (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis = !tmp;
                    // Example: is_show_limit_analysis was false, so it becomes true and "true" is
                    // stored.
                    personal_center.instance.SetValue("function_set/information/limit_analysis", (!tmp).ToString().ToLower(), true);
                }
                else if ((candle_list[0] != null && candle_list[0].IsVisible)) {
                    var tmp = (candle_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                    (candle_list[0] as IChartGroupConfigurable).is_show_limit_analysis = !tmp;
                    personal_center.instance.SetValue("function_set/information/limit_analysis", (!tmp).ToString().ToLower(), true);
                }
            };
            // Limit-down analysis follows the same rule under limitlow_analysis. This item is
            // built but not added to the menu in the shown code, so its handler only runs if it is
            // added elsewhere.
            item_dtfx.Click += (sender, e) => {
                if ((trend_list[0] != null && trend_list[0].IsVisible)) {
                    var tmp = (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                    (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis = !tmp;
                    personal_center.instance.SetValue("function_set/information/limitlow_analysis", (!tmp).ToString().ToLower(), true);
                }
                else if ((candle_list[0] != null && candle_list[0].IsVisible)) {
                    var tmp = (candle_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                    (candle_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis = !tmp;
                    personal_center.instance.SetValue("function_set/information/limitlow_analysis", (!tmp).ToString().ToLower(), true);
                }
            };
            // Important-event toggle, with the same trend-then-candle order and one shared
            // important_event key.
            item_zdsx.Click += (sender, e) => {
                if ((trend_list[0] != null && trend_list[0].IsVisible)) {
                    var tmp = (trend_list[0] as IChartGroupConfigurable).is_show_important_event;
                    (trend_list[0] as IChartGroupConfigurable).is_show_important_event = !tmp;
                    personal_center.instance.SetValue("function_set/information/important_event", (!tmp).ToString().ToLower(), true);
                }
                else if ((candle_list[0] != null && candle_list[0].IsVisible)) {
                    var tmp = (candle_list[0] as IChartGroupConfigurable).is_show_important_event;
                    (candle_list[0] as IChartGroupConfigurable).is_show_important_event = !tmp;
                    personal_center.instance.SetValue("function_set/information/important_event", (!tmp).ToString().ToLower(), true);
                }
            };

            // Only the limit-up and important-event items are placed in the menu here, in that
            // order, after the MA item.
            display_menu.Items.Add(item_zdfx);
            display_menu.Items.Add(item_zdsx);
            MenuItem item_fckd = new MenuItem();
            display_menu.Items.Add(item_fckd);
            item_fckd.Header = "浮窗拖动";
            item_fckd.set_header_text("Charting.SideWindowDragging");
            // Floating-window dragging is one setting for both chart types. The trend chart's
            // current flag is read, and both charts get its inverse, so they stay in step even if
            // they differed before.
            item_fckd.Click += (sender, e) => {
                bool drap = (trend_list[0] as Sdk.ModuleModel.i_set_dock_grid).is_can_move_float;
                (trend_list[0] as Sdk.ModuleModel.i_set_dock_grid).is_can_move_float = !drap;
                (candle_list[0] as Sdk.ModuleModel.i_set_dock_grid).is_can_move_float = !drap;
                // The saved value and the reported label both come from the old value drap.
                // Example: drap true means dragging is now off, so "false" is stored and "关" is
                // sent.
                personal_center.instance.SetValue("function_set/float_window/allow_drop", (!drap).ToString().ToLower(), true);
                WeldalioBratenor.Current.SendActionInPage(25160, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "浮窗拖动", drap ? "关" : "开");
            };
            MenuItem item_jianF10 = new MenuItem();
            display_menu.Items.Add(item_jianF10);
            item_jianF10.set_header_text("Charting.SimplifyF10");
            // Simplified F10 toggle, acting only on a visible trend chart. The open-time handler
            // also hides this item unless the security is a Shanghai/Shenzhen A share.
            item_jianF10.Click += (sender, e) => {
                if (trend_list[0] != null && trend_list[0].IsVisible) {
                    var tmp = (trend_list[0] as IChartGroupConfigurable).is_show_simple_F10;
                    (trend_list[0] as IChartGroupConfigurable).is_show_simple_F10 = !tmp;
                    // act describes the new state. If the panel was shown (tmp true), the click
                    // closes it and reports "close".
                    var act = tmp ? "close" : "open";
                    WeldalioBratenor.Current.SendActionInPage(25113, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, act + "_简F10_工具");
                    personal_center.instance.SetValue("function_set/information/simple_F10", (!tmp).ToString().ToLower(), true);
                }
            };

            //大单异动
            bool isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();

            // The big-trade alert item is added for Level-2 users, or when operation switch 1730
            // is not open. Its header, handlers and check logic below are set up either way,
            // because btn_unusualbigtrade is a shared field.
            if (isLevel2 || !OperationSwitches.Instance.IsOpen(1730)) {
                display_menu.Items.Add(btn_unusualbigtrade);
            }

            btn_unusualbigtrade.Header = "大单异动";
            btn_unusualbigtrade.set_header_text("Charting.UnusualBigTrade");
            // Flips the global IsOpenUnusualBigTrade flag on BigTradeWaring_instance and saves it.
            // The setting and the flag change whatever chart is showing, while the report is sent
            // only when the trend chart is visible.
            btn_unusualbigtrade.Click += (sender, e) => {
                if (!BigTradeWaring_instance.instance.IsOpenUnusualBigTrade) {
                    BigTradeWaring_instance.instance.IsOpenUnusualBigTrade = true;
                    personal_center.instance.SetValue("function_set/information/show_trend_bigtrade_push", "true", true);

                    if (trend_list[0].IsVisible) {
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionAnywhere(25136, Weldalio.Context.Misc.PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.SYSMENU, Weldalio.Sdk.BratenorUserInput.SYSMENU, Weldalio.Sdk.BratenorBurying.SYSMENU, "个股.open_大单异动_工具"); // BRATENOR
                    }
                } else {
                    BigTradeWaring_instance.instance.IsOpenUnusualBigTrade = false;
                    personal_center.instance.SetValue("function_set/information/show_trend_bigtrade_push", "false", true);
                    if (trend_list[0].IsVisible) {
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionAnywhere(25137, Weldalio.Context.Misc.PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.SYSMENU, Weldalio.Sdk.BratenorUserInput.SYSMENU, Weldalio.Sdk.BratenorBurying.SYSMENU, "个股.close_大单异动_工具"); // BRATENOR
                    }
                }
            };

            // The check mark is read from the global flag each time the item appears, so a change
            // made from another widget's menu shows here too.
            btn_unusualbigtrade.IsVisibleChanged += (sender, e) => {
                if (BigTradeWaring_instance.instance.IsOpenUnusualBigTrade) {
                    btn_unusualbigtrade.IsChecked = true;
                } else {
                    btn_unusualbigtrade.IsChecked = false;
                }
            };
            // Full-market big-trade push is offered to company users and Level-2 users only.
            if (RuntimeMonitor.Current.IsCompanyUsers() || isLevel2) {
                display_menu.Items.Add(btn_makertpush);

                btn_makertpush.Header = "全市场大单推送";
                btn_makertpush.set_header_text("Charting.FullMarketPush");

                btn_makertpush.Click += (sender, e) => {
                    // Three states. If no push widget exists yet, it is created with IsFirstDoSub
                    // true and push is turned on. If it exists but push is off, push is turned
                    // back on with IsFirstDoSub false. If push is on, IsCancel is set and push is
                    // turned off. Both opening paths send the same action.
                    if (BigTradeWaring_instance.instance.big_trade_waring == null) {
                        BigTradeWaring_instance.instance.big_trade_waring = Sdk.ModuleModel.ModuleHost.CreateWidget(WidgetKeys.BigTradeWarining);
                        (BigTradeWaring_instance.instance.big_trade_waring as IBigTradeWaringSub).IsFirstDoSub = true;
                        BigTradeWaring_instance.instance.IsOpenBigTradePush = true;
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionAnywhere(25139, Weldalio.Context.Misc.PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.SYSMENU, Weldalio.Sdk.BratenorUserInput.SYSMENU, Weldalio.Sdk.BratenorBurying.SYSMENU, "个股.open_全市场大单推送_工具"); // BRATENOR
                    } else if (!BigTradeWaring_instance.instance.IsOpenBigTradePush) {
                        (BigTradeWaring_instance.instance.big_trade_waring as IBigTradeWaringSub).IsFirstDoSub = false;
                        BigTradeWaring_instance.instance.IsOpenBigTradePush = true;
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionAnywhere(25139, Weldalio.Context.Misc.PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.SYSMENU, Weldalio.Sdk.BratenorUserInput.SYSMENU, Weldalio.Sdk.BratenorBurying.SYSMENU, "个股.open_全市场大单推送_工具"); // BRATENOR
                    } else {
                        (BigTradeWaring_instance.instance.big_trade_waring as IBigTradeWaringSub).IsCancel = true;
                        BigTradeWaring_instance.instance.IsOpenBigTradePush = false;
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionAnywhere(25140, Weldalio.Context.Misc.PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.SYSMENU, Weldalio.Sdk.BratenorUserInput.SYSMENU, Weldalio.Sdk.BratenorBurying.SYSMENU, "个股.close_全市场大单推送_工具"); // BRATENOR
                    }
                };

                // The check mark follows IsOpenBigTradePush on the shared BigTradeWaring_instance.
                btn_makertpush.IsVisibleChanged += (sender, e) => {
                    if (BigTradeWaring_instance.instance.IsOpenBigTradePush) {
                        btn_makertpush.IsChecked = true;
                    } else {
                        btn_makertpush.IsChecked = false;
                    }
                };
            }
            //内测
            if (RuntimeMonitor.Current.IsCompanyUsers() &&
                Helpers.GetSpecialConfig(Functions.fn_full_market_big_change, true)) {
                // Full-market monitoring and the order-subscription test window are added only for
                // company users, and only when the fn_full_market_big_change special config is
                // enabled (it defaults to true).
                MenuItem item_all_jihe = new() {
                    Header = "全市场大单监控"
                };
                display_menu.Items.Add(item_all_jihe);

                item_all_jihe.set_header_text("Charting.FullMarketMonitoring");

                // Each click opens a new window holding a new AllMarketTradeAnlysis widget.
                // Clicking twice gives two windows.
                item_all_jihe.Click += (sender, e) => {
                    var module_window = new WeldalioWindow(true, true);
                    
                    var w = ModuleHost.CreateWidget(WidgetKeys.AllMarketTradeAnlysis);
                    module_window.Content =w;
                    // The window is 807 by 540, owned by the main window and centered on it. Owner
                    // is assigned before Show, which CenterOwner needs in order to place the
                    // window.
                    module_window.Width = 807;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    module_window.Focus();
                    module_window.Height = 540;
                    module_window.Owner = Application.Current.MainWindow;
                    module_window.EnableEscapeQuit();
                    module_window.HideMaxBtn();
                    // The title is bound to the resource key after the window has loaded, so that
                    // the caption bar and its Title element exist for the margin change.
                    module_window.Loaded += (sender1, e1) => {
                        module_window.SetResourceReference(Window.TitleProperty, "Charting.FullMarketMonitoring");
                        module_window.SetTitleContentByKey("Charting.FullMarketMonitoring");
                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                    };
                    // Clearing Content on unload detaches the widget from the closed window.
                    module_window.Unloaded += (s1, e1) => {
                        module_window.Content = null;
                    };
                    module_window.Show();
                };
                MenuItem item_all_jihe5 = new() {
                    Header = "委托订阅（测试）"
                };
                display_menu.Items.Add(item_all_jihe5);

                // Opens a topmost 410-wide window hosting a new WeiTuoTools control. No Owner is
                // set, and Height is left to the window's default.
                item_all_jihe5.Click += (sender, e) => {
                    var module_window = new WeldalioWindow(true, false);
                    var w = new WeiTuoTools();
                    module_window.Topmost = true;
                    module_window.Content =w;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    module_window.Focus();
                    module_window.Width = 410;
                    module_window.Show();
                }; 
                // The internal test windows are added only within this same company-user and
                // config condition.
                AddInternalTestWindows(display_menu);
            }

            // Adds further display items to the same menu. The open-time handler recognises some
            // of them by header, such as the gap and fixed-price ones.
            MakeShowCapMenu(ref display_menu);


            // menu_sep is a shared field whose visibility is tied to the super handicap item in
            // the open-time handler, so the separator disappears together with that item.
            display_menu.Items.Add(menu_sep);

            var item_kxyd = new MenuItem();
            display_menu.Items.Add(item_kxyd);
            item_kxyd.set_header_text("Charting.KLineAbnormalFluctuation");

            // K-line abnormal fluctuation can be toggled only on a visible candle chart and is not
            // saved through personal_center here. The open-time handler disables the item outside
            // the daily period.
            item_kxyd.Click += (sender, e) => {
                if (candle_list.Count > 0 && candle_list[0].IsVisible) {
                    var tmp = (candle_list[0] as IChartGroupConfigurable).menu_is_show_kxyd;
                    (candle_list[0] as IChartGroupConfigurable).menu_is_show_kxyd = !tmp;
                }
            };

            MenuItem item_cjpk = new MenuItem();
            display_menu.Items.Add(item_cjpk);
            item_cjpk.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Common.SuperHandicap");

            // Jumps to the super trade page for the current security. The jump is skipped when
            // _security is null or bad, so there is never a navigation without a security.
            item_cjpk.Click += (sender, e) => {
                if (_security.IsNullOrBad()) {
                    return;
                }
                // The target page receives the security through
                // KeyboardElfResultCastArgs.new_security.
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs() { new_security = _security };
                WeldalioBratenor.Current.SendActionInPage(24884, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "超级盘口");
                ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.SuperTradePage, args);
            };

            MenuItem item_zhpm = new MenuItem();
            display_menu.Items.Add(item_zhpm);
            item_zhpm.Header = "综合排名    80";
            item_zhpm.set_header_text("Charting.Ranking");


            // Opening the ranking window goes through a delegate. If no handler is registered, the
            // null-conditional call does nothing but the action is still reported.
            item_zhpm.Click += (sender, e) => {
                command_delegate_class.open_summary_rank_window?.Invoke();
                WeldalioBratenor.Current.SendActionInPage(25050, BratenorInputDevice.SYSMENU, BratenorUserInput.SYSMENU, BratenorBurying.SYSMENU, "综合排名", "工具");
            };

            // The free-memory item appears for company users only and just forces a garbage
            // collection.
            if (RuntimeMonitor.Current.IsCompanyUsers()) {
                MenuItem item_shnc = new MenuItem();
                display_menu.Items.Add(item_shnc);
                item_shnc.Header = "释放内存";
                item_shnc.set_header_text("Charting.FreeMemory");

                item_shnc.Click += (sender, e) => {
                    System.GC.Collect();
                };
            }

            // sep1 and sep2 wrap the rise-calculation items added by MakeShowRiseMenu. Both follow
            // the visibility of the "涨跌幅计算方式" item set in the handler below.
            var sep1 = new Separator() { Margin = new Thickness(2) };
            display_menu.Items.Add(sep1);
            MakeShowRiseMenu(ref display_menu);

            var sep2 = new Separator() { Margin = new Thickness(2) };
            display_menu.Items.Add(sep2);

            // Runs when the menu opens (NewValue true) and brings every item in line with the
            // current security and chart. Items are matched by reference for averige_item and
            // item_kxyd, and by header text for the rest. An item whose header matches none of the
            // branches is left unchanged.
            display_menu.IsVisibleChanged += (sender, e) => {
                //如果显示成功的话 才显示
                if ((bool)e.NewValue) {
                    // is_stock is true for Shanghai/Shenzhen A shares, markets with lead-index
                    // support, B shares and CDR securities. Only the info-mine item uses it.
                    bool is_stock = false;
                    is_stock =
                        (Security.Market.IsOneOfShanghaiShenzhenStockA()) ||
                        (Security.Market.CanSupportLeadIndex()) ||
                        (Security.Market.IsOneOfStockB()) ||
                        SecurityToBlock.instance.IsCdrSecurity(_security);
                    foreach (object item in display_menu.Items) {
                        if (item is MenuItem mi) {
                            if (averige_item == mi) {
                                // The MA item is hidden when the trend chart is not showing, for
                                // the listed index markets, for foreign markets and when
                                // IsNeedReveal is true. Otherwise it is shown with its check mark
                                // taken from the chart.
                                if (!trend_list[0].IsVisible || Security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.UsaIndex, Markets.NewThreeBoardIndex) ||
                                Security.Market.IsOneOfForeign() || Security.Market.IsNeedReveal()) {
                                    averige_item.Visibility = Visibility.Collapsed;
                                } else {
                                    averige_item.Visibility = Visibility.Visible;
                                    mi.IsChecked = (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;

                                    // Markets that support a lead index show a leading-line header
                                    // instead of the MA-line header on the same item.
                                    if (Security.Market.CanSupportLeadIndex()) {
                                        averige_item.set_header_text("Charting.LeadingLine");
                                    } else {
                                        averige_item.set_header_text("Charting.MALine");
                                    }
                                }
                            } else if (item_kxyd == mi) {
                                // K-line fluctuation is visible only with the candle chart showing
                                // and for A shares, B shares, CDRs and the four listed index
                                // markets. Example: on a weekly candle chart the item is visible
                                // but disabled and unchecked.
                                if (candle_list[0].IsVisible) {
                                    if (Security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(Security) || Security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry)) {
                                        mi.Visibility = Visibility.Visible;
                                        if ((candle_list[0] as IPeriodSettable).module_period != Periods.day) {
                                            mi.IsEnabled = false;
                                            mi.IsChecked = false;
                                        } else {
                                            mi.IsEnabled = true;
                                            if ((candle_list[0] as IChartGroupConfigurable).menu_is_show_kxyd) {
                                                mi.IsChecked = true;
                                            } else {
                                                mi.IsChecked = false;
                                            }
                                        }
                                    } else {
                                        mi.Visibility = Visibility.Collapsed;
                                    }
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "信息地雷") {
                                // The info-mine check mark comes from the trend chart when it is
                                // visible, otherwise from the candle chart, matching the order the
                                // click handler uses.
                                if (is_stock) {
                                    mi.Visibility = Visibility.Visible;
                                    if (trend_list[0].IsVisible) {
                                        mi.IsChecked = (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                                    } else {
                                        mi.IsChecked = (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                                    }
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }

                            } else if (mi.Header.ToString() == "集合竞价") {
                                // The call-auction item is first shown for the listed
                                // Shanghai/Shenzhen markets, and is otherwise shown for Beijing A
                                // shares or securities in the index list.
                                mi.Visibility = Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiCDR, Markets.QuitArrange) ? Visibility.Visible : Visibility.Collapsed;
                                if (mi.Visibility == Visibility.Collapsed) {
                                    if (SecurityToBlock.instance.IsBeiJingA(Security) || SecurityExtension.GetSecurityIndexList().Contains(Security)) {
                                        mi.Visibility = Visibility.Visible;
                                    }
                                }
                                // Whatever the market, the item is collapsed when the trend chart
                                // is hidden, and disabled while the trend chart is in multi-day
                                // mode.
                                if (trend_list[0].IsVisible) {
                                    if ((trend_list[0] as IChartGroupConfigurable).is_mulity_trend) {
                                        mi.IsEnabled = false;
                                    } else {
                                        mi.IsEnabled = true;
                                    }
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "涨停分析") {
                                // Limit-up, limit-down and important-event items show only on the
                                // trend chart and only for Shanghai A, Shenzhen A and
                                // ShanghaiRisk. Their check marks come from the trend chart even
                                // though the click handlers can also act on the candle chart.
                                if (trend_list[0].IsVisible) {
                                    mi.Visibility = Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                    mi.IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "跌停分析") {
                                if (trend_list[0].IsVisible) {
                                    mi.Visibility = Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                    mi.IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "重大事项") {
                                if (trend_list[0].IsVisible) {
                                    mi.Visibility = Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                    mi.IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_important_event;
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "浮窗拖动") {
                                // The drag check mark is read from whichever chart is visible.
                                // Because the click sets both charts to the same value, they
                                // normally agree.
                                if (trend_list[0].IsVisible) {
                                    var tmp = (trend_list[0] as Sdk.ModuleModel.i_set_dock_grid).is_can_move_float;
                                    if (tmp) {
                                        mi.IsChecked = true;
                                    } else {
                                        mi.IsChecked = false;
                                    }
                                } else {
                                    var tmp = (candle_list[0] as Sdk.ModuleModel.i_set_dock_grid).is_can_move_float;
                                    if (tmp) {
                                        mi.IsChecked = true;
                                    } else {
                                        mi.IsChecked = false;
                                    }
                                }
                            } else if (mi.Header.ToString() == Helpers.TryFindAppStringResource("Charting.SimplifyF10")) {
                                // This item is matched against the localized string for
                                // Charting.SimplifyF10 rather than a fixed Chinese header. It is
                                // shown only on the trend chart for Shanghai/Shenzhen A shares.
                                if (trend_list[0].IsVisible && _security.Market.IsOneOfShanghaiShenzhenStockA()) {
                                    var tmp = (trend_list[0] as IChartGroupConfigurable).is_show_simple_F10;
                                    if (tmp) {
                                        mi.IsChecked = true;
                                    } else {
                                        mi.IsChecked = false;
                                    }
                                    mi.Visibility = Visibility.Visible;
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "显示缺口") {
                                // The gap item shows only when the candle chart is visible.
                                mi.Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;
                            } else if (mi.Header.ToString() == "盘后固价") {
                                // The fixed-price item first needs a CYB/KCB security with the
                                // candle chart hidden. It is then collapsed again if the trend
                                // chart is hidden, and disabled in multi-day trend mode.
                                if (SecurityToBlock.instance.IsCYB_KCB(_security) && !candle_list[0].IsVisible) {
                                    mi.Visibility = Visibility.Visible;
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                                if (trend_list[0].IsVisible) {
                                    if ((trend_list[0] as IChartGroupConfigurable).is_mulity_trend) {
                                        mi.IsEnabled = false;
                                    } else {
                                        mi.IsEnabled = true;
                                    }
                                } else {
                                    mi.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "超级盘口") {
                                // Super handicap shows on the trend chart for A shares, B shares
                                // and CDRs. Anywhere else, or on the candle chart, it is
                                // collapsed.
                                if (trend_list[0].IsVisible && Security.Market.IsOneOfShanghaiShenzhenStockA()) {
                                    mi.Visibility = Visibility.Visible;
                                } else {
                                    if (trend_list[0].IsVisible &&
                                        (Security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(Security))) {
                                        mi.Visibility = Visibility.Visible;
                                    } else {
                                        mi.Visibility = Visibility.Collapsed;
                                    }
                                }
                                // menu_sep mirrors the super handicap item, so the separator does
                                // not stand alone once the item is hidden.
                                if (mi.Visibility == Visibility.Visible) {
                                    menu_sep.Visibility = Visibility.Visible;
                                } else {
                                    menu_sep.Visibility = Visibility.Collapsed;
                                }
                            } else if (mi.Header.ToString() == "涨跌幅计算方式") {
                                // The rise-calculation item needs the candle chart visible and
                                // is_show_rise_type set on it. Example: with the trend chart
                                // showing, it and both separators collapse.
                                mi.Visibility = candle_list[0].IsVisible && (candle_list[0] as IChartGroupConfigurable).is_show_rise_type ? Visibility.Visible : Visibility.Collapsed;
                                // The two separators around the rise items share that item's
                                // visibility, so no empty separator pair is left behind.
                                sep1.Visibility = mi.Visibility;
                                sep2.Visibility = mi.Visibility;
                            }
                        }
                    }
                }
            };
            // The handlers above are attached once per built menu, so their state is recomputed on
            // every opening of this returned menu.
            return display_menu;
        }
    }
}
