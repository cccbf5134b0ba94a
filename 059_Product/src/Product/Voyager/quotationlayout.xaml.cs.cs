/*
 * Builds a tabbed quotation container on a WidgetLayoutSlider whose TabItems are identified by
 * header strings from QuotationLayoutKeys. The Shanghai/Shenzhen stock page and the Hong Kong page
 * are created up front, with Level2 or HK Level2 classes chosen by permission checks. Every other
 * tab starts empty and gets its page the first time it is selected: bond, fund and index pages are
 * kept in fields, and the rest come from QuotationSubPage.CreateSubPage, each creation raising
 * EventMessageNotifyed. set_condition maps a security to a tab key through MarketToKeys, and
 * set_avtive_tab selects that tab, carrying the previous page's chart info across. Lookups compare
 * header text, so header strings act as the tab identifiers.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows;
using System.Windows.Automation.Peers;
using Weldalio.Core;
namespace Product.Voyager
{ 
    /// <summary>
    /// Hosts all quotation sub pages as tabs and switches between them by key.
    /// </summary>
    public class quotationlayout: UserControl
    {
        //--an highly integrated control, acting like a page container
        private QuotationSubPage fundpage;
        /// <summary>
        /// Like fundpage, created on first selection of its tab and kept, so a later empty Content
        /// for the same tab is given this same page.
        /// </summary>
        private QuotationSubPage bondpage;
        private QuotationSubPage indexpage;
        /// <summary>
        /// Passed to every sub page through SetFloatwindowDockgrid, both eager and lazily built.
        /// </summary>
        public Grid ParentGrid;
        /// <summary>
        /// The field initializers run before the constructor body, so both permission checks are
        /// read once at construction and decide which page classes are used.
        /// </summary>
        private bool is_level2 = DataService.Current.auth_info.IsServicePermission(36, 1);
        private bool IsHKL2 = Helpers.IsHongKongLevel2();


        //--container object for multi quotation pages
        public WidgetLayoutSlider LayoutSlider = new WidgetLayoutSlider();

        public quotationlayout(Grid parentGrid)
        {

            ParentGrid = parentGrid;
            QuotationSubPage page = null;
            QuotationSubPage hongkongpage;

            //港股L2布局
            if (IsHKL2)
            {
                // The Hong Kong page is chosen by its own Level2 check, independent of is_level2.
                hongkongpage = new HongkongSubPageL2(QuotationLayoutKeys.hongkong) { Name = QuotationLayoutKeys.hongkong };
            }
            else
            {
                hongkongpage = new HongkongSubPage(QuotationLayoutKeys.hongkong) { Name = QuotationLayoutKeys.hongkong };
            }

            if (is_level2)
            {
                page = new Level2ChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };
            }
            else
            {
                page = new ChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };
            }
            // Only these two eager pages get the dock grid here; lazily built pages get it in the
            // SelectionChanged handler.
            page.SetFloatwindowDockgrid(ParentGrid);
            hongkongpage.SetFloatwindowDockgrid(parentGrid);

            // The order of these calls is the tab order, so the SHSZ tab is index 0, which is
            // selected below.
            add_sub_page_tag(QuotationLayoutKeys.SHSZ, page);

            add_sub_page_tag(QuotationLayoutKeys.INDEX);
            add_sub_page_tag(QuotationLayoutKeys.Fund);

            add_sub_page_tag(QuotationLayoutKeys.IndexFuture);

            add_sub_page_tag(QuotationLayoutKeys.hongkong, hongkongpage);
            add_sub_page_tag(QuotationLayoutKeys.global);

            add_sub_page_tag(QuotationLayoutKeys.USA);

            add_sub_page_tag(QuotationLayoutKeys.Block);
            add_sub_page_tag(QuotationLayoutKeys.YesterdayUpperBlock);

            add_sub_page_tag(QuotationLayoutKeys.Exchange);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoard);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoardIndex);
            add_sub_page_tag(QuotationLayoutKeys.NewThreeBoardT);
            add_sub_page_tag(QuotationLayoutKeys.GoldSpot);
            add_sub_page_tag(QuotationLayoutKeys.Bonds);

            // The first tab already has content, so selecting it before the handler is attached
            // needs no lazy creation.
            LayoutSlider.SelectedIndex = 0;
            //--delay to create tabpanel content , dynamically
            LayoutSlider.SelectionChanged += (sender, e) =>
            {
                TabItem item = LayoutSlider.SelectedItem as TabItem;
                // Only tabs whose Content is still null are built, so each tab's page is created
                // once and later selections leave it alone.
                if (item != null && item.Content == null)
                {
                   if ((item.Header as string).Equals(QuotationLayoutKeys.Bonds))
                    {
                        if (bondpage == null)
                        {
                            if (is_level2)
                            {
                                bondpage = new Level2BondsSubPage(QuotationLayoutKeys.Bonds) { Name = QuotationLayoutKeys.Bonds };
                            }
                            else
                            {
                                bondpage = new BondsSubPage(QuotationLayoutKeys.Bonds) { Name = QuotationLayoutKeys.Bonds };
                            }
                        }

                        // Runs even for a reused cached page, which is harmless because it
                        // receives the same ParentGrid.
                        bondpage.SetFloatwindowDockgrid(ParentGrid);
                        item.Content = bondpage;
                        EventMessageNotifyed?.Invoke(MessageType.CreateNewSubPage);

                    }
                    else if ((item.Header as string).Equals(QuotationLayoutKeys.Fund))
                    {
                        if (fundpage == null)
                        {
                            if (is_level2)
                            {
                                fundpage = new Level2FundSubPage(QuotationLayoutKeys.Fund) { Name = QuotationLayoutKeys.Fund };
                            }
                            else
                            {
                                fundpage = new FundSubPage(QuotationLayoutKeys.Fund) { Name = QuotationLayoutKeys.Fund };
                            }
                        }

                        fundpage.SetFloatwindowDockgrid(ParentGrid);
                        item.Content = fundpage;

                        EventMessageNotifyed?.Invoke(MessageType.CreateNewSubPage);
                    }
                    else if ((item.Header as string).Equals(QuotationLayoutKeys.INDEX))
                    {
                        if (indexpage == null)
                        {
                            indexpage = new ChinaIndexSubPage(QuotationLayoutKeys.INDEX){Name = QuotationLayoutKeys.INDEX};
			}

                        indexpage.SetFloatwindowDockgrid(ParentGrid);
                        item.Content = indexpage;

                        EventMessageNotifyed?.Invoke(MessageType.CreateNewSubPage);
                    }

                    else
                    {
                        // Any header without a dedicated branch goes to the factory, which builds
                        // the page from the header text alone.
                        var temp = QuotationSubPage.CreateSubPage(item.Header as string);
                        temp.SetFloatwindowDockgrid(ParentGrid);
                        item.Content = temp;

                        // Listeners learn of every lazily created page, whichever branch built it.
                        EventMessageNotifyed?.Invoke(MessageType.CreateNewSubPage);
                    }
                }
            };

            Content = LayoutSlider;
        }

        //subpages indexing
        public void set_condition(Security security)
        {
            // This one code is checked before the market lookup and sends the security to
            // YesterdayUpperBlock regardless of its market.
            if (security.code.Equals((Code)"883900"))
            {
                set_avtive_tab(QuotationLayoutKeys.YesterdayUpperBlock);
            }
            else if (MarketToKeys.TryGetValue(security.market, out var key))
            {
                // Example: a security in Markets.ShenzhenFund gives key Fund, and that tab is
                // selected.
                set_avtive_tab(key);
            }
            else
            {
                // Any market absent from MarketToKeys falls back to the SHSZ tab.
                set_avtive_tab(QuotationLayoutKeys.SHSZ);
            }
        }
        /// <summary>
        /// Raised with MessageType.CreateNewSubPage after each lazy page creation.
        /// </summary>
        public event EventMessageNotify EventMessageNotifyed;

        /// <summary>
        /// Static and shared by all instances; several markets map to the same tab key, such as
        /// every futures market and PreciousMetal going to IndexFuture.
        /// </summary>
        private static Dictionary<Market, string> MarketToKeys = new Dictionary<Market, string>()
        {
            {Markets.ShanghaiIndex, QuotationLayoutKeys.INDEX},//上证指数
            {Markets.ShenzhenIndex, QuotationLayoutKeys.INDEX},//深证指数
            {Markets.JalsavanIndex, QuotationLayoutKeys.Block},//概念板块
            {Markets.ShanghaiFund, QuotationLayoutKeys.Fund},//上证基金
            {Markets.ShenzhenFund, QuotationLayoutKeys.Fund},//深圳基金
            {Markets.UsaIndex, QuotationLayoutKeys.global},
            {Markets.HongkongIndex, QuotationLayoutKeys.global},//环球指数
            {Markets.IndexFuture, QuotationLayoutKeys.IndexFuture},
            {Markets.ShangHaiFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.DaLianFutures, QuotationLayoutKeys.IndexFuture},

            {Markets.ZhengZhouFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.ForeignFutures, QuotationLayoutKeys.IndexFuture},
            { Markets.PreciousMetal, QuotationLayoutKeys.IndexFuture},//分类： 贵金属属于 环球报价页面的 期货 市场
        
            {Markets.HongkongStock, QuotationLayoutKeys.hongkong},//个股Level1
            {Markets.HongkongStockG, QuotationLayoutKeys.hongkong},//个股Level2
            {Markets.HongkongW, QuotationLayoutKeys.hongkong},
            {Markets.HongkongD, QuotationLayoutKeys.hongkong},
            {Markets.HongkongB, QuotationLayoutKeys.hongkong},
            {Markets.HongkongFund, QuotationLayoutKeys.hongkong},

            {Markets.UsaAmes,QuotationLayoutKeys.USA},//个股Level1
            {Markets.UsaNasdaqQ,QuotationLayoutKeys.USA},//个股Level1
            {Markets.UsaNasdaqS, QuotationLayoutKeys.USA},//个股Level1
            {Markets.UsaNyse, QuotationLayoutKeys.USA},// 个股Level1

            {Markets.foreign_exchange,QuotationLayoutKeys.Exchange},
            {Markets.BasicForeignExchange,QuotationLayoutKeys.Exchange},
            {Markets.ReverseForeignExchange,QuotationLayoutKeys.Exchange},
            {Markets.CrossForeignExchange,QuotationLayoutKeys.Exchange},

            {Markets.ShangHaiGold, QuotationLayoutKeys.GoldSpot},

            { Markets.ShanghaiBond, QuotationLayoutKeys.Bonds},//上证债券
            { Markets.ShenzhenBond, QuotationLayoutKeys.Bonds},//深证债券

            { Markets.NewThreeBoardA, QuotationLayoutKeys.NewThreeBoard},
            { Markets.NewThreeBoardB, QuotationLayoutKeys.NewThreeBoard},

            { Markets.NewThreeBoardT, QuotationLayoutKeys.NewThreeBoardT},

            { Markets.NewThreeBoardIndex, QuotationLayoutKeys.NewThreeBoardIndex},
        };

        //active tabPanel
        public void set_avtive_tab(string Key)
        {
            // Linear scan comparing each header to Key; the break stops at the first match, and no
            // match leaves the selection unchanged.
            foreach (var o in LayoutSlider.Items)
            {
                TabItem item = o as TabItem;
                
                if (item.Header as string == Key)
                {
                    // An already selected tab is left as is and no page info is copied.
                    if (!item.IsSelected)
                    {
                        // Captured before IsSelected changes, because afterwards
                        // get_current_page_info would read the newly selected tab instead of the
                        // one being left.
                        var page_info = get_current_page_info();
                        item.IsSelected = true;
                        if (page_info != null)
                        {
                            // Info is copied only when the previous chart had a selected item
                            // name; otherwise the new page keeps its own state.
                            if (!string.IsNullOrEmpty(page_info.chart_info.SelectItemName))
                            {
                                (item.Content as QuotationSubPage).set_page_info(page_info);

                                // Records the new tab key as the drawing-tools page name only when
                                // info was carried over.
                                DrawLineTools_instance.instance.page_name = Key;
                            }
                        }
                    }
                    
                    break;
                }
            }
        }
        //配置信息
        public SubPageInfo get_current_page_info()
        {
            // Returns null when no tab is selected.
            if (LayoutSlider.SelectedItem == null) return null;
            var page_info = ((LayoutSlider.SelectedItem as TabItem).Content as QuotationSubPage).get_current_page_info();
            return page_info;
        }

        /// <summary>
        /// Adds an empty tab, whose page the SelectionChanged handler builds on first selection.
        /// </summary>
        public void add_sub_page_tag(string name)
        {
            add_sub_page_tag(name, null);
        }

        public void add_sub_page_tag(string name, object content)
        {
            TabItem item = new TabItem()
            {
                Header = name,
                Content = content
            };
            // Items are appended, so call order sets tab position.
            LayoutSlider.Items.Add(item);
            
        }

        /// <summary>
        /// Returns null with no selection, or when the selected tab's Content is not a
        /// QuotationSubPage, such as a tab not yet built.
        /// </summary>
        public QuotationSubPage get_current_page()
        {
            if (LayoutSlider.SelectedItem == null) return null;
            return (LayoutSlider.SelectedItem as TabItem).Content as QuotationSubPage;
        }

        /// <summary>
        /// Matches on Header.ToString(); returns the first matching tab's content, which is null
        /// for a tab whose page has not been built yet, and null when no header matches.
        /// </summary>
        public QuotationSubPage GetPageByName(string name)
        {
            foreach (var o in LayoutSlider.Items)
            {
                TabItem item = o as TabItem;

                if (item.Header.ToString() == name)
                {
                    return item.Content as QuotationSubPage;
                }

            }
            return null;
        }
    }
}
