/*
 * Shows a scrolling, date-grouped feed of short futures news items fetched over HTTP, and keeps it
 * current. Older pages are pulled by FillMoreExpressNews when the user reaches the bottom, and in
 * a loop at start-up. Items newer than the newest cached one are asked for by
 * RequestLastestExpressNews on a 60 s timer, when the widget becomes visible and when the
 * go-to-top icon is clicked. Each batch passes through AddExpressNews, which drops ids already
 * cached and places each item into a per-date panel, newest first, keeping three date-keyed
 * dictionaries and the flat cache in step. While the widget is hidden, a 10-minute timer wipes
 * that state and reloads from page one, and HaveLatestNews tells the host whether unseen new items
 * are waiting.
 */
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Cache;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Widgets.FuturePro
{
    public partial class ExpressNewsWidget : Widget, IExpressNews
    {
        /// <summary>
        /// Endpoint for the newest items; RequestLastestExpressNews appends "&amp;ctime=" plus the
        /// newest cached timestamp.
        /// </summary>
        private readonly string RequestLastestUrl = "https://news.10jqka.com.cn/tapp/news/push/stock/?page=1&trace=futures";
        /// <summary>
        /// Paging endpoint; RequestMoreExpressNews appends "&amp;page=" and "&amp;pagesize=".
        /// </summary>
        private readonly string RequestMoreUrl = "https://news.10jqka.com.cn/tapp/news/push/stock/?trace=futures";
        /// <summary>
        /// Compared with the cache size in FillMoreExpressNews to decide whether the bottom line
        /// shows. Starting at 0, the line appears when a page comes back empty and the cache holds
        /// at most 50 items.
        /// </summary>
        private int TotalCount = 0;

        //每页要显示的数量
        private const int PageSize = 10;

        /// <summary>
        /// Last page number asked for. FillMoreExpressNews uses the larger of this plus one and the
        /// page derived from the cache size, so paging keeps moving forward.
        /// </summary>
        private int _currentPage = 0;

        private CefWinformBrowser cefWinform;

        /// <summary>
        /// A fixed JSON response in the shape ParseJsonResponse reads; only GetNews feeds it into
        /// the view.
        /// </summary>
        private readonly string olderNews = "{\"code\":\"200\",\"msg\":\"成功\",\"time\":\"1583213847\",\"data\":{\"list\":[{\"id\":\"286347\",\"seq\":\"618042219\",\"title\":\"工信部公布镁行业规范条件 推动行业高质量发展\",\"digest\":\"3月3日消息，为进一步加快镁产业转型升级，促进镁行业技术进步，提升资源综合利用率和节能环保水平，推动镁行业高质量发展，根据国家有关法律法规和产业政策，制定《镁行业规范条件》，现予以公告。详情请见！（工信部）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618042219.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618042219/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618042219/\",\"stock\":[],\"field\":[{\"name\":\"节能环保\",\"stockCode\":\"885563\",\"stockMarket\":\"48\"}],\"color\":\"2\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583307865\",\"rtime\":\"1583213660\",\"source\":\"\",\"short\":\"3月3日消息，为进一步加快镁产业转型升级，促进镁行业技术进步，提升资源综合利用率和节能环保水平，推动镁行业高质量发展，根据国家有关法律法规和产业政策，制定《镁行业规范条件》，现予以公告。详情请见！（工信部）\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[{\"id\":\"50014145\",\"name\":\"高质量发展\",\"score\":\"0.766\",\"type\":\"1\"},{\"id\":\"50001150\",\"name\":\"工信部\",\"score\":\"0.71\",\"type\":\"1\"}]},{\"id\":\"286343\",\"seq\":\"618042207\",\"title\":\"石化联合会：今年行业运行将前低后高 全年利润或增8%左右\",\"digest\":\"3月3日，中国石油和化学工业联合会在京召开2019年中国石油和化学工业经济运行报告发布会。综合分析判断，2020年石油和化工行业经济运行将呈现前低后高、企稳回升态势。初步预计，全年行业营收总额同比增长5%，其中化学工业增幅约为7%；全年利润总额将增长8%左右。（石化联合会）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618042207.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618042207/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618042207/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583306865\",\"rtime\":\"1583213500\",\"source\":\"\",\"short\":\"3月3日，中国石油和化学工业联合会在京召开2019年中国石油和化学工业经济运行报告发布会。综合分析判断，2020年石油和化工行业经济运行将呈现前低后高、企稳回升态势。初步预计，全年行业营收总额同比增长5%，其中化学工业增幅约为7%；全年利润总额将增长8%左右。（石化联合会）\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[]},{\"id\":\"286317\",\"seq\":\"618041954\",\"title\":\"统计局：12月我国铁矿原矿产量环比降5.1%\",\"digest\":\"统计局公布12月我国 铁矿石原矿产量7517.7万吨，环比降5.1%；1-12月累计84435.6万吨，累计增4.9%。\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041954.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041954/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041954/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583209543\",\"rtime\":\"1583209543\",\"source\":\"\",\"short\":\"统计局公布12月我国 铁矿石原矿产量7517.7万吨，环比降5.1%；1-12月累计84435.6万吨，累计增4.9%。\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":null},{\"id\":\"286309\",\"seq\":\"618041926\",\"title\":\"今年起炼油、PX及乙烯项目产能扩张将严控\",\"digest\":\"从今年开始，除国务院《石化产业规划布局方案》规划部署的国家重点基地和重大项目外，新建和扩建炼油项目以及新建PX和乙烯项目将一律严控、不得违规审批，石化行业的工作重点是继续深化供给侧结构性改革。\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041926.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041926/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041926/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583208521\",\"rtime\":\"1583208521\",\"source\":\"\",\"short\":\"从今年开始，除国务院《石化产业规划布局方案》规划部署的国家重点基地和重大项目外，新建和扩建炼油项目以及新建PX和乙烯项目将一律严控、不得违规审批，石化行业的工作重点是继续深化供给侧结构性改革。\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[{\"id\":\"50007272\",\"name\":\"乙烯\",\"score\":\"0.993\",\"type\":\"1\"},{\"id\":\"50018473\",\"name\":\"产能扩张\",\"score\":\"0.71\",\"type\":\"1\"}]},{\"id\":\"286297\",\"seq\":\"618041900\",\"title\":\"印尼策划第二轮刺激计划 应对新冠病毒威胁 措施比第一批“规模更大”\",\"digest\":\"在印尼央行为应对新型冠状病毒对金融市场的影响而采取的积极行动的基础上，印度尼西亚正在制定第二轮刺激计划，以支持该东南亚最大的经济体。印尼经济统筹部长Airlangga Hartarto接受采访称，新一批财政措施将比上周公布的10.3万亿印尼盾（7.25亿美元）的第一批“规模更大”。（新浪）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041900.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041900/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041900/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583207855\",\"rtime\":\"1583207855\",\"source\":\"\",\"short\":\"在印尼央行为应对新型冠状病毒对金融市场的影响而采取的积极行动的基础上，印度尼西亚正在制定第二轮刺激计划，以支持该东南亚最大的经济体。印尼经济统筹部长Airlangga Hartarto接受采访称，新一批财政措施将比上周公布的10.3万亿印尼盾（7.25亿美元）的第一批“规模更大”。（新浪）\",\"nature\":\"\",\"import\":\"3\",\"tagInfo\":null}],\"filter\":[{\"id\":\"33777\",\"name\":\"黑色\",\"bury\":\"33777\"},{\"id\":\"33779\",\"name\":\"有色\",\"bury\":\"33779\"},{\"id\":\"33781\",\"name\":\"化工\",\"bury\":\"33781\"},{\"id\":\"33783\",\"name\":\"农产品\",\"bury\":\"33783\"},{\"id\":\"33785\",\"name\":\"异动\",\"bury\":\"yd\"},{\"id\":\"286347\",\"seq\":\"618042219\",\"title\":\"工信部公布镁行业规范条件 推动行业高质量发展\",\"digest\":\"3月3日消息，为进一步加快镁产业转型升级，促进镁行业技术进步，提升资源综合利用率和节能环保水平，推动镁行业高质量发展，根据国家有关法律法规和产业政策，制定《镁行业规范条件》，现予以公告。详情请见！（工信部）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618042219.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618042219/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618042219/\",\"stock\":[],\"field\":[{\"name\":\"节能环保\",\"stockCode\":\"885563\",\"stockMarket\":\"48\"}],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583213660\",\"rtime\":\"1583213660\",\"source\":\"\",\"short\":\"3月3日消息，为进一步加快镁产业转型升级，促进镁行业技术进步，提升资源综合利用率和节能环保水平，推动镁行业高质量发展，根据国家有关法律法规和产业政策，制定《镁行业规范条件》，现予以公告。详情请见！（工信部）\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[{\"id\":\"50014145\",\"name\":\"高质量发展\",\"score\":\"0.766\",\"type\":\"1\"},{\"id\":\"50001150\",\"name\":\"工信部\",\"score\":\"0.71\",\"type\":\"1\"}]},{\"id\":\"286343\",\"seq\":\"618042207\",\"title\":\"石化联合会：今年行业运行将前低后高 全年利润或增8%左右\",\"digest\":\"3月3日，中国石油和化学工业联合会在京召开2019年中国石油和化学工业经济运行报告发布会。综合分析判断，2020年石油和化工行业经济运行将呈现前低后高、企稳回升态势。初步预计，全年行业营收总额同比增长5%，其中化学工业增幅约为7%；全年利润总额将增长8%左右。（石化联合会）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618042207.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618042207/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618042207/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583213500\",\"rtime\":\"1583213500\",\"source\":\"\",\"short\":\"3月3日，中国石油和化学工业联合会在京召开2019年中国石油和化学工业经济运行报告发布会。综合分析判断，2020年石油和化工行业经济运行将呈现前低后高、企稳回升态势。初步预计，全年行业营收总额同比增长5%，其中化学工业增幅约为7%；全年利润总额将增长8%左右。（石化联合会）\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[]},{\"id\":\"286317\",\"seq\":\"618041954\",\"title\":\"统计局：12月我国铁矿原矿产量环比降5.1%\",\"digest\":\"统计局公布12月我国 铁矿石原矿产量7517.7万吨，环比降5.1%；1-12月累计84435.6万吨，累计增4.9%。\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041954.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041954/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041954/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583209543\",\"rtime\":\"1583209543\",\"source\":\"\",\"short\":\"统计局公布12月我国 铁矿石原矿产量7517.7万吨，环比降5.1%；1-12月累计84435.6万吨，累计增4.9%。\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":null},{\"id\":\"286309\",\"seq\":\"618041926\",\"title\":\"今年起炼油、PX及乙烯项目产能扩张将严控\",\"digest\":\"从今年开始，除国务院《石化产业规划布局方案》规划部署的国家重点基地和重大项目外，新建和扩建炼油项目以及新建PX和乙烯项目将一律严控、不得违规审批，石化行业的工作重点是继续深化供给侧结构性改革。\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041926.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041926/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041926/\",\"stock\":[],\"field\":[],\"color\":\"1\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583208521\",\"rtime\":\"1583208521\",\"source\":\"\",\"short\":\"从今年开始，除国务院《石化产业规划布局方案》规划部署的国家重点基地和重大项目外，新建和扩建炼油项目以及新建PX和乙烯项目将一律严控、不得违规审批，石化行业的工作重点是继续深化供给侧结构性改革。\",\"nature\":\"\",\"import\":\"0\",\"tagInfo\":[{\"id\":\"50007272\",\"name\":\"乙烯\",\"score\":\"0.993\",\"type\":\"1\"},{\"id\":\"50018473\",\"name\":\"产能扩张\",\"score\":\"0.71\",\"type\":\"1\"}]},{\"id\":\"286297\",\"seq\":\"618041900\",\"title\":\"印尼策划第二轮刺激计划 应对新冠病毒威胁 措施比第一批“规模更大”\",\"digest\":\"在印尼央行为应对新型冠状病毒对金融市场的影响而采取的积极行动的基础上，印度尼西亚正在制定第二轮刺激计划，以支持该东南亚最大的经济体。印尼经济统筹部长Airlangga Hartarto接受采访称，新一批财政措施将比上周公布的10.3万亿印尼盾（7.25亿美元）的第一批“规模更大”。（新浪）\",\"url\":\"http://news.10jqka.com.cn/20200303/c618041900.shtml\",\"appUrl\":\"http://news.10jqka.com.cn/m618041900/\",\"shareUrl\":\"http://news.10jqka.com.cn/tapp/news/share/618041900/\",\"stock\":[],\"field\":[],\"color\":\"2\",\"tag\":\"黑色\",\"tags\":[{\"id\":\"33777\",\"name\":\"黑色\"}],\"ctime\":\"1583207855\",\"rtime\":\"1583207855\",\"source\":\"\",\"short\":\"在印尼央行为应对新型冠状病毒对金融市场的影响而采取的积极行动的基础上，印度尼西亚正在制定第二轮刺激计划，以支持该东南亚最大的经济体。印尼经济统筹部长Airlangga Hartarto接受采访称，新一批财政措施将比上周公布的10.3万亿印尼盾（7.25亿美元）的第一批“规模更大”。（新浪）\",\"nature\":\"\",\"import\":\"3\",\"tagInfo\":null}],\"filter\":[{\"id\":\"33777\",\"name\":\"黑色\",\"bury\":\"33777\"},{\"id\":\"33779\",\"name\":\"有色\",\"bury\":\"33779\"},{\"id\":\"33781\",\"name\":\"化工\",\"bury\":\"33781\"},{\"id\":\"33783\",\"name\":\"农产品\",\"bury\":\"33783\"},{\"id\":\"33785\",\"name\":\"异动\",\"bury\":\"yd\"}],\"total\":\"578\"}}";

        /// <summary>
        /// Date key to the StackPanel holding that day's item controls. The SortedDictionary orders
        /// keys by string comparison, and that comparison also places new day panels in
        /// stackPanelMain.
        /// </summary>
        private SortedDictionary<string, StackPanel> sortedDicDateNews = new SortedDictionary<string, StackPanel>();
        /// <summary>
        /// Date key to that day's header label. A key is added here exactly when one is added to
        /// sortedDicDateNews, through GetOneDayNewsPanel.
        /// </summary>
        private SortedDictionary<string, Label> sortedDicDateLabels = new SortedDictionary<string, Label>();
        /// <summary>
        /// Date key to the items shown in that day's panel. Their positions in this list are used
        /// as insertion indexes into the panel's children.
        /// </summary>
        private Dictionary<string, List<ExpressNew>> dicDateNewsSingleRecord = new Dictionary<string, List<ExpressNew>>();
        /// <summary>
        /// Every item added so far. Ids here are filtered out of later batches, and its Count sets
        /// the page number for paging.
        /// </summary>
        private List<ExpressNew> expressNewsCache = new List<ExpressNew>();
        public List<ExpressNew> ExpressNewsCache { get => expressNewsCache; set => expressNewsCache = value; }

        /// <summary>
        /// Turned off when the user scrolls away from the top and back on by timerAutoScroll. While
        /// it is on, the poll tick jumps to the top after new items arrive.
        /// </summary>
        private bool IsAutoScroll = true;

        /// <summary>
        /// Poll for new items every 60 s, running from construction. RequestExpressNewsTotally
        /// restarts it.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(60), IsEnabled = true };
        /// <summary>
        /// One-shot 120 s delay that restores auto-scroll. ScrollChanged restarts it on each scroll
        /// away from the top, and it stops itself on its first tick.
        /// </summary>
        private DispatcherTimer timerAutoScroll = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(120), IsEnabled = false };
        /// <summary>
        /// Full-reload timer, run only while the widget is hidden.
        /// </summary>
        private DispatcherTimer timeRequestTotal = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMinutes(10), IsEnabled = false };
        private ScrollViewer scrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        /// <summary>
        /// Holds one DockPanel per date, newest date at index 0.
        /// </summary>
        private StackPanel stackPanelMain = new StackPanel() { Orientation = Orientation.Vertical };

        /// <summary>
        /// Shows the date of the group at the top of the viewport, or "今天" when that date equals
        /// today's local date.
        /// </summary>
        private Label lblTopDate = new Label()
        {
            Content = "--",
            Margin = new Thickness(6, 0, 0, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        /// <summary>
        /// Hides items whose IsEmergency is false. Its state is saved under
        /// function_set/ExpressNews/onlyEmergency.
        /// </summary>
        private CheckBox cbOnlyEmergecy = new CheckBox()
        {
            Content = "只看要闻",
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        /// <summary>
        /// Clicking it fetches the newest items and scrolls to the top.
        /// </summary>
        private WeldalioIcon iconToTop = new WeldalioIcon("DrawingGroup.GoToTop")
        {
            SizePattern = IconSizePattern.S16,
            Margin = new Thickness(0, 0, 2, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        /// <summary>
        /// End-of-list marker. It sits under the list inside the scroll content, so it is seen only
        /// after scrolling to the end.
        /// </summary>
        private Label lblBottomLine = new Label()
        {
            Content = "--我是有底线的--",
            HorizontalAlignment = HorizontalAlignment.Center,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// Raised with true when new items arrive while the widget is hidden or scrolled down.
        /// Raised with false when the widget becomes visible or the view reaches the top.
        /// </summary>
        public event Action<bool> HaveLatestNews;

        /// <summary>
        /// The layout is built before BindEvents and loading because both touch the controls. The
        /// initial load is started without being awaited, so the constructor returns while pages
        /// are still arriving.
        /// </summary>
        public ExpressNewsWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout();
            BindEvents();
            InitContentUtilVerticalScrollbarShow();
        }

        /// <summary>
        /// Builds a 25-pixel toolbar over a ScrollViewer. The top date sits at the left; the icon
        /// is added first with Dock.Right, so it ends up rightmost with the checkbox to its left.
        /// LastChildFill is false so the checkbox is not stretched.
        /// </summary>
        public UIElement CreateDefaultLayout()
        {
            var mainPanle = new DockPanel();

            var toolBar = new DockPanel
            {
                LastChildFill = false,
                Height = 25
            };
            toolBar.SetBackgroundKey(BrushKeys.Module);

            iconToTop.SetBackgroundKey(BrushKeys.Text);
            cbOnlyEmergecy.SetForegroundKey(BrushKeys.AccentBorder);
            cbOnlyEmergecy.SetResourceReference(Control.ForegroundProperty, "ExpressNews.Static.Foreground");
            lblTopDate.SetFontSizeKey(FontKeys.Smaller);
            cbOnlyEmergecy.SetFontSizeKey(FontKeys.Smaller);

            toolBar.AddChild(lblTopDate, Dock.Left);
            toolBar.AddChild(iconToTop, Dock.Right);
            toolBar.AddChild(cbOnlyEmergecy, Dock.Right);

            var dockPanelScroll = new DockPanel();
            dockPanelScroll.AddChild(stackPanelMain, Dock.Top);
            dockPanelScroll.AddChild(lblBottomLine, Dock.Top);

            scrollViewer.Content = dockPanelScroll;

            mainPanle.AddChild(toolBar, Dock.Top);
            // Added last to a DockPanel that keeps the default LastChildFill, so the scroll area
            // takes all height below the toolbar.
            mainPanle.AddChild(scrollViewer, Dock.Top);
            return mainPanle;
        }

        /// <summary>
        /// Wires every trigger for fetching: clicks, timer ticks, visibility, mouse wheel,
        /// scrolling and keys. It also restores the saved filter choice.
        /// </summary>
        private void BindEvents()
        {
            iconToTop.MouseDown += async (sender, e) =>
            {
                var result = await RequestLastestExpressNews();
                if (result != null && result.Any())
                {
                    // The list is passed by ref and AddExpressNews removes already-cached ids from
                    // it in place.
                    AddExpressNews(ref result, true);
                }
                scrollViewer.ScrollToHome();
            };

            // IsChecked is set before the Checked and Unchecked handlers are attached, so
            // restoring the saved value does not run them or write the setting back.
            var isOnlyEmergency = GetIsOnlyEmergency();
            cbOnlyEmergecy.IsChecked = isOnlyEmergency;

            cbOnlyEmergecy.Checked += (sender, e) =>
            {
                // Only non-important items change; important ones stay visible in both modes.
                // Headers and the top date are then recomputed because whole days may have become
                // empty.
                ExpressNewsCache?.Where(r => !r.IsEmergency).ToList().ForEach(r => r.IsVisible = false);
                HandleDateNewsTitleVisibility();
                SetTopBarDate();
                // Stored as "true"/"false"; GetIsOnlyEmergency reads it case-insensitively.
                personal_center.instance.SetValue("function_set/ExpressNews/onlyEmergency", "true", true);
            };

            cbOnlyEmergecy.Unchecked += (sender, e) =>
            {
                ExpressNewsCache?.Where(r => !r.IsEmergency).ToList().ForEach(r => r.IsVisible = true);
                HandleDateNewsTitleVisibility();
                SetTopBarDate();
                personal_center.instance.SetValue("function_set/ExpressNews/onlyEmergency", "false", true);
            };

            this.timer.Tick += async (sender, e) =>
            {
                // Any exception from fetching or adding is swallowed, so a failed poll just waits
                // for the next tick.
                try
                {
                    var result = await RequestLastestExpressNews();
                    if (result != null && result.Any())
                    {
                        AddExpressNews(ref result, true);
                        // Signal new items only when the user cannot see the top: the widget is
                        // hidden or scrolled down.
                        if (!this.IsVisible || scrollViewer.VerticalOffset > 0)
                        {
                            HaveLatestNews?.Invoke(true);
                        }

                        if (IsAutoScroll)
                        {
                            scrollViewer.ScrollToHome();
                        }
                    }
                }
                catch (Exception)
                {
                }
            };

            this.timerAutoScroll.Tick += (sender, e) =>
            {
                // Re-enables auto-scroll once and stops, so the timer acts as a single delay.
                this.IsAutoScroll = true;
                timerAutoScroll.Stop();
                timerAutoScroll.IsEnabled = false;
            };

            this.timeRequestTotal.Tick += async (sender, e) =>
            {
                await RequestExpressNewsTotally();
            };

            // On becoming visible, fetch newer items, clear the new-items signal and stop the full
            // reload. On becoming hidden, arm the 10-minute full reload.
            this.IsVisibleChanged += async (sender, e) =>
            {
                if (IsVisible)
                {
                    var result = await RequestLastestExpressNews();
                    if (result != null && result.Any())
                    {
                        AddExpressNews(ref result, true);
                        scrollViewer.ScrollToHome();
                    }
                    HaveLatestNews?.Invoke(false);

                    timeRequestTotal.Stop();
                    timeRequestTotal.IsEnabled = false;

                    // Reports the view of this page to WeldalioBratenor with the "7*24快讯" label.
                    WeldalioBratenor.Current.SendActionInPage(24856, BratenorInputDevice.none, BratenorUserInput.none, BratenorBurying.FuturePro_ExpressNews, new string[] { "7*24快讯" });
                }
                else
                {
                    timeRequestTotal.Start();
                    timeRequestTotal.IsEnabled = true;
                }
            };

            // Reaching the end does not raise ScrollChanged again, so a further downward wheel
            // turn (negative Delta) at the bottom requests the next page.
            scrollViewer.PreviewMouseWheel += async (sender, e) =>
            {
                if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && e.Delta < 0)
                {
                    await FillMoreExpressNews();
                }
            };

            scrollViewer.ScrollChanged += async (sender, e) =>
            {
                // A change of offset away from the top turns auto-scroll off and re-arms the 120 s
                // timer that turns it back on.
                if (e.VerticalChange != 0 && scrollViewer.VerticalOffset > 0)
                {
                    IsAutoScroll = false;
                    timerAutoScroll.Start();
                    timerAutoScroll.IsEnabled = true;
                }

                // Back at the top, nothing new is unseen any more.
                if (scrollViewer.VerticalOffset == 0)
                {
                    HaveLatestNews?.Invoke(false);
                }

                // Also true when the content is shorter than the viewport (both values 0), so an
                // extent change there pulls another page.
                if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    await FillMoreExpressNews();
                }

                SetTopBarDate();
            };

            this.PreviewKeyDown += async (sender, e) =>
            {
                // Down arrow or Page Down (Key.Next) at the bottom also loads the next page.
                if (e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Next)
                {
                    if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                    {
                        await FillMoreExpressNews();
                    }
                }
            };


        }

        /// <summary>
        /// Full reload, skipped while visible. It restarts the poll countdown and cancels any
        /// pending auto-scroll restore, then empties the cache, all three dictionaries and the page
        /// counter. The panel is cleared on the dispatcher and awaited, so reloading starts from an
        /// empty list.
        /// </summary>
        private async Task RequestExpressNewsTotally()
        {
            if (IsVisible)//可视状态请求最新数据
            {
                return;
            }

            Log("执行一次全量请求");
            this.timer.Stop();
            this.timer.IsEnabled = false;
            this.timer.Start();
            this.timer.IsEnabled = true;
            this.timerAutoScroll.Stop();
            this.timerAutoScroll.IsEnabled = false;

            expressNewsCache.Clear();
            sortedDicDateNews.Clear();
            sortedDicDateLabels.Clear();
            dicDateNewsSingleRecord.Clear();
            _currentPage = 0;
            await Dispatcher.BeginInvoke(new Action(() =>
             {
                 stackPanelMain.Children.Clear();
             }));

            InitContentUtilVerticalScrollbarShow();
        }

        /// <summary>
        /// 初始化快讯数据直到快捷数据的高度充满屏幕使得滚动条出现
        /// </summary>
        private async Task InitContentUtilVerticalScrollbarShow()
        {
            // Pages older items until the cache holds at least 20 important items or a page adds
            // nothing. For example, with 2 important items in each 10-item page, about 10 pages
            // are loaded.
            var isOnlyEmergency = GetIsOnlyEmergency();

            int emergencyCount = 0;
            int addCount = 0;
            do
            {
                // The count returned is taken after duplicates are removed, so a page made only of
                // known ids also ends the loop.
                addCount = await FillMoreExpressNews();
                emergencyCount = ExpressNewsCache.Where(r => r.IsEmergency).Count();
            } while (emergencyCount < 20 && addCount > 0);
            Log($"调用InitContentUtilVerticalScrollbarShow方法，emergencyCount:{emergencyCount};addCount:{addCount}");
        }

        /// <summary>
        /// Waits 2 s, then adds the items parsed from the fixed olderNews text and returns that
        /// text.
        /// </summary>
        private async Task<string> GetNews()
        {
            await Task.Delay(2000);

            var result = ParseJsonResponse(olderNews);
            AddExpressNews(ref result);

            return olderNews;
        }

        /// <summary>
        /// Merges a batch into the view. It removes items whose Id is already cached, groups the
        /// rest by CreateDate, and either builds a new day panel or inserts into the existing one.
        /// </summary>
        private void AddExpressNews(ref List<ExpressNew> expressNews, bool isAddLatestNews = true)
        {
            if (expressNews == null || !expressNews.Any()) return;

            var intersectIds = expressNewsCache.Select(r => r.Id).Intersect(expressNews.Select(r => r.Id));
            if (intersectIds != null && intersectIds.Any())
            {
                // The mutation happens on the caller's list, so after the call the caller's count
                // is the number of genuinely new items.
                expressNews.RemoveAll(r => intersectIds.Contains(r.Id));
            }

            // Days are handled newest first, and within a day items are ordered by TimeSpanTime
            // descending.
            var dicDateExpressNews = expressNews.OrderByDescending(r => r.TimeSpanTime).GroupBy(r => r.CreateDate).OrderByDescending(r => r.Key);
            foreach (var dayNews in dicDateExpressNews)
            {
                var strDate = dayNews.Key;
                if (!sortedDicDateNews.TryGetValue(strDate, out StackPanel stackPanel))/*不存在日期进行插入*/
                {
                    var dayNewsInstance = new List<ExpressNew>();
                    var stackPanelDayNews = new StackPanel();
                    foreach (var item in dayNews)
                    {
                        var singleExpressNews = new SingleExpressNews(item, on_show_web_dialog);
                        Log($"按序插入快讯 id:{item.Id}---Title:{item.Title}---TimeSpanTime:{item.TimeSpanTime}---CreateDate:{item.CreateDate}---CreateTime:{item.CreateTime}");
                        stackPanelDayNews.Children.Add(singleExpressNews);
                        dayNewsInstance.Add(item);
                    }
                    // This Add would throw on a repeated key; the TryGetValue miss above
                    // guarantees the date is new in all three dictionaries.
                    dicDateNewsSingleRecord.Add(strDate, dayNewsInstance);
                    //计算索引
                    var indexDayLater = sortedDicDateNews.Keys.Where(r => r.CompareTo(strDate) > 0);
                    var indexInsert = indexDayLater == null || !indexDayLater.Any() ? 0 : indexDayLater.Count();
                    var oneDayPanel = GetOneDayNewsPanel(stackPanelDayNews, strDate);
                    stackPanelMain.Children.Insert(indexInsert, oneDayPanel);
                    sortedDicDateNews.Add(strDate, stackPanelDayNews);
                }
                else//日期存在，对当前日期进行排序插入
                {
                    // For a known date, each item goes just before the first recorded item with a
                    // smaller TimeSpanTime.
                    dicDateNewsSingleRecord.TryGetValue(strDate, out List<ExpressNew> singleRecordLst);
                    if (singleRecordLst != null)
                    {
                        foreach (var newsItem in dayNews)
                        {
                            var singleExpressNews = new SingleExpressNews(newsItem, on_show_web_dialog);
                            singleRecordLst.Sort();
                            // For example, with recorded times 50, 40, 30, a new item at 45 gets
                            // index 1 and lands between 50 and 40; at 20 it gets -1 and is
                            // appended. The list is first sorted by ExpressNew's own comparison,
                            // and the index is used as the panel position, so the two line up only
                            // if that ordering is newest first.
                            var indexInsert = singleRecordLst.FindIndex(r => r.TimeSpanTime < newsItem.TimeSpanTime);//找到时间的插入点（注意正序or倒序）
                            // An index at or past the panel's child count places no control,
                            // though the item is still recorded below.
                            if (indexInsert >= 0 && indexInsert < stackPanel.Children.Count)
                            {
                                Log($"指定位置插入快讯index:{indexInsert}---id:{newsItem.Id}---Title:{newsItem.Title}---TimeSpanTime:{newsItem.TimeSpanTime}---CreateDate:{newsItem.CreateDate}---CreateTime:{newsItem.CreateTime}");
                                stackPanel.Children.Insert(indexInsert, singleExpressNews);
                            }
                            else if (indexInsert == -1)
                            {
                                Log($"尾部插入快讯 id:{newsItem.Id}---Title:{newsItem.Title}---TimeSpanTime:{newsItem.TimeSpanTime}---CreateDate:{newsItem.CreateDate}---CreateTime:{newsItem.CreateTime}");
                                stackPanel.Children.Add(singleExpressNews);
                            }
                            singleRecordLst.Add(newsItem);
                        }
                    }
                }
            }
            // Only the deduplicated items enter the cache.
            ExpressNewsCache.AddRange(expressNews);
            HandleDateNewsTitleVisibility();
            SetTopBarDate();
        }

        /// <summary>
        /// Wraps a day's stack under a centred date label and registers that label. The label Add
        /// would throw on a repeated date, so it is called only for new dates.
        /// </summary>
        private UIElement GetOneDayNewsPanel(StackPanel stack, string date)
        {

            DockPanel dockPanel = new DockPanel()
            {
                Margin = new Thickness(0, 0, 0, 8)
            };
            var lblDate = new Label
            {
                Content = date,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            lblDate.SetFontSizeKey(FontKeys.Smaller);
            dockPanel.AddChild(lblDate, Dock.Top);
            dockPanel.AddChild(stack, Dock.Top);

            this.sortedDicDateLabels.Add(date, lblDate);
            return dockPanel;
        }

        /// <summary>
        /// Returns items newer than the newest cached timestamp, or null. With an empty cache no
        /// request is made: either the Max is null or it throws and the catch returns null.
        /// </summary>
        private async Task<List<ExpressNew>> RequestLastestExpressNews()
        {
            try
            {
                var latestCtime = expressNewsCache?.Max(r => r.TimeSpanTime);
                if (latestCtime != null)
                {
                    // Passing the newest known time lets the server return only later items. Any
                    // overlap is still removed by AddExpressNews.
                    string ctimeParams = "&ctime=" + latestCtime;
                    var httpResult = await Globals.HttpGetStringAsync(RequestLastestUrl + ctimeParams);
                    return ParseJsonResponse(httpResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the next older page and returns how many new items it added. For example, with 25
        /// cached items the derived page is 3; if _currentPage was 3 it becomes 4, and page 4 is
        /// requested. This keeps paging forward when duplicates stop the cache from growing.
        /// </summary>
        private async Task<int> FillMoreExpressNews()
        {
            int page = expressNewsCache.Count / PageSize + 1;
            _currentPage++;
            if (page < _currentPage)
            {
                page = _currentPage;
            }
            else
            {
                _currentPage = page;
            }
            Log($"当前的page:{page};_currentPage:{_currentPage}");
            var newsForFill = await RequestMoreExpressNews(page, PageSize);
            if (newsForFill != null && newsForFill.Any())
            {
                AddExpressNews(ref newsForFill, false);
            }
            var isMoreNewsEmpty = newsForFill == null || !newsForFill.Any();
            // The bottom line shows only when this page returned nothing and the cache size is
            // within 50 of TotalCount. Otherwise the line is hidden again.
            var isClose = Math.Abs(expressNewsCache.Count() - TotalCount) <= 50;
            if (isMoreNewsEmpty && isClose)
            {
                Log($"显示底线，ExpressNewsCache.Count:{expressNewsCache.Count()};TotalCount:{TotalCount}");
                lblBottomLine.Visibility = Visibility.Visible;
            }
            else
            {
                lblBottomLine.Visibility = Visibility.Collapsed;
            }
            return newsForFill == null ? 0 : newsForFill.Count();
        }

        /// <summary>
        /// Any failure, including in the network call or parsing, yields null, which callers treat
        /// as an empty page.
        /// </summary>
        private async Task<List<ExpressNew>> RequestMoreExpressNews(int page, int pagesize)
        {
            try
            {
                string pageParams = "&page=" + page;
                string pagesizeParams = "&pagesize=" + pagesize;
                var httpResult =
                    await Globals.HttpGetStringAsync(RequestMoreUrl + pageParams + pagesizeParams);
                return ParseJsonResponse(httpResult);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Exact match against today's local date formatted yyyy-MM-dd; any other format never
        /// counts as today.
        /// </summary>
        private bool IsToday(string date)
        {
            return DateTime.Now.ToString("yyyy-MM-dd").Equals(date);
        }

        /// <summary>
        /// A missing or non-"true" setting means the filter is off.
        /// </summary>
        private bool GetIsOnlyEmergency()
        {
            string isOnlyEmergency =
                personal_center.instance.GetValue("function_set/ExpressNews/onlyEmergency");
            var result = string.Equals(isOnlyEmergency, "TRUE", StringComparison.OrdinalIgnoreCase);
            return result;
        }

        /// <summary>
        /// After reversing, index 0 is the newest date. Its header is always hidden, since the top
        /// bar shows it. Any other header is hidden when none of that day's items is visible, for
        /// example when the filter hides every item that day. A date with no record is left
        /// unchanged.
        /// </summary>
        private void HandleDateNewsTitleVisibility()
        {
            var lstDate = this.sortedDicDateLabels.Keys.ToList();
            lstDate.Reverse();
            foreach (var item in this.sortedDicDateLabels)
            {
                if (lstDate.IndexOf(item.Key) == 0)
                {
                    item.Value.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (dicDateNewsSingleRecord.TryGetValue(item.Key, out List<ExpressNew> lst))
                    {
                        var hasAnyItemHide = lst.All(r => !r.IsVisible);
                        item.Value.Visibility = hasAnyItemHide ? Visibility.Collapsed : Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Labels are reversed into on-screen order, top to bottom. Each is counted when its
        /// position relative to the scroll viewer is at or above the top edge, so the last one
        /// counted heads the group now at the top. For example, labels at Y -300, -20 and 150 give
        /// index 1, the second label.
        /// </summary>
        private void SetTopBarDate()
        {
            var labels = this.sortedDicDateLabels.Values.ToList();
            if (labels == null || !labels.Any()) return;

            labels.Reverse();
            var index = -1;
            // The newest label is always kept as a candidate even though
            // HandleDateNewsTitleVisibility keeps it collapsed.
            var visibleLabel = labels.Where(la => la.Visibility == Visibility.Visible || labels.IndexOf(la) == 0).ToList();
            visibleLabel.ForEach(r =>
            {
                var point = r.TranslatePoint(new Point(), scrollViewer);
                if (point.Y <= 0)
                {
                    index++;
                }
            });//拿到当前显示快讯的label
            // If no label is at or above the top, the displayed date stays as it was.
            if (index < 0) return;

            var label = visibleLabel[index];

            var strContent = label.Content.ToString();

            if (!string.IsNullOrEmpty(strContent))
            {
                if (IsToday(strContent))
                {
                    this.lblTopDate.Content = "今天";
                }
                else
                {
                    this.lblTopDate.Content = strContent;
                }
            }
        }

        /// <summary>
        /// Appends a timestamped line to ExpressNews.Log beside the entry assembly, but only for
        /// users listed in RuntimeMonitor.ListUsers. Every error is swallowed, so logging cannot
        /// break the caller.
        /// </summary>
        private void Log(string msg)
        {
            try
            {
                string user_name = Helpers.GetCurUserName();
                if (!RuntimeMonitor.ListUsers.Contains(user_name))
                {
                    return;
                }
                string location = Assembly.GetEntryAssembly().Location;
                string path = Path.Combine(Path.GetDirectoryName(location), "ExpressNews.Log");
                using (FileStream fs = new FileStream(path: path, mode: FileMode.Append))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.WriteLineAsync($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}    {msg}");
                        sw.Close();
                    }
                }
            }
            catch
            {
            }
        }

        #region module must
        /// <summary>
        /// Left empty: this widget loads through its own timers, visibility and scroll events, not
        /// through the market or data-feed calls.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {

        }
        public override void StopDataFeed()
        {

        }

        public override bool isLogicSealMember { get; set; }
        #endregion
    }
}
