/*
 * Hosts market quotation sub-pages as the tabs of a header-less tab control, one tab per layout
 * key, and builds, switches and rebuilds them. Only the first tab's page is built in the
 * constructor; any other tab gets its page from QuoteSubPageFactory the first time it is selected.
 * GotoPageBySecurity maps a security to a page name, selects that tab through SetActiveTab and
 * reports the change to the registered ISubPageChanged. ResetQuotationPage rebuilds the pages
 * mapped from down-shifted markets, restarts widget data feeds, and re-sends the current page and
 * security. Change notifications reach nobody until SetSubpageChangedImpl has been called.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class QuotationLayout : UserControl
    {
        /// <summary>
        /// Receiver of page changes from GotoPageBySecurity; while it is null, navigation still
        /// selects tabs but notifies no one.
        /// </summary>
        private ISubPageChanged _subpageChangedImpl;
        /// <summary>
        /// Lets the first GotoPageBySecurity call notify even when SetActiveTab returns false, such
        /// as when the requested tab is the one already selected at start-up.
        /// </summary>
        private bool IsFirst { get; set; } = true;
        /// <summary>
        /// Passed to each sub-page created here as its float window dock grid.
        /// </summary>
        public Grid ParentGrid;
        /// <summary>
        /// 高速降级到普通行情的策略：sdk->Bonds, Fund... --> TO --> HS_STOCK
        /// </summary>
        private Dictionary<string, List<string>> _downShiftMarktToQuotationLayoutKeys = new Dictionary<string, List<string>>
        {
            { "HS_L2", new List<string>{ QuotationLayoutKeys.SHSZ, QuotationLayoutKeys.Bonds, QuotationLayoutKeys.Fund, QuotationLayoutKeys.REITs } },
        };
        /// <summary>
        /// Each tab's Header holds its layout key string, and the lookups below match on that key.
        /// </summary>
        public NoHeaderTabControl LayoutTab = new NoHeaderTabControl();
        public QuotationLayout(Grid parentGrid, EventMessageNotify OnMessageNotify)
        {
            ParentGrid = parentGrid;
            OnEventMessageNotify = OnMessageNotify;

            // Built eagerly because SelectedIndex is set to 0 before the SelectionChanged handler
            // is attached, so the lazy handler would never fill this first tab.
            var page = QuoteSubPageFactory.CreateSubPage(QuotationLayoutKeys.SHSZ);
            page.SetEventMessageHandler(OnEventMessageNotify);
            // The same notification follows every page creation in this class, right after the
            // handler is set.
            OnEventMessageNotify?.Invoke(MessageType.QuotationPagesGotoHistoryPageFailed, false, true);
            page.SetFloatwindowDockgrid(ParentGrid);
            // Tabs are appended in call order, so SHSZ is index 0 and the others follow in the
            // order listed.
            add_sub_page_tag(QuotationLayoutKeys.SHSZ, page);
            add_sub_page_tag(QuotationLayoutKeys.INDEX);
            add_sub_page_tag(QuotationLayoutKeys.Fund);
            add_sub_page_tag(QuotationLayoutKeys.IndexFuture);
            add_sub_page_tag(QuotationLayoutKeys.hongkong);
            add_sub_page_tag(QuotationLayoutKeys.global);
            add_sub_page_tag(QuotationLayoutKeys.USA);
            add_sub_page_tag(QuotationLayoutKeys.UK);
            add_sub_page_tag(QuotationLayoutKeys.Block);
            add_sub_page_tag(QuotationLayoutKeys.YesterdayUpperBlock);
            add_sub_page_tag(QuotationLayoutKeys.Exchange);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoard);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoardIndex);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoardT);
            add_sub_page_tag(QuotationLayoutKeys.GoldSpot);
            add_sub_page_tag(QuotationLayoutKeys.Bonds);
            add_sub_page_tag(QuotationLayoutKeys.NewQuotationOrMarketDefault);
            add_sub_page_tag(QuotationLayoutKeys.FuturesIndex);
            add_sub_page_tag(QuotationLayoutKeys.OtcFund);
            add_sub_page_tag(QuotationLayoutKeys.FuturesIndexContract);
            add_sub_page_tag(QuotationLayoutKeys.LondonGold);
            add_sub_page_tag(QuotationLayoutKeys.REITs);
            add_sub_page_tag(QuotationLayoutKeys.HSGT);
            add_sub_page_tag(QuotationPageKeys.USTM);
            LayoutTab.SelectedIndex = 0;
            LayoutTab.SelectionChanged += new SelectionChangedEventHandler((sender, e) =>
            {
                var tabitem = LayoutTab.SelectedItem as TabItem;
                if (tabitem != null)
                {
                    // Lazy creation: a tab whose Content is null is filled from the factory, keyed
                    // by its header. A tab cleared through reset_sub_page_tag is filled again the
                    // next time it is selected.
                    if (tabitem.Content == null)
                    {
                        var page = QuoteSubPageFactory.CreateSubPage(tabitem.Header as string);
                        page.SetFloatwindowDockgrid(ParentGrid);
                        tabitem.Content = page;
                        page.SetEventMessageHandler(OnEventMessageNotify);
                        OnEventMessageNotify?.Invoke(MessageType.QuotationPagesGotoHistoryPageFailed, false, true);
                    }
                }
            });
            Content = LayoutTab;
        }

        /// <summary>
        /// 全局高速降级普通行情
        /// 删除&重建全局角标行情页面，如果是行情则取证券重跑消息，触发角标刷新；如果是非行情则触发角标刷新
        /// </summary>
        public void ResetQuotationPage(DownShiftEvent downShiftEvent)
        {
            // Invoke runs the work synchronously on the UI thread, so callers on other threads
            // wait for the rebuild to finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var item in downShiftEvent.DownMarketList)
                {
                    // Markets absent from the map are skipped; only "HS_L2" has an entry, which
                    // rebuilds four tabs.
                    if (_downShiftMarktToQuotationLayoutKeys.TryGetValue(item, out var titles))
                    {
                        foreach (var title in titles)
                        {
                            // The page is built and put into its tab right away, even if the tab
                            // had never been opened.
                            QuoteSubPageFactory.RemoveSubPage(title);
                            var page = QuoteSubPageFactory.CreateSubPage(title);
                            reset_sub_page_tag(title, page);
                            page.SetFloatwindowDockgrid(ParentGrid);
                            page.SetEventMessageHandler(OnEventMessageNotify);
                            OnEventMessageNotify?.Invoke(MessageType.QuotationPagesGotoHistoryPageFailed, false, true);
                        }
                    }
                }

                //提高降级兼容性：ModuleModel.PageName,KeyboardElfResultCastArgs,ModuleModel.PageName
                #region 将要删除
                Logger.Info($"redraw page: {Sdk.ModuleModel.ModuleHost.CurrentPageName}, security: {Helpers._Security}", true);
                // Captured before the casts so the second cast can restore it after the first one
                // sets BadSecurity.
                var security = Helpers._Security;
                var kw_args = new Sdk.KeyboardElfResultCastArgs
                {
                    securities = new List<Security>(),
                    new_security = Security.BadSecurity
                };
                // The widget restarts are queued at idle priority, so they run after this Invoke
                // body, including GotoPage and both casts, has finished.
                RefreshPage();
                Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Sdk.ModuleModel.ModuleHost.CurrentPageName, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(kw_args, Application.Current.MainWindow);
                // The same args object is reused, so the two casts send BadSecurity and then the
                // saved security, both with an empty securities list.
                kw_args.new_security = security;
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(kw_args, Application.Current.MainWindow);
                #endregion
            });
        }

        /// <summary>
        /// 走页面原始重启页面逻辑
        /// </summary>
        private void RefreshPage()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Walks the visual tree below this control, so only widgets of pages currently
                // attached to it are restarted.
                var allwidgets = VirtualTreeHelpers.FindVisualWigetChildren<Sdk.ModuleModel.Widget>(this);
                foreach (var widget in allwidgets)
                {
                    widget.RestartDataFeed();
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        
        }

        public string GotoPageBySecurity(Security security)
        {
            // The page name doubles as the tab header key, and it is returned whether or not the
            // tab switched.
            string page = FutureHelper.GetPageNameBySecury(security);
            // Example: the first call for the already selected SHSZ tab gets false from
            // SetActiveTab, but IsFirst still lets it notify.
            if (SetActiveTab(page) || IsFirst)
            {
                IsFirst = false;
                _subpageChangedImpl?.ChangePage(security, page);
            }
            return page;
        }

        public void SetSubpageChangedImpl(ISubPageChanged subpageChanged)
        {
            _subpageChangedImpl = subpageChanged;
        }

        public bool SetActiveTab(string Key)
        {
            // Only the first tab whose header equals Key is handled; the break ends the search
            // when that tab is already selected.
            foreach (var t in LayoutTab.Items)
            {
                TabItem tab = t as TabItem;
                if (tab.Header as string == Key)
                {
                    if (tab.IsSelected)
                    {
                        // 几个情况会导致这个分支，Key字符串缓解了这个问题，但仍不是好的解
                        // 1、窗口内有两个不同市场的行情页，这两个行情页相互切换，SubPage的TabHeader是市场名，两个行情页的市场名相同
                        // 因为SHSZQuotationSubPageWrapper和NewQuotationSubPageWrapper都有"沪深市场"
                        // 2、修改市场以后，例如要求设置资金行情或者期权行情
                        // 3、Page有以下几个区别：quotationpage(depth|curve) | newquotationpage | marketpage | marketcustomizepage
                    }
                    else
                    {
                        // Setting IsSelected raises SelectionChanged, which creates the page if
                        // the tab is still empty.
                        tab.IsSelected = true;
                        return true;
                    }
                    break;
                }
            }
            // Reached when no tab matches or the matching tab was already selected. It returns
            // true while the control is hidden so callers still notify, and false when it is
            // visible.
            if (!IsVisible)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Adds a tab with no content, so its page is created on first selection.
        /// </summary>
        public void add_sub_page_tag(string name)
        {
            add_sub_page_tag(name, null);
        }

        public void add_sub_page_tag(string name, object content)
        {
            TabItem ti = new TabItem
            {
                Header = name,
                Content = content
            };
            LayoutTab.Items.Add(ti);
        }

        /// <summary>
        /// Every tab whose header matches name gets the new content, not just the first. The
        /// one-argument overload clears it, and the lazy handler refills it on the next selection.
        /// </summary>
        public void reset_sub_page_tag(string name, object content)
        {
            foreach (var i in LayoutTab.Items)
            {
                var sub_tab = i as TabItem;
                if (sub_tab != null && sub_tab.Header != null && sub_tab.Header == name)
                {
                    sub_tab.Content = content;
                }
            }
        }

        public void reset_sub_page_tag(string name)
        {
            reset_sub_page_tag(name, null);
        }

        /// <summary>
        /// Returns null when nothing is selected, when the selected tab has no page yet, or when
        /// its content is not a QuotationSubPage.
        /// </summary>
        public QuotationSubPage get_current_page()
        {
            if (LayoutTab.SelectedItem == null)
            {
                return null;
            }
            return (LayoutTab.SelectedItem as TabItem).Content as QuotationSubPage;
        }
        /// <summary>
        /// Returns the first tab with this header; its page may be null if that tab has never been
        /// selected.
        /// </summary>
        public QuotationSubPage GetPageByName(string name)
        {
            foreach (var i in LayoutTab.Items)
            {
                TabItem t = i as TabItem;
                if (t.Header.ToString() == name)
                {
                    return t.Content as QuotationSubPage;
                }
            }
            return null;
        }
        /// <summary>
        /// Every page created here gets this handler, and it is also invoked after each creation.
        /// </summary>
        public EventMessageNotify OnEventMessageNotify { get; set; }
    }
}
