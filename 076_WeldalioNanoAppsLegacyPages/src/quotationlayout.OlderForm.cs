/*
 * Hosts the quotation sub-pages as tabs of a header-less tab control and switches between them
 * according to a security. The constructor builds only the default SHSZ page and adds every other
 * tab with no content. The first time an empty tab is selected, the SelectionChanged handler
 * builds its page, docks the page's floating windows to ParentGrid and raises
 * EventMessageNotifyed. set_condition turns a security into a tab key through the static market
 * table, REITs and OTC-fund overrides and fallbacks. set_avtive_tab then selects that tab and
 * carries the previous page's chart selection across. A small lazily created singleton that holds
 * a page-to-string dictionary follows.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.NanoApps.LegacyPages;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.NanoApps.LegacyPages
{
    public class quotationlayout : UserControl
    {
        /// <summary>
        /// Maps each listed market to the header of the tab that shows it, and several markets
        /// share one key. SHSZ, REITs, OtcFund, YesterdayUpperBlock and NewQuotationOrMarketDefault
        /// appear in no entry, so set_condition reaches them only through its special cases and
        /// fallbacks.
        /// </summary>
        private static Dictionary<Market, string> MarketToKeys = new Dictionary<Market, string>
        {
            {Markets.ShanghaiIndex,QuotationLayoutKeys.INDEX},
            {Markets.ShenzhenIndex,QuotationLayoutKeys.INDEX},
            {Markets.UZZI,QuotationLayoutKeys.INDEX},
            
            {Markets.JalsavanIndex,QuotationLayoutKeys.Block},
            {Markets.JalsavanTreeIndustry,QuotationLayoutKeys.Block},
       
            {Markets.ShanghaiFund,QuotationLayoutKeys.Fund},
            {Markets.ShenzhenFund,QuotationLayoutKeys.Fund},
            
            {Markets.UsaIndex,QuotationLayoutKeys.global},
            {Markets.HongkongIndex,QuotationLayoutKeys.global},
            {Markets.USKI,QuotationLayoutKeys.global},
            {Markets.UZKI,QuotationLayoutKeys.global},
            {Markets.IndexFuture,QuotationLayoutKeys.IndexFuture},
            {Markets.ShangHaiFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.DaLianFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.ZhengZhouFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.ForeignFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.SpecialFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.LondonIce,QuotationLayoutKeys.IndexFuture},
            {Markets.PreciousMetal,QuotationLayoutKeys.IndexFuture},
            {Markets.DLOption,QuotationLayoutKeys.IndexFuture},
            {Markets.ZZOption,QuotationLayoutKeys.IndexFuture},
            {Markets.SHOption,QuotationLayoutKeys.IndexFuture},
            {Markets.SHANGFOption,QuotationLayoutKeys.IndexFuture},
            {Markets.SHENFOption,QuotationLayoutKeys.IndexFuture},
            {Markets.IndexOption,QuotationLayoutKeys.IndexFuture},
            {Markets.CommodityIndex,QuotationLayoutKeys.IndexFuture},
            
            {Markets.HongkongStock,QuotationLayoutKeys.hongkong},           
            {Markets.HongkongStockG,QuotationLayoutKeys.hongkong},
            {Markets.HongkongW,QuotationLayoutKeys.hongkong},
            {Markets.HongkongD,QuotationLayoutKeys.hongkong},
            {Markets.HongkongB,QuotationLayoutKeys.hongkong},
            {Markets.HongkongFund,QuotationLayoutKeys.hongkong},

            {Markets.USKM,QuotationLayoutKeys.HSGT},
            {Markets.USKG,QuotationLayoutKeys.HSGT},
            {Markets.UZKM,QuotationLayoutKeys.HSGT},
                 
            {Markets.UsaAmes,QuotationLayoutKeys.USA},
            {Markets.UsaNasdaqQ,QuotationLayoutKeys.USA},
            {Markets.UsaNasdaqS,QuotationLayoutKeys.USA},
            {Markets.UsaNyse,QuotationLayoutKeys.USA},
            {Markets.UsaUnyc,QuotationLayoutKeys.USA},

            {Markets.UKQBYG,QuotationLayoutKeys.UK},

            {Markets.HongKongFutures,QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesIndex,QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesInterestRate,QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesStock,QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesOtherMarket,QuotationLayoutKeys.IndexFuture},

            {Markets.foreign_exchange,QuotationLayoutKeys.Exchange},
            {Markets.BasicForeignExchange,QuotationLayoutKeys.Exchange},
            {Markets.ReverseForeignExchange,QuotationLayoutKeys.Exchange},
            {Markets.CrossForeignExchange,QuotationLayoutKeys.Exchange},

            {Markets.ShangHaiGold,QuotationLayoutKeys.GoldSpot },

            {Markets.ShanghaiBond,QuotationLayoutKeys.Bonds},
            {Markets.ShenzhenBond,QuotationLayoutKeys.Bonds},
            {Markets.USTD,QuotationLayoutKeys.Bonds},

            {Markets.NewThreeBoardA, QuotationLayoutKeys.NewThreeBoard},
            {Markets.NewThreeBoardB, QuotationLayoutKeys.NewThreeBoard},
            {Markets.USTM, QuotationLayoutKeys.NewThreeBoard},
            {Markets.NewThreeBoardT, QuotationLayoutKeys.NewThreeBoardT},
            {Markets.NewThreeBoardIndex, QuotationLayoutKeys.NewThreeBoardIndex},
            {Markets.ShenWanIndex, QuotationLayoutKeys.FuturesIndex },
        };
        /// <summary>
        /// Field initializers run before the constructor body, so both flags are read once per
        /// instance from shared state. A later change of those values does not switch an existing
        /// layout between level-2 and plain pages.
        /// </summary>
        private bool is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2;
        private bool IsHKL2 = Helpers.IsHongKongLevel2();
        /// <summary>
        /// Pages for the tabs that have dedicated factory getters. Each is built on the first
        /// selection of its tab and reused if that tab's Content is found empty again.
        /// </summary>
        QuotationSubPage reitspage;
        QuotationSubPage fundpage;
        QuotationSubPage bondpage;
        QuotationSubPage indexpage;
        QuotationSubPage hkPage;
        QuotationSubPage otcFundPage;
        QuotationSubPage HSGTPage;
        /// <summary>
        /// Grid to which every page docks its floating windows; it is passed to
        /// SetFloatwindowDockgrid on each page as the page is placed in a tab.
        /// </summary>
        public Grid ParentGrid;

        /// <summary>
        /// Raised with MessageType.CreateNewSubPage each time the handler puts a page into an empty
        /// tab, cached pages included, and never for the SHSZ page built in the constructor.
        /// </summary>
        public event EventMessageNotify EventMessageNotifyed;
        
        public NoHeaderTabControl LayoutTab = new NoHeaderTabControl();
        /// <summary>
        /// Only the SHSZ page is created here, as a level-2 or plain variant chosen by is_level2.
        /// The other tabs are added with null Content, so no page is built for them until they are
        /// selected. Tab order follows the calls below, which puts SHSZ at index 0.
        /// </summary>
        public quotationlayout(Grid parentGrid)//懒加载实现
        {
            ParentGrid = parentGrid;
            QuotationSubPage spage = null;
            if (is_level2)
            {
                spage = QuoteSubPageFactory.CurrentFactory.CreateNewLevel2ChinaMarketStockSubPage;
            }
            else
            {
                spage = QuoteSubPageFactory.CurrentFactory.CreateNewChinaMarketStockSubPage;
            }
            // Gives the eagerly built page the same dock grid that the handler gives every lazily
            // built page.
            spage.SetFloatwindowDockgrid(ParentGrid);
            add_sub_page_tag(QuotationLayoutKeys.SHSZ,spage);//默认页面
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
            add_sub_page_tag(QuotationLayoutKeys.REITs);
            add_sub_page_tag(QuotationLayoutKeys.HSGT);
            // Index 0 is selected before the handler is attached, so no SelectionChanged work runs
            // for the default tab, which already has its content.
            LayoutTab.SelectedIndex = 0;
            LayoutTab.SelectionChanged += (sender, e) =>
            {
                var item_ = LayoutTab.SelectedItem as TabItem;
                // Only tabs still without content are filled, so reselecting a tab whose page is
                // already set does nothing here.
                if (item_ != null && item_.Content == null)
                {
                    // Bonds, Fund and REITs pick a level-2 or plain getter by is_level2, and Hong
                    // Kong picks one by IsHKL2. INDEX, OtcFund and HSGT each have a single getter,
                    // and every other header falls through to the last branch.
                    if ((item_.Header as string).Equals(QuotationLayoutKeys.Bonds))
                    {
                        // The null check reuses a page built earlier instead of asking the factory
                        // for another one.
                        if (bondpage == null)
                        {
                            if (is_level2)
                            { bondpage = QuoteSubPageFactory.CurrentFactory.CreateLevel2BondsSubPage; }
                            else
                            { bondpage = QuoteSubPageFactory.CurrentFactory.CreateBondsSubPage; }
                        }
                        bondpage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = bondpage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.hongkong))
                    {
                        if (hkPage == null)
                        {
                            // Hong Kong follows its own flag, IsHKL2, rather than is_level2, so
                            // the level-2 choice for this tab can differ from the one made for the
                            // other tabs.
                            if (IsHKL2)
                            { hkPage = QuoteSubPageFactory.CurrentFactory.CreateHongkongSubPageL2; }
                            else
                            { hkPage = QuoteSubPageFactory.CurrentFactory.CreateHongkongSubPage; }
                        }
                        hkPage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = hkPage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.Fund))
                    {
                        if (fundpage == null)
                        {
                            if (is_level2)
                            { fundpage = QuoteSubPageFactory.CurrentFactory.CreateLevel2FundSubPage; }
                            else
                            { fundpage = QuoteSubPageFactory.CurrentFactory.CreateFundSubPage; }
                        }
                        fundpage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = fundpage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.REITs))
                    {
                        if (reitspage == null)
                        {
                            if (is_level2)
                            { reitspage = QuoteSubPageFactory.CurrentFactory.CreateLevel2REITsSubPage; }
                            else
                            { reitspage = QuoteSubPageFactory.CurrentFactory.CreateREITsSubPage; }
                        }
                        reitspage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = reitspage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.INDEX))
                    {
                        if (indexpage == null)
                        {
                            indexpage = QuoteSubPageFactory.CurrentFactory.CreateChinaIndexSubPage;
                        }
                        indexpage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = indexpage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.OtcFund))
                    {
                        if (otcFundPage == null)
                        {
                            otcFundPage = QuoteSubPageFactory.CurrentFactory.CreateOtcFundSubPage;
                        }
                        otcFundPage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = otcFundPage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else if ((item_.Header as string).Equals(QuotationLayoutKeys.HSGT))
                    {
                        if (HSGTPage == null)
                        {
                            HSGTPage = QuoteSubPageFactory.CurrentFactory.CreateHSGTSubPage;
                        }
                        HSGTPage.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = HSGTPage;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                    else
                    {
                        // Every other header, for example IndexFuture, USA or Exchange, gets a
                        // page from QuotationSubPage.CreateSubPage keyed by the header string.
                        // Nothing holds that page apart from the tab's Content.
                        var page = QuotationSubPage.CreateSubPage(item_.Header as string);
                        page.SetFloatwindowDockgrid(ParentGrid);
                        item_.Content = page;
                        if (EventMessageNotifyed != null)
                        { EventMessageNotifyed(MessageType.CreateNewSubPage); }
                    }
                }
            };
            // The tab control is the whole visual content of this control.
            this.Content = LayoutTab;
        }
        /// <summary>
        /// Chooses a tab for a security and selects it. The exact string match is tested first,
        /// then the market table with its REITs and OTC-fund overrides, then the two fallbacks.
        /// Every path ends in a call to set_avtive_tab.
        /// </summary>
        public void set_condition(Security security)
        {
            string key;
            // One specific security, compared through its string form, is sent to the
            // YesterdayUpperBlock tab, which no market maps to.
            if (security.ToString() == "URFI883900")
            {
                key = QuotationLayoutKeys.YesterdayUpperBlock;
                set_avtive_tab(key);
                return;
            }
            if (MarketToKeys.TryGetValue(security.Market, out key))
            {
                // The overrides apply only to markets found in the table, and REITs is tested
                // before OTC fund, so a security that passes both checks lands on REITs. For
                // example, a ShanghaiFund security maps to Fund, but if IsREITs is true it is
                // shown on the REITs tab instead.
                if (SecurityToBlock.instance.IsREITs(security))
                {
                    key = QuotationLayoutKeys.REITs;
                }
                else if(SecurityExtension.IsOtcFund(security))
                {
                    key = QuotationLayoutKeys.OtcFund;
                }

                set_avtive_tab(key);
            }
            else
            {
                // A market missing from the table goes to SHSZ when IsDeafaultPage is true for it,
                // and to the NewQuotationOrMarketDefault tab otherwise.
                if(security.Market.IsDeafaultPage())
                {
                    key = QuotationLayoutKeys.SHSZ;
                    set_avtive_tab(key);
                }
                else
                {
                    key = QuotationLayoutKeys.NewQuotationOrMarketDefault;
                    set_avtive_tab(key);
                }
            }
           
        }
        /// <summary>
        /// Selects the first tab whose header equals Key. An unknown key leaves the selection
        /// unchanged, and a tab that is already selected returns at once without copying any page
        /// info.
        /// </summary>
        public void set_avtive_tab(string Key)
        {
            foreach (var item in  LayoutTab.Items)
            {
                TabItem it = item as TabItem;
                if ((it.Header as string) == Key)
                {
                    if(!it.IsSelected)
                    {
                        // The info is read before switching, because once IsSelected is set,
                        // get_current_page_info would read the newly selected page instead of the
                        // one being left.
                        var sinfo = get_current_page_info();
                        // Setting IsSelected raises the tab control's SelectionChanged, whose
                        // handler fills an empty tab's Content, so the cast below finds a page.
                        it.IsSelected = true;
                        // The info is passed on only when the old page had a chart selection, that
                        // is a non-empty SelectItemName, and the drawing tools are then pointed at
                        // the new tab's key.
                        if (sinfo != null&&!string.IsNullOrEmpty(sinfo.chart_info.SelectItemName))
                        {
                            (it.Content as QuotationSubPage).set_page_info(sinfo);
                            DrawLineTools_instance.instance.page_name = Key;
                        }
                    }
                    return;
                }
                
            }
           
        }
        /// <summary>
        /// Returns null when no tab is selected, and otherwise asks the selected tab's page for its
        /// info; set_avtive_tab uses this to carry state across a switch.
        /// </summary>
        public SubPageInfo get_current_page_info()
        {
            if (LayoutTab.SelectedItem == null)
            {
                return null;
            }
            return ((LayoutTab.SelectedItem as TabItem).Content as QuotationSubPage).get_current_page_info();
        }
        public void add_sub_page_tag(String name)
        {
            add_sub_page_tag(name, null);
        }
        /// <summary>
        /// Appends a tab with the name as its header, and a null content leaves the tab for the
        /// SelectionChanged handler to fill. Duplicate names are not rejected, and lookups by name
        /// then find the first match.
        /// </summary>
        public void add_sub_page_tag(string name, object content)
        {
            TabItem item = new TabItem() { Header = name, Content = content};
            LayoutTab.Items.Add(item);
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected tab's content is not a
        /// QuotationSubPage.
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
        /// Compares the header text and returns the first matching tab's page. The result is null
        /// for an unknown name and also for a tab that has not been selected yet, since its Content
        /// is still null.
        /// </summary>
        public QuotationSubPage GetPageByName(string name)
        {
            foreach (var item in LayoutTab.Items)
            {
                TabItem it = item as TabItem;
                if (it.Header.ToString() == name)
                {
                    return it.Content as QuotationSubPage;
                }

            }
            return null;
        }
    }
    /// <summary>
    /// Lazily created shared instance that holds a dictionary from pages to strings.
    /// </summary>
    class QuotationSubPageInstance
    {
         public Dictionary<QuotationSubPage, string> DicPageName = new Dictionary<QuotationSubPage, string>();
        static public QuotationSubPageInstance instance;
        static public QuotationSubPageInstance get_instance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (instance == null)
            {
                instance = new QuotationSubPageInstance();
            }
            return instance;
        }
      
    }
}
