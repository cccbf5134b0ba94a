/*
 * Runs the legacy quotation screen: a FuturesLayout root wraps a QuotationLayout, whose selected
 * tab supplies the QuotationSubPage that draws the charts and panels. Security switches arrive
 * through the global keyboard-elf cast command. Each cast sets the page's security, pushes it to
 * grouped child widgets and plugins, records recent browsing, and hands the args to the shown
 * sub-page and the left side bar. The last cast's args stay in pre_args, and their list, index,
 * block and sort are reused for wheel and PageUp/PageDown stepping and for multi-stock jumps. The
 * page also captures and restores a navigation target (market, code and period) and tells an
 * external trade window when the page changes.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Debug;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorKeyInput = Weldalio.Sdk.BratenorKeyInput;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using PageNames = Weldalio.Context.Misc.PageNames;
using BlockExtension = Weldalio.Sdk.BlockExtension;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Quotation screen page; besides its layout it answers tab switches from ChangePageShowTab,
    /// down-shift resets, MCP tool listing and native navigation capture and restore.
    /// </summary>
    public class QuotationPage : WidgetLayout, IChangePageShowTab,
                                 ISubPageChanged,
                                 IPageRecordSettable,
                                 IDownShiftPage,
                                 IMcpCapabilityProvider,
                                 INativeNavigationPage
    {
        /// <summary>
        /// Outer layout, created in the constructor and set as Child; it is also the root searched
        /// for a focusable control after F10.
        /// </summary>
        private FuturesLayout RootLayouter;
        /// <summary>
        /// Owns the tabs; its get_current_page result is what SubPage returns, and its status
        /// callback is QuotationSubPage_OnPageStatusChanged.
        /// </summary>
        private QuotationLayout main_layout;

        /// <summary>
        /// Returns null while the page has no valid security or the current sub-page is missing or
        /// not loaded, so only a fully shown page can be captured. Market and code are stored as
        /// strings, and a period id is recorded only when the trend, candle or tick view is
        /// showing; otherwise PeriodId stays null and restoring leaves the period untouched.
        /// </summary>
        public NativeTarget CaptureNavigationTarget()
        {
            if (Security.IsNullOrBad(security))
            {
                return null;
            }

            var sub = SubPage;
            if (sub == null || !sub.IsLoaded)
            {
                return null;
            }

            return new NativeTarget
            {
                PrimaryPageId = PageNames.QuotationPage,
                Context = new NativeContext
                {
                    Security = new NativeSecurity
                    {
                        Market = security.Market.ToString(),
                        Code = security.Code.ToString()
                    },
                    PeriodId = (sub.IsTrendVisible || sub.IsCandleVisible || sub.IsTickVisible)
                        ? sub.GetCurrentPeriod().GetRealId().ToString()
                        : null
                }
            };
        }

        /// <summary>
        /// Returns null on success and otherwise a short error key, checked in order: deeper page
        /// ids, missing security fields, an invalid security, an unknown period, then a page that
        /// is not ready. The security is applied through the same cast command as any other switch,
        /// and the period is applied afterwards on the sub-page.
        /// </summary>
        public async Task<string> RestoreNavigationContextAsync(NativeTarget target)
        {
            // Only the primary page is restorable here; any secondary or tertiary page id is
            // refused before anything changes.
            if (target.SecondaryPageId != null || target.TertiaryPageId != null)
            {
                return "quotation_legacy_panel_target";
            }

            var securityContext = target.Context?.Security;
            if (securityContext == null ||
                string.IsNullOrEmpty(securityContext.Market) ||
                string.IsNullOrEmpty(securityContext.Code))
            {
                return "quotation_security_missing";
            }

            var restoredSecurity = new Security(securityContext.Market, securityContext.Code);
            if (Security.IsNullOrBad(restoredSecurity))
            {
                return "quotation_security_invalid";
            }

            var periodId = target.Context?.PeriodId;
            // Day is only a placeholder; when no period id was captured the period step below is
            // skipped, so the sub-page keeps whatever period it already shows.
            Period restoredPeriod = Periods.day;
            if (periodId != null)
            {
                // Candidates are the periods Helpers lists for display plus trend, tick and day,
                // matched on the string of GetRealId. The first match is taken, so a period that
                // appears twice in the candidates is still accepted.
                var periodCandidates = Helpers.GetShowPeriods(false)
                    .Select(value => value)
                    .Concat(new[] { Periods.trend, Periods.tick, Periods.day });
                var matchedPeriods = periodCandidates
                    .Where(value => value.GetRealId().ToString() == periodId)
                    .ToList();
                if (matchedPeriods.Count == 0)
                {
                    return "quotation_period_unavailable";
                }

                restoredPeriod = matchedPeriods[0];
            }

            // Switching runs through the cast command so handled_keyboard_event does all the usual
            // work; from_type QuotationNextPage also makes that handler pass the args on to the
            // sub-page's IkeyboardHandle.
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(
                new KeyboardElfResultCastArgs
                {
                    new_security = restoredSecurity,
                    securities = new List<Security> { restoredSecurity },
                    index = 0,
                    total_count = 1,
                    source = this,
                    from_type = where_from_type.QuotationNextPage
                },
                Application.Current.MainWindow);
            // Awaiting an empty action at Loaded priority lets the queued work at higher priority
            // run first, so SubPage is read after the switch has been laid out.
            await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);

            if (SubPage == null)
            {
                return "quotation_page_not_ready";
            }

            if (periodId != null)
            {
                // The matched period is applied only when one was captured; the second yield lets
                // the period change settle before success is reported.
                SubPage.change_period_and_button(restoredPeriod);
                await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);
            }

            return null;
        }

        /// <summary>
        /// Order matters: the root layout must exist before QuotationLayout is built on it, the
        /// layout is placed inside the root, and the root becomes Child last. Four global command
        /// bindings are hooked here, and the keyboard-elf cast is the entry for every security
        /// switch.
        /// </summary>
        public QuotationPage()
        {
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
            this.MouseWheel += new MouseWheelEventHandler(HandleMouseWheel);
            RootLayouter = MakeRootLayouter();

            // Panel visibility changes reported by the layout come back through this callback.
            main_layout = new QuotationLayout(RootLayouter, new EventMessageNotify(QuotationSubPage_OnPageStatusChanged));
            // Sub-page changes are reported to this page through ISubPageChanged.
            main_layout.SetSubpageChangedImpl(this);

            RootLayouter.SetContent(main_layout);

            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += new ExecutedRoutedEventHandler(handled_keyboard_event);
            ConsoleCommands.active_f10_command.command_binding.Executed += new ExecutedRoutedEventHandler(handled_active_f10_event);
            ConsoleCommands.ShowCustomPageWindowCommond.command_binding.Executed += new ExecutedRoutedEventHandler(HandledShowCustomPageWindow);
            // The module toolbox command only shows the custom widget setting box; it carries no
            // parameter.
            ConsoleCommands.OpenModuleToolBoxCommand.command_binding.Executed += (s, e) =>
            {
                CustomPageManager.Instance.CustomWidgetSettingBox.Show();
            };

            Child = RootLayouter;
        }


        /// <summary>
        /// Nothing happens unless the event lists at least one market. The security is set to
        /// BadSecurity before the layout resets, so ShowStickyWindow and goto_multi_stock_page do
        /// nothing until a new cast sets a valid one.
        /// </summary>
        public void ResetQuotationPage(DownShiftEvent downShiftEvent)
        {
            if (downShiftEvent.DownMarketList.Count > 0)
            {
                security = Security.BadSecurity;
                main_layout.ResetQuotationPage(downShiftEvent);
            }
        }

        /// <summary>
        /// Handles one status per call, with visible as the new state. isWriteFile false applies
        /// the change to the UI only, without storing it or refreshing the bottom button. Any
        /// exception is logged at Info level and swallowed, so one failing sub-page does not break
        /// the layout's callback.
        /// </summary>
        private void QuotationSubPage_OnPageStatusChanged(MessageType status, bool visible = false, bool isWriteFile = true)
        {

            try
            {
                var strmsg = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                if (status == MessageType.RightLayouterVisibleChanged)
                {
                    if (isWriteFile)
                    {
                        SetPersonalString("quotation_page_right_button", visible);
                    };
                    // The right panel state is applied to every sub-page the factory has made, not
                    // only the shown one, so switching tabs keeps the same state.
                    foreach (KeyValuePair<string, QuotationSubPage> item in QuoteSubPageFactory.GetPages())
                    {
                        if (item.Value.right_layouter != null)
                        {
                            item.Value.SetRightLayouterVisible(visible, true);
                        }
                    }

                }
                // The left panel state is only stored here; no sub-page is changed.
                if (status == MessageType.LeftLayouterVisibleChanged)
                {
                    if (isWriteFile)
                    {
                        SetPersonalString("quotation_page_left_button", visible);
                    };
                }
                if (status == MessageType.BottomLayouterVisibleChanged)
                {
                    // The bottom panel is not hidden: the first WidgetContainer inside each
                    // sub-page's bottom layouter is collapsed or expanded instead.
                    foreach (KeyValuePair<string, QuotationSubPage> item in QuoteSubPageFactory.GetPages())
                    {
                        if (item.Value.bottom_layouter != null)
                        {
                            if (visible)
                            {
                                item.Value.bottom_layouter.GetFirstVisualChild<WidgetContainer>().SetCollapsed(false);  //显示下方的layout
                            }
                            else
                            {
                                item.Value.bottom_layouter.GetFirstVisualChild<WidgetContainer>().SetCollapsed(true);

                            }
                        }
                    }
                    if (isWriteFile)
                    {
                        SetPersonalString("quotation_page_bottom_button", visible);
                        // After storing the state, the current sub-page refreshes its bottom
                        // button to match.
                        SubPage.ChangedBottomBtnStatus();
                    }
                }
                //用于响应任务重置
                if (status == MessageType.TaskRestCallBack)
                {
                    // Task reset sets the Visibility of each bottom layouter itself, unlike the
                    // bottom-panel case, which collapses the container inside it.
                    foreach (KeyValuePair<string, QuotationSubPage> item in QuoteSubPageFactory.GetPages())
                    {
                        if (item.Value.bottom_layouter != null)
                        {
                            item.Value.bottom_layouter.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Info($"QuotationSubPage_OnPageStatusChanged => {ex.Message}", true);
            }

        }

        /// <summary>
        /// The collapsed_button value under the SHSZ key is a comma-separated list of panel keys,
        /// and a key in the list means that panel is collapsed. Showing a panel removes its key,
        /// and hiding one appends it. For example, with "a,quotation_page_left_button" stored,
        /// showing the left panel writes "a"; with "a" stored, hiding the bottom panel writes
        /// "a,quotation_page_bottom_button".
        /// </summary>
        private void SetPersonalString(string ConfigString, bool visible)
        {
            var strmsg = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
            if (visible && strmsg.Contains(ConfigString))
            {
                var list = strmsg.Split(',').ToList();
                // The value is written back only when an exact list item was removed.
                if (list.Remove(ConfigString))
                {
                    personal_center.instance.SetValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", string.Join(",", list), false);
                }
            }
            else if (!visible && !strmsg.Contains(ConfigString))
            {
                personal_center.instance.SetValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", strmsg + "," + ConfigString, false);
            }
        }

        private async void InitMainContrastData()
        {
            await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
        }

        /// <summary>
        /// Read from the layout on each access, so a local copy holds the tab that was current when
        /// it was read.
        /// </summary>
        public QuotationSubPage SubPage
        {
            get
            {
                return main_layout.get_current_page();
            }
        }

        /// <summary>
        /// Records the action, switches the sub-page to F10, then defers focus to the next Loaded
        /// event, because this command can fire before the window is shown.
        /// </summary>
        void handled_active_f10_event(Object sender, ExecutedRoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionInPage(25119, BratenorInputDevice.keyboard, BratenorUserInput.hotkey, BratenorBurying.none, "个股.个股资料_报价列表_F10");
            SubPage.change_page("F10");
            //使用Loaded事件聚焦, F10 在窗口显示前被触发，聚焦需要在加载后对DataGrid进行聚焦
            Loaded += HandleLoadedAfterActiveF10;
        }

        /// <summary>
        /// The command parameter is passed on as cast args; a parameter of any other type arrives
        /// as null.
        /// </summary>
        void HandledShowCustomPageWindow(Object sender, ExecutedRoutedEventArgs e)
        {
            CustomPageWindowManager.Instance.ShowWindowCommand(e.Parameter as KeyboardElfResultCastArgs);
        }

        /// <summary>
        /// Unhooks itself first so it runs once per F10 command, then focuses the first focusable
        /// control found under the root layout.
        /// </summary>
        private void HandleLoadedAfterActiveF10(object sender, EventArgs e)
        {
            //聚焦到当前DataGrid，否则会对辅助面板的选中产生影响
            Loaded -= HandleLoadedAfterActiveF10;
            var focusedTo = Weldalio.Sdk.Util.VirtualTreeHelpers.FindFocusableControl(RootLayouter);
            if (focusedTo != null)
            {
                focusedTo.Focus();
            }
        }

        /// <summary>
        /// Main handler for the cast command; the parameter is expected to be
        /// KeyboardElfResultCastArgs. It sets globals first, navigates the layout, pushes the
        /// security to children, forwards the args to the sub-page, then informs the left side bar.
        /// </summary>
        void handled_keyboard_event(Object sender, ExecutedRoutedEventArgs e)
        {
            var castor_arg = (e.Parameter as KeyboardElfResultCastArgs);

            // Casts from the AI data model may carry a "periods" extra parameter naming the
            // sub-page to open; the normal switch still follows.
            if (castor_arg.from_type == where_from_type.AIDataModelManager)
            {
                if (castor_arg.extra_params != null &&
                    castor_arg.extra_params.TryGetValue("periods", out object periodsvalue))
                    SubPage.change_page(periodsvalue.ToString());
            }

            Security value = castor_arg.new_security;
            // Industry quadrant casts only open F10 and return before any security or state
            // changes.
            if (castor_arg.from_type == where_from_type.IndustryQuadrantListToQuotation)
            {
                WeldalioBratenor.Current.SendActionInPage(25119, BratenorInputDevice.keyboard, BratenorUserInput.hotkey, BratenorBurying.none, "个股.个股资料_报价列表_F10");
                SubPage.change_page("F10");
                return;
            }

            //如果item为空，并且没有进入过的话，指定一个默认的代码。
            if (value == null || Security.IsNullOrBad(value))
            {
                // The first cast that carries no valid security gets a fixed default code, so the
                // page has something to show; after that, an empty cast is ignored.
                if (IsFirstGotoPage)
                {
                    value = new Security("USZA300033");
                    castor_arg.new_security = value;
                }
                else
                {
                    IsFirstGotoPage = false;
                    return;
                }
            }

            //表示不是第一次跳转，正常流程就是直接在报价中切换股票。
            IsFirstGotoPage = false;

            //更新当前页公共代码
            BratenorData.current_security = value;

            // Global current-security holders are updated before the comparison with the page's
            // own security.
            Helpers._Security = value;
            // The layout navigates only when the security differs, and Record keeps the name of
            // the sub-page it went to.
            if (security != value)
            {
                string pageName = main_layout.GotoPageBySecurity(value);
                if (Record != null)
                    Record.SubPageName = pageName;
            }
            // If the selected tab's content is not an ISubPageHandlers, the handler stops here,
            // after the globals are set but before pre_args is replaced.
            object subPage = (main_layout.LayoutTab.SelectedItem as TabItem)?.Content;
            if (subPage is not ISubPageHandlers handle)
            {
                return;
            }

            if (IsVisible)
            {
                // While the page is visible, a ChangeCurrentPage cast is treated as keyboard-elf
                // navigation.
                if (castor_arg.from_type == where_from_type.ChangeCurrentPage)
                {
                    castor_arg.from_type = where_from_type.KeyboardElfNavigation;
                }
            }

            castor_arg.isVisible = IsVisible;
            // The same args object is kept, so later stepping in handle_to_next_code changes it in
            // place.
            pre_args = castor_arg;

            // Children, warnings and the recent list are updated only on a real change; otherwise
            // only the sub-page handler runs.
            if (security != value)
            {
                security = value;
                //更新预警信息
                WarnController.Instance.Security = value;
                // Browsing from the recent block itself does not add to the recent list, so
                // stepping through that list does not change it.
                if (!pre_args.block.Equals(Blocks.my_recent))
                {
                    //添加最近浏览
                    UserConfig.Current.add_recent_browser_security(value, pre_args.block);
                }
                // While hidden, the tree search runs on a background task and the assignment is
                // queued at Loaded priority on the UI thread; this branch updates
                // ISecuritySettable children only, not plugins.
                if (!IsVisible)
                {
                    var sub_navs = Task.Factory.StartNew(() =>
                    {
                        return (subPage as DependencyObject).FindLogicChildren<ISecuritySettable>();
                    });
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(async () =>
                    {
                        // The security is captured before the await, so the queued action sets the
                        // value this cast carried.
                        var currentSecurity = value;
                        var settables = await sub_navs;
                        FindChildAndSetSecurity(currentSecurity, settables);
                    }));
                }
                else
                {
                    // While visible, both settable widgets and plugin widgets are updated at once,
                    // before the sub-page handler runs.
                    var settables = (subPage as DependencyObject).FindLogicChildren<ISecuritySettable>();
                    FindChildAndSetSecurity(value, settables);

                    var pluginBusinesses = (subPage as DependencyObject).FindLogicChildren<IPluginBusiness>();
                    FindNewPluginChildAndSetSecurity(value, pluginBusinesses);
                }

                // The sub-page handler gets the original sender and event after the children
                // already show the new security.
                handle.handled_keyboard_event(sender, e);
            }
            else
            {
                handle.handled_keyboard_event(sender, e);
            }

            // For a bad block or for block-module, navigation-button and next-page casts, the
            // sub-page also receives pre_args through IkeyboardHandle when it implements it.
            if (pre_args.block == Blocks.bad || pre_args.from_type == where_from_type.BlockModule || pre_args.from_type == where_from_type.NavigationButtonClick
                || pre_args.from_type == where_from_type.QuotationNextPage)
            {
                (default_castor as IkeyboardHandle)?.OnkeyboardHandle(sender, pre_args);
            }

            // The left side bar learns of every cast that gets this far through its own command on
            // the main window.
            LeftSideBarChangeEventArgs leftSideBarChangeEventArgs = new LeftSideBarChangeEventArgs();
            leftSideBarChangeEventArgs.PreArgs = pre_args;
            ConsoleCommands.LeftSideBarChangeCommand.command.Execute(leftSideBarChangeEventArgs, Application.Current.MainWindow);
            // A visit is queued only while the page is visible.
            if (IsVisible)
            {
                NavigationHooks.QueueVisit();
            }
        }

        /// <summary>
        /// Sets Security only on children that are IGroupable with CastGroup InLayout and are not
        /// this page; a null or empty sequence returns at once.
        /// </summary>
        private void FindChildAndSetSecurity(Security value, IEnumerable<ISecuritySettable> settables)
        {
            if (settables == null || settables.ToList().Count == 0)
            {
                return;
            }

            foreach (var settable in settables)
            {
                //只有基于GroupBox包裹的，才设置报价，其它情况设置报价就没有出口
                if (settable is IGroupable)
                {
                    var table = settable as IGroupable;
                    if (table.CastGroup == WidgetGroups.InLayout && table != this)
                    {
                        settable.Security = value;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same filter as FindChildAndSetSecurity but skips plugins that are also
        /// ISecuritySettable, since those were already set there, so no widget receives the
        /// security twice. The rest get a PluginSecurityArgs message with CastSecurity set.
        /// </summary>
        private void FindNewPluginChildAndSetSecurity(Security value, IEnumerable<IPluginBusiness> pluginBusinesses)
        {
            if (pluginBusinesses == null || !pluginBusinesses.Any())
            {
                return;
            }

            foreach (var businesses in pluginBusinesses)
            {
                if (
                //只有基于GroupBox包裹的，才设置报价，其它情况设置报价就没有出口
                businesses as IGroupable is IGroupable table &&
                table.CastGroup == WidgetGroups.InLayout &&
                table != this &&
                !(businesses is ISecuritySettable)) // 不再处理ISecuritySettable，统一在FindChildAndSetSecurity接口中进行处理
                {
                    businesses.ReceviceMessage(new PluginSecurityArgs(null, null) { CastSecurity = value });
                }
            }
        }


        /// <summary>
        /// The setter ignores null, so _security can't become null; each accepted value pushes a
        /// debug test event tagged with the current sub-page name, or the page Name when there is
        /// no sub-page.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (value != null)
                {
                    _security = value;
                    DebugMenu.PushTestEvent(SubPage == null ? Name : SubPage.page_name, value);
                }
            }
        }

        Security _security = Security.BadSecurity;    //设置初始化报价空，入口正常不会进入[防止调用invoke的时候，属性报空]
        /// <summary>
        /// True until the first cast is handled; it decides whether an empty cast falls back to the
        /// default code.
        /// </summary>
        bool IsFirstGotoPage = true;
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();  //快捷切换入口的argv

        /// <summary>
        /// Where the page's casts also go and whose security stands in for a cast that names none: the sub-page
        /// shown (the page has no list of its own; the main window's left side bar hears the casts by command).
        /// </summary>
        private ISecurityCastable default_castor => SubPage;

        /// <summary>
        /// Receives the sub-page name each time a cast makes the layout navigate.
        /// </summary>
        public TimeRecord Record { get; set; }

        #region Field

        /// <summary>
        /// Used for both rows and columns of the multi-stock grid; Ctrl+4, Ctrl+9 and Ctrl+6 set it
        /// to 2, 3 and 4.
        /// </summary>
        public int multi_stock_row_count = 2;

        SortCollection sortCollection = new SortCollection();

        #endregion

        private FuturesLayout MakeRootLayouter()
        {
            var result = new FuturesLayout();
            return result;
        }

        /// <summary>
        /// Moves to the next period in the sorted display list, or the previous one when isPositive
        /// is false. It works only when the candle or tick view shows and the period is not trend.
        /// The loop marks the current entry, then takes the next entry that is allowed for the
        /// market. If nothing follows, next_period stays day, so the cycle wraps to day. For
        /// example, with the order A, B, day, C: from B the result is day, and from C the loop ends
        /// and day is chosen.
        /// </summary>
        public void change_to_next_period(bool isPositive = true)
        {
            QuotationSubPage sub_page = SubPage;
            if (!sub_page.IsCandleVisible && !sub_page.IsTickVisible)
            {
                return;
            }

            Period pre_period = sub_page.GetCurrentPeriod();
            if (pre_period == Periods.trend)
            {
                return;
            }

            bool flag = false;
            Period next_period = Periods.day;
            // Starting from day in the candle view arms the flag at once, so the first allowed
            // entry in the list is chosen.
            if (sub_page.IsCandleVisible && pre_period.Equals(Periods.day))
            {
                flag = true;
            }


            List<Period> list_period = Helpers.GetShowPeriods(false);

            list_period = Helpers.sort_list_period(list_period);

            //do for each
            if (!isPositive)
            {
                // Reversing the sorted list makes the same walk step backwards, which is what
                // Ctrl+F8 uses.
                list_period.Reverse();
            }

            foreach (var period in list_period)
            {
                if (flag)
                {
                    //港股没有tick
                    if (((period == Periods.tick && !security.Market.IsChinaFutures())
                            || (period.IsSecond && !security.Market.IsHasSecondPeriodChinaFutures()))) //排除没有秒级别的
                    {
                        continue;
                    }
                    // Landing on candle_financial ends the search but leaves next_period at day.
                    if (period != Periods.candle_financial)
                    {
                        next_period = period;
                    }
                    flag = false;
                    break;
                }
                if ((sub_page.IsCandleVisible && pre_period == period) ||
                   (sub_page.IsTickVisible && period == Periods.tick))
                {
                    flag = true;
                }
            }
            SubPage.change_period_and_button(next_period);
        }

        /// <summary>
        /// The cast code's string picks the sub-page. "08" on a visible candle view also moves to
        /// the next period, then still reaches the general branch. "05" on a hidden page first asks
        /// for the current security args and, if they are valid, opens this page and re-casts them
        /// before switching. It returns true for "05" and for chart casts that carry a time;
        /// otherwise it returns false.
        /// </summary>
        public bool ChangePageShowTab(KeyboardElfResultCastArgs args)
        {
            Security value = args.new_security;
            string name = value.Code.ToString();
            QuotationSubPage sub_page = SubPage;

            if (IsVisible && name == "08")
            {
                // 如果在报价页并且快捷键切换的主页，则显示下一个屏幕
                if (sub_page.IsCandleVisible)
                {
                    change_to_next_period();
                }
            }
            if (name == "05")
            {
                if (!IsVisible)
                {
                    KeyboardElfResultCastArgs temp_args = new KeyboardElfResultCastArgs();
                    ConsoleCommands.get_security_args_command.command.Execute(temp_args, Application.Current.MainWindow);
                    if (!Security.IsNullOrBad(temp_args.new_security))
                    {
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(temp_args, Application.Current.MainWindow);
                    }
                }
                sub_page.change_page(name);
                return true;
            }
            else
            {
                sub_page.change_page(name);
                // Chart_TL casts must carry extra_params, since TryGetValue is called on it
                // directly.
                if (args.from_type == where_from_type.Chart_TL && args.extra_params.TryGetValue("location_time", out object time))
                {
                    // When parsing fails, context_time keeps the default DateTime value, and that
                    // value is still passed to the candle view.
                    DateTime.TryParse(time.ToString(), out var context_time);
                    sub_page.changeCandleCurrentTime(context_time);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills the belongs window with the current security and an empty name, setting IsExposed
        /// from the argument.
        /// </summary>
        private async Task set_belongs_header(bool isexpose)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                IsExposed = isexpose,
                securityName = "",
                security = security
            });
        }
        /// <summary>
        /// Window Loaded handler form: it sets the same content without IsExposed, so the window
        /// refills once it has loaded.
        /// </summary>
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                securityName = "",
                security = security
            });
        }

        /// <summary>
        /// The wheel does nothing while a text box or rich text box has focus. A negative delta
        /// steps to the next security, and any other delta, zero included, steps to the previous
        /// one. Each step is bracketed by add and clear of the goto_page operation record.
        /// </summary>
        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //如果指标编辑状态下不支持滚轮切换
            if (Keyboard.FocusedElement != null && Keyboard.FocusedElement is TextBox
               || Keyboard.FocusedElement != null && Keyboard.FocusedElement is RichTextBox)
            {
                return;
            }

            if (e.Delta < 0)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.wheel);
                go_to_next_security(1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
            else
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.wheel);
                go_to_next_security(-1);
                BratenorData.clear_cur_to_module_op("goto_page");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tests keys in order and the first match wins; keys typed into text boxes are left alone,
        /// and anything unmatched goes to the sub-page.
        /// </summary>
        public async void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement is RichTextBox)
            {
                return;
            }

            QuotationSubPage q = SubPage;
            if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D4, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad4, ModifierKeys.Control))
            {
                this.multi_stock_row_count = 2;
                goto_multi_stock_page();
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D9, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad9, ModifierKeys.Control))
            {
                this.multi_stock_row_count = 3;
                goto_multi_stock_page();
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D6, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad6, ModifierKeys.Control))
            {
                this.multi_stock_row_count = 4;
                goto_multi_stock_page();
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.R, ModifierKeys.Control))
            {

                WeldalioBratenor.Current.SendActionNew(25218, new BratenorKeyInput()
                {
                    Ctrl_press = true,
                    Key_value = Key.R
                }, WeldalioBratenor.NoneMouse, "个股", "图表", "右键菜单", "所属板块");
                // The window is shown, filled, then its Loaded handler is removed before being
                // added, so repeated Ctrl+R presses keep a single subscription.
                var window = BelongsWindow.Current.getWindow();
                window.Show();
                await set_belongs_header(true);
                window.Loaded -= set_belongs_header;
                window.Loaded += set_belongs_header;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.Q, ModifierKeys.Alt))
            {
                WeldalioBratenor.Current.SendActionNew(25217, new BratenorKeyInput()
                {
                    Alt_press = true,
                    Key_value = Key.Q
                }, WeldalioBratenor.NoneMouse, "个股", "图表", "右键菜单", "股市便签");
                ShowStickyWindow();
            }
            else if (Weldalio.UI.Controls.KeyExtension.IsOneOf(e.Key, Key.F5, Key.Enter))
            {
                // F5 and Enter are passed to the sub-page as page names of the same text.
                q.change_page(e.Key == Key.F5 ? "F5" : "Enter");
                e.Handled = true;
            }
            else if (e.SystemKey == Key.F10)
            {
                q.change_page("F10");
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                // Space returns without being handled and without reaching the sub-page.
                return;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.F8, ModifierKeys.Control))
            {
                change_to_next_period(false);
            }
            else if (e.Key == Key.F8)
            {
                change_to_next_period();
            }
            else
            {
                // In WPF Next is the same key as PageDown, and Prior the same as PageUp. Stepping
                // happens only when focus is on a chart group or the main window; otherwise the
                // key goes to the sub-page.
                if (e.Key == Key.PageDown || e.Key == Key.Next)
                {
                    if (Keyboard.FocusedElement is Weldalio.DataVisualization.Interface.IRefactoryChartGroup || Keyboard.FocusedElement is Weldalio.DataVisualization.Interface.IMainChartGroupParamter || Keyboard.FocusedElement.Equals(Application.Current.MainWindow))
                    {
                        BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard,
                                                            BratenorUserInput.hotkey);
                        go_to_next_security(1);
                        BratenorData.clear_cur_to_module_op("goto_page");
                        e.Handled = true;
                        return;
                    }
                }
                if (e.Key == Key.PageUp || e.Key == Key.Prior)
                {
                    if (Keyboard.FocusedElement is Weldalio.DataVisualization.Interface.IRefactoryChartGroup || Keyboard.FocusedElement is Weldalio.DataVisualization.Interface.IMainChartGroupParamter || Keyboard.FocusedElement.Equals(Application.Current.MainWindow))
                    {
                        BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard,
                                                        BratenorUserInput.hotkey);
                        go_to_next_security(-1);
                        BratenorData.clear_cur_to_module_op("goto_page");
                        e.Handled = true;
                        return;
                    }
                }
                q.HandlePreviewKeyDown(sender, e);
            }
        }

        /// <summary>
        /// When the last cast had a bad block and no list, this builds one: the whole market of the
        /// current security, sorted ascending by full code. If the security is found there,
        /// pre_args gets that list, index and sort before stepping; otherwise it steps with
        /// whatever pre_args already holds.
        /// </summary>
        private async void go_to_next_security(int offset)
        {
            if (pre_args.block == Blocks.bad)
            {
                if (pre_args.securities == null || pre_args.securities.Count <= 0)
                {

                    if (Security.IsNullOrBad(pre_args.new_security))
                    {
                        //通过页面切换，页面没有销毁，跳转新页面后，切换失效问题，需要获取当前页面security属性
                        pre_args.new_security = !Security.IsNullOrBad(default_castor.Security) ? default_castor.Security : new Security("USZA", "300033");
                    }

                    var ee = await NewProtocol.DataCenter.RequestMarketSecurityListV2(pre_args.new_security.Market, 0, 0, QuoteFields.full_code, SortOrder.ASC);
                    var marketList = new MarketListReplyData(ee);

                    List<Security> list = marketList.securities;

                    if (list != null)
                    {
                        // A security not in the market list gives -1; the code then falls through
                        // to handle_to_next_code, which finds no usable list and does nothing.
                        int index = list.IndexOf(pre_args.new_security);
                        if (index >= 0)
                        {
                            pre_args.index = index;
                            pre_args.order = SortOrder.ASC;
                            pre_args.sort_id = QuoteFields.full_code;
                            pre_args.total_count = marketList.total_count;
                            pre_args.securities = list;
                            handle_to_next_code(offset);
                            return;
                        }
                    }
                }
            }

            handle_to_next_code(offset);
        }


        private void ShowStickyWindow()
        {
            if (Security.IsNullOrBad(security))
                return;
            WeldalioMarkHelper.ShowStickyWindow(security, "Common.Module.MyNotes", Application.Current.MainWindow);
        }

        /// <summary>
        /// Steps within the remembered list with no wrap-around. With 10 securities, index 9 and
        /// offset +1 gives 10, which is not below 10, so nothing happens; index 0 and offset -1
        /// also does nothing. A valid step updates pre_args in place and re-casts it as
        /// QuotationNextPage, so handled_keyboard_event performs the switch.
        /// </summary>
        private void handle_to_next_code(int offset)
        {
            if (pre_args.securities == null || pre_args.index + offset < 0 ||
                   pre_args.index + offset >= pre_args.securities.Count)
            {
                return;
            }

            pre_args.new_security = pre_args.securities[pre_args.index + offset];
            pre_args.index += offset;
            pre_args.source = this;
            // total_count is reset to the list length, so the count matches the list being
            // stepped.
            pre_args.total_count = pre_args.securities.Count;
            pre_args.from_type = where_from_type.QuotationNextPage;
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(pre_args, Application.Current.MainWindow);
        }


        /// <summary>
        /// Opens the multi-stock page, then raises events on the parent window: grid size, with
        /// rows and columns both multi_stock_row_count, and the security list. From the trend view
        /// it also asks for the trend period. With no parent window only the page switch happens.
        /// </summary>
        private void FutureProRiseSecuritiesEvent(Weldalio.Core.Block block, List<Security> securities, Security currentSecurity)
        {
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            var window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
            if (window != null)
            {
                window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.MutiStockCountChange, new MutiStockCountChangeArgs() { col = this.multi_stock_row_count, row = this.multi_stock_row_count });
                if (SubPage.IsTrendVisible)
                {
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.LastSecuritySet, new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.MutiStockPeriodChange, new MutiStockPeriodChangeArgs() { period = Periods.trend, cur_show_pack_name = "" });

                }
                else
                {
                    var currentPeriod = SubPage.GetCurrentPeriod();
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.LastSecuritySet, new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
                }
            }
        }

        /// <summary>
        /// Chooses where the multi-stock list comes from by pre_args.block. Local lists go straight
        /// to FutureProRiseSecuritiesEvent, and server-sorted replies end in ProcessSort. Whole
        /// markets, favourites, recent, user lists, focus blocks, compare lists, industries and
        /// futures markets each have their own branch; any other block gets its first 200
        /// securities from the server. An invalid page security stops it at once.
        /// </summary>
        private async void goto_multi_stock_page()
        {
            if (Security.IsNullOrBad(security)) return;

            if (pre_args.block == Blocks.bad || pre_args.block == Blocks.market_type)
            {
                // 少数市场下的代码操作列表可能没有办法获取，那在这边要去查找一下市场下的代码
                if (Security.IsNullOrBad(pre_args.new_security))
                    pre_args.new_security = default_castor.Security;

                var marketData = await NewProtocol.DataCenter.RequestMarketSecurityListV2(pre_args.new_security.Market, 0, 0, QuoteFields.full_code, SortOrder.ASC);

                var list = new MarketListReplyData(marketData);

                // The market list is shown under a block with the same id, labelled with the
                // market's Chinese name.
                FutureProRiseSecuritiesEvent(new Core.Block(pre_args.block.id, pre_args.new_security.Market.Info.Name.Zh_Cn), list.securities, security);
                return;
            }

            // By default the request covers the first 200 securities, in the last cast's order and
            // sort field.
            var args = new SortArgs(0, 200, pre_args.order, pre_args.sort_id, ExcludeOption.NONE, null, ExcludeBlockIds.NONE);

            // 对不同的板块获取不同的列表形式
            SortedCollectionReplyData reply_data = null;

            // 获取我的自选界面数据
            if (pre_args.block == Blocks.my_favourite && pre_args.sort_id == QuoteFields.zero)
            {
                var securities = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
                securities = pre_args.securities;

                FutureProRiseSecuritiesEvent(pre_args.block, securities, security);
            }
            // 在添加“最近浏览”类型请求代码，如果获取“最近浏览”的类型的排序数据，需要通过代码处理，不能让服务器处理
            else if (pre_args.block == Blocks.my_recent && pre_args.sort_id == QuoteFields.zero)
            {
                var securities = UserConfig.Current.securities;
                FutureProRiseSecuritiesEvent(pre_args.block, securities, security);
            }
            //当为自选或策略时，统一获取本地数据处理
            else if (BlockExtension.IsSelfBlockOrStrategyBlock(pre_args.block))
            {
                var securities = pre_args.securities;
                FutureProRiseSecuritiesEvent(pre_args.block, securities, security);
            }
            else if (pre_args.block == Blocks.my_recent)
            {
                var block_security = UserConfig.Current.securities;
                // An empty recent list ends the request with nothing shown.
                if (block_security.Count <= 0)
                {
                    return;
                }

                var ee = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(block_security, args);
                reply_data = new SortedCollectionReplyData(ee, args);
            }
            else if (pre_args.block == Blocks.local_securities)
            {
                //when block is user's block
                var block_security = pre_args.securities;
                if (block_security == null || block_security.Count <= 0)
                {
                    return;
                }
                // Bad sort args send the user list unsorted, with no server request.
                if (args.IsBad)
                {
                    //this showprorises securities
                    FutureProRiseSecuritiesEvent(pre_args.block, block_security, security);
                    return;
                }
                var ee = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(block_security, args);
                reply_data = new SortedCollectionReplyData(ee, args);
            }
            else if (pre_args.block == Blocks.my_favourite)
            {
                var list = await SelfStock.Query();
                // Favourites are sorted in full, with the count set to the list length rather than
                // 200.
                SortArgs sortArgs = new SortArgs(0, list.Count, pre_args.order, pre_args.sort_id, ExcludeOption.NONE, null, ExcludeBlockIds.NONE);
                //获取自选股列表的回包
                var ee = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(list, sortArgs);
                reply_data = new SortedCollectionReplyData(ee, sortArgs);
            }
            else if (
                pre_args.block == Blocks.jgc ||
                pre_args.block == Blocks.today_focus_block ||
                pre_args.block == Blocks.recent_focus_block
                )
            {
                if (pre_args.securities == null || pre_args.securities.Count <= 0)
                {
                    return;
                }

                FutureProRiseSecuritiesEvent(pre_args.block, pre_args.securities, security);
            }
            else if (pre_args.block == Blocks.china_hongkong_compare && (int)pre_args.sort_id.FieldID > 0)
            {
                var securities = await china_hongkong_compare_data.instance.get_stock_list();
                if (securities == null)
                {
                    return;
                }

                SortArgs _args = new SortArgs(0, securities.Count, pre_args.order, pre_args.sort_id, ExcludeOption.NONE, null, ExcludeBlockIds.NONE);

                var ee = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, _args);
                reply_data = new SortedCollectionReplyData(ee, _args);
                _args = null;
            }
            else if (pre_args.block == Blocks.china_hongkong_compare && (int)pre_args.sort_id.FieldID < 0)
            {
                //获取回包
                var list = await china_hongkong_compare_data.instance.get_stock_list();
                list = china_hongkong_compare_data.instance.get_hk_security_list(list);
                QuoteField c_sortid = (QuoteField)pre_args.sort_id;
                // A negative id picks a field in the Hong Kong list. (uint)0 - id wraps to the
                // unsigned pattern of -id; for example, an id of 5 gives 4294967291. A match on
                // latest sorts by latest, and every other value sorts by rise percentage.
                c_sortid = (c_sortid.FieldID == (uint)0 - (uint)QuoteFields.latest.FieldID) ?
                    QuoteFields.latest : QuoteFields.rise_percentage;

                SortArgs _args = new SortArgs(0, list.Count, pre_args.order, c_sortid, ExcludeOption.NONE, null, ExcludeBlockIds.NONE);

                var ee = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(list, _args);
                reply_data = new SortedCollectionReplyData(ee, _args);
                _args = null;
            }
            else if (pre_args.block == Blocks.industry_type)
            {
                // Industry lists need a valid security and good sort args; they request the first
                // 200 securities related to link_security.
                if (Security.IsNullOrBad(_security) || args.IsBad)
                {
                    return;
                }

                var data = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(
                       pre_args.link_security,
                       0,
                       200,
                        pre_args.sort_id as QuoteField,
                        pre_args.order);

                reply_data = new SortedCollectionReplyData(data);
            }
            else if (pre_args.block == Blocks.shang_futures ||
                    pre_args.block == Blocks.da_shang_futures ||
                    pre_args.block == Blocks.zheng_shang_futures ||
                    pre_args.block == Blocks.ShanghaiEngery)
            {
                // The window starts 200 before begin, never below 0, and spans 400 entries; with
                // begin 0 that is begin 0 and count 400.
                var sortCollection = await GetReqeustSecurityByMarket(pre_args.block, Math.Max(0, args.begin - 200), (short)(Math.Max(0, args.begin - 200) + 400), args);

                reply_data = new SortedCollectionReplyData(sortCollection.securities, sortCollection.total_count);
            }
            else if (pre_args.securities != null && pre_args.securities.Count > 200)
            {
                FutureProRiseSecuritiesEvent(pre_args.block, pre_args.securities, security);
                return;
            }
            else
            {
                if (args.IsBad)
                {
                    // 因为入口判断，列表大于200时界面隐藏报价，因此没有办法获取起始时间切换到多图界面，目前方案是当列表中所有列表大于两百时，切换到200，并按照当前列表进行多图跳转
                    if (pre_args.securities != null && pre_args.securities.Count > 0)
                    {
                        FutureProRiseSecuritiesEvent(pre_args.block, pre_args.securities, security);
                    }
                    return;
                }
                var ee = await NewProtocol.DataCenter.RequestSortedCollectionV2(pre_args.block.id, args);
                reply_data = new SortedCollectionReplyData(ee, args);
            }

            // Only branches that asked the server leave reply_data set.
            if (reply_data != null)
            {
                ProcessSort(reply_data);
            }
        }

        /// <summary>
        /// The ShanghaiEngery block, when not sorted by unusual_type, is fetched as a sorted block
        /// collection. Everything else is fetched as a market list, using the market that
        /// get_block_market maps from the block.
        /// </summary>
        private async Task<MarketListReplyData> GetReqeustSecurityByMarket(Block m_block, int begin, short Count, SortArgs sortArg)
        {
            //请求新数据
            if (m_block == Blocks.ShanghaiEngery && sortArg.sort_by != QuoteFields.unusual_type)
            {
                var ee = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.ShanghaiEngery.id, sortArg);
                var res_arg = new SortedCollectionReplyData(ee, sortArg);
                return new MarketListReplyData(res_arg.securities, res_arg.total);
            }
            else
            {
                Market market = null;
                get_block_market(m_block, ref market);

                var ee = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, begin, Count, sortArg.sort_by, sortArg.order);
                return new MarketListReplyData(ee);
            }
        }

        #region 同模块内请求数据

        //根据板块获取对应市场市场。
        private void get_block_market(Block m_block, ref Market market)
        {
            if (m_block == Blocks.shang_futures)
            {
                market = Markets.ShangHaiFutures;
            }
            else if (m_block == Blocks.da_shang_futures)
            {
                market = Markets.DaLianFutures;
            }
            else if (m_block == Blocks.zheng_shang_futures)
            {
                market = Markets.ZhengZhouFutures;
            }
        }


        #endregion

        //同个市场内的处理
        private void ProcessSort(SortedCollectionReplyData reply_data)
        {
            var realblock = pre_args.block;

            if (realblock == Blocks.local_securities)
            {
                realblock = new Block(realblock.id, "列表");
            }

            if (reply_data.securities == null || reply_data.securities.Count == 0)
            {
                FutureProRiseSecuritiesEvent(realblock, pre_args.securities, security);
                return;
            }

            FutureProRiseSecuritiesEvent(realblock, reply_data.securities, security);
        }


        /// <summary>
        /// Names the MCP tools this page offers; the list is fixed.
        /// </summary>
        public string[] GetMcpTools()
        {
            return new[] { "getCandlestickChartsInfo", "setAdjustPrice", "getStockInfoEvents" };
        }

        /// <summary>
        /// Acts only when GetFirstHandle does not return -1 for "Xiadan", and queues the
        /// notification on the dispatcher instead of running it inline.
        /// </summary>
        public void ChangePage(Security code, string PageName)
        {
            if (XiaDanHelper.GetFirstHandle("Xiadan") != -1)
            {
                base.Dispatcher.BeginInvoke(new Action<Security, string>(NotifyXiadanChanged), new object[] { code, PageName });
            }
        }

        /// <summary>
        /// Looks up the security's name from the realtime cache, uses an empty name when the reply
        /// lacks it, then sends the page-change protocol with the page name, code and name.
        /// </summary>
        public async void NotifyXiadanChanged(Security code, string PageName)
        {
            var reply_data26 = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { code }, new List<QuoteField> { QuoteFields.security_name }));
            string SecurityName = "";
            if (reply_data26.Data != null && reply_data26.Data.ContainsKey(code))
            {
                SecurityName = reply_data26.Data[code][QuoteFields.security_name]?.ToString();
            }
            Singleton<TradeProtocolFactory>.GetInstance().PageChange.CreateNotifyPageProtocol(PageName, code, SecurityName);
        }
    }
}
