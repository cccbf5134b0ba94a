/*
 * Builds a bar of toggle tags for a list of navigation entries and keeps the checked tag in step
 * with page selection. Assigning Instance triggers Initialize. Initialize fills a default entry
 * list if the subclass supplies none, creates one WeldalioTag per entry in a wrap panel on
 * ControlGrid, and registers for tab-page selection messages. Clicking a tag opens the market,
 * favourites or Iwencai page depending on the entry key, then executes the keyboard result cast
 * command with a special security. Selection messages check the tag whose name matches, or uncheck
 * the last one when none matches.
 */
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B
{
    /// <summary>
    /// Subclasses supply the storage for AllAddTitlePageList and may override LeftNavigationState.
    /// </summary>
    public abstract class LeftIndexBarWidget
    {
        protected Grid ControlGrid { get; } = new Grid();

        private static LeftIndexBarWidget _instance = null;
        /// <summary>
        /// Setting Instance is what initializes it: every assignment calls Initialize on the
        /// assigned object, which builds a tag panel and registers a message handler.
        /// </summary>
        public static LeftIndexBarWidget Instance
        {
            get
            {
                return _instance != null ? _instance : null;
            }
            set
            {
                _instance = value;
                _instance.Initialize();
            }
        }

        public virtual LeftNavigationState LeftNavigationState => LeftNavigationState.Off;

        /// <summary>
        /// Maps each entry name to its tag. A selection message's EventItem must equal that name to
        /// check the tag. With duplicate names, the map keeps the last tag, but both tags are added
        /// to the panel.
        /// </summary>
        protected Dictionary<string, WeldalioTag> IndexItemList { get; } = new Dictionary<string, WeldalioTag>();

        protected abstract IndexTagInfo[] AllAddTitlePageList { get; set; }

        /// <summary>
        /// Tag checked by the last matching selection message; cleared when a message names a page
        /// with no tag.
        /// </summary>
        protected WeldalioTag LastSelected { get; set; } = null;

        /// <summary>
        /// 初始化.
        /// </summary>
        private void Initialize()
        {
            // The entry list must exist before initControl walks it, and the handler is registered
            // last so the tags it looks up already exist.
            InitAllTagList();
            initControl();
            MessageCenter.Instance.RegistHandler(
                MessageCenterEvent.TabPageSelectChange
                , this.TitleBarClickEventHandler
                , true);
        }

        public Grid Grid
        {
            get
            {
                return ControlGrid;
            }
        }

        /// <summary>
        /// 创建TAG
        /// </summary>
        private void initControl()
        {
            WrapPanel tagBarPanel = new WrapPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 23, 0, 0)
            };

            foreach (var navigationItem in AllAddTitlePageList)
            {
                IndexItemList[navigationItem.name] = AddBindBarTag(navigationItem.name, navigationItem.key);
                tagBarPanel.Children.Add(IndexItemList[navigationItem.name]);
            }
            ControlGrid.Children.Add(tagBarPanel);
        }

        private void InitAllTagList()
        {
            // Defaults apply only when the subclass getter returns null; a non-null array replaces
            // the whole list.
            if (AllAddTitlePageList == null)
            {
                AllAddTitlePageList = new IndexTagInfo[]
                {
               new IndexTagInfo(TabNames.ChineseMarketPage.MarketView, ControlKeys.Left_HSQJ),//0 沪深全景
               new IndexTagInfo(TabNames.ChineseMarketPage.MarketBlock, ControlKeys.HSBK),//1 沪深板块
               new IndexTagInfo(TabNames.ChineseMarketPage.RankedStocks, ControlKeys.GGPM),//2 个股排名
               new IndexTagInfo(TabNames.ChineseMarketPage.SelfStock, ControlKeys.SelfStock),//3 自选股
               new IndexTagInfo("Product.Left.IWG",ControlKeys.Left_IWG),//4 i问财
               new IndexTagInfo("Product.Left.GGSD",ControlKeys.Left_GGSD),//5 个股诊断
               new IndexTagInfo("Product.Left.HGSJ",ControlKeys.Left_HGSJ),//6 行业数据
               new IndexTagInfo("Product.Left.CJRL",ControlKeys.Left_CJRL),//7 成交日历
               new IndexTagInfo("Product.Left.SJZX",ControlKeys.Left_SJZX),//8 数巨资讯
               new IndexTagInfo("Product.Left.DZJY",ControlKeys.Left_DZJY),//9 大宗交易
               new IndexTagInfo("Product.Left.LHB",ControlKeys.Left_LHB),//10 龙虎榜
               new IndexTagInfo("Product.Left.YBZX",ControlKeys.Left_YBZX),//11 研报资讯
               new IndexTagInfo("Product.RDDP",ControlKeys.Left_RDDP),//12 热点雷达
               new IndexTagInfo("Product.GGZJL",ControlKeys.Left_GGZJL),//13 个股资金流
               new IndexTagInfo("Product.SJQD",ControlKeys.Left_SJQD),//14 数据起底
               new IndexTagInfo("Product.WZMM",ControlKeys.Left_WZMM),
               new IndexTagInfo("Product.RZRQ",ControlKeys.Left_RZRQ),//16 融资融券
               new IndexTagInfo("Product.GZS",ControlKeys.Left_GZS),//17 钢之森
               new IndexTagInfo("Product.YJYG",ControlKeys.Left_YJYG),//18 业绩预告
               new IndexTagInfo("Product.JJG",ControlKeys.Left_JJG),//19 机构股
               new IndexTagInfo("Product.CPJG",ControlKeys.Left_CPJG),//20 初盘基股
                };
            }
        }
        /// <summary>
        /// 选择.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void TitleBarClickEventHandler(object sender, MessageEventArgs args)
        {
            // A known name checks its tag; an unknown name unchecks the previous one. Both updates
            // are posted to the dispatcher. The inner null check covers LastSelected being cleared
            // by an earlier queued action before this one runs.
            WeldalioTag item = null;
            if (!IndexItemList.TryGetValue(args.EventItem, out item))
            {
                if (LastSelected != null)
                {
                    Application.Current.Dispatcher.BeginInvoke((System.Delegate)new System.Action(() =>
                    {
                        if (LastSelected == null)
                        {
                            return;
                        }
                        LastSelected.IsChecked = false;
                        LastSelected = null;
                    }));
                }
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((System.Delegate)new System.Action(() =>
            {
                item.IsChecked = true;
                LastSelected = item;
            }));
        }

        /// <summary>
        /// The tag's text comes from the resource key res_key, and its click behaviour depends on
        /// code.
        /// </summary>
        private WeldalioTag AddBindBarTag(string res_key, string code)
        {
            WeldalioTag tag = new WeldalioTag()
            {
                MinWidth = 96,
                MinHeight = 32,
                GroupName = "B2B"
            };

            tag.SetContentKey(res_key);
            tag.Click += (sender, e) =>
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                // The navigation target travels as a security built from "SPECIAL" and the entry's
                // key.
                args.new_security = new Security("SPECIAL", code);

                // GGPM, "94" and Left_HSQJ open the Chinese market page, and "06" opens the
                // favourites page.
                if (code == ControlKeys.GGPM || code == "94" || code == ControlKeys.Left_HSQJ)
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
                }
                else if (code == "06")
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, args);
                }
                else if (code == ControlKeys.Left_ZJGZ || code == ControlKeys.Left_IWG
                || code == ControlKeys.Left_GGSD || code == ControlKeys.Left_SJZX || code == ControlKeys.Left_DZJY
                || code == ControlKeys.Left_LHB || code == ControlKeys.Left_HGSJ || code == ControlKeys.Left_CJRL
                || code == ControlKeys.Left_YBZX || code == ControlKeys.Left_RDDP || code == ControlKeys.Left_SJQD
                || code == ControlKeys.Left_GGZJL || code == ControlKeys.Left_WZMM || code == ControlKeys.Left_RZRQ
                || code == ControlKeys.Left_GZS || code == ControlKeys.Left_YJYG || code == ControlKeys.Left_JJG
                || code == ControlKeys.Left_CPJG)
                {
                    // When CheckUserAgree is false, the click stops here and skips the command
                    // below; otherwise the Iwencai page opens first.
                    if (!IwencaiPageAgreement.CheckUserAgree)
                    {
                        return;
                    }
                    else
                    {
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.IwencaiPage, args);
                    }
                }
                // Every path that does not return above ends here, including codes that match no
                // branch.
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            };

            return tag;
        }

    }
}
