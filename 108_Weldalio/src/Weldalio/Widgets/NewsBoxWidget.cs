/*
 * Shows a news panel for one security as one or more side-by-side NewsListContainer columns in a
 * grid, and hands the items it shows to the MCP and plugin-context callers. Setting Security
 * creates two containers on first use and calls ResizeNewBox. ResizeNewBox picks a column layout
 * from the market table, resets each container's paging state and then calls UpdateNews, which
 * fills the containers through NewsCenter. SetInfoTypes instead builds one container per supported
 * type and switches the widget to a mode where resizes and feed starts only reload. Each container
 * keeps its paging position in newsOffset, where "end" means no further pages.
 * GetDataToMcpServiceAsync reads the news back out of the rendered list items rather than from the
 * server replies.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class NewsBoxWidget : Widget, ISecuritySettable, IInfoTypeSettable, IWeekEventLanguage, IMcpGetDataInterface, ISealedContainerInterface, IClawContext, IMcpCapabilityProvider
    {
        #region MCP
	    //剪好快讯 供llm调用时参考
        public string[] GetMcpTools()
        {
            // A single tool name is advertised; it is not linked to any member of this class.
            return new string[] { "getStockInfoEvents" };
        }
        #endregion

        /// <summary>
        /// Starts as the bad security, so the market-based layout is not built until a real
        /// security is assigned through the Security setter.
        /// </summary>
        private Weldalio.Core.Security _security = Security.BadSecurity;
        /// <summary>
        /// Holds one column per container. UpdateNews, StartDataFeed and the MCP export walk this
        /// grid's children, not the containers list, so a container removed from the grid is
        /// skipped by all of them.
        /// </summary>
        private readonly System.Windows.Controls.Grid containerGrid = new System.Windows.Controls.Grid();
        /// <summary>
        /// Indexed in step with the grid's column definitions, since AddNewContainer adds one
        /// column for each container it creates.
        /// </summary>
        private readonly List<NewsListContainer> containers = new List<NewsListContainer>();

        /// <summary>
        /// Marks a load that was skipped or deferred. It is set when Security is assigned or when a
        /// rebuild finds the panel hidden, and it is cleared only once UpdateNews gets past its
        /// visibility checks. StartDataFeed reads it to decide between a full rebuild and a plain
        /// reload.
        /// </summary>
        private bool isNeedRequest = false;
        /// <summary>
        /// Threshold in pixels, applied to both width and height in HandleSizeChanged, below which
        /// a size change is ignored.
        /// </summary>
        private int MinWidthChange = 5;

        public string ComponentName { get; set; } = "快讯";

        public NewsBoxWidget(ViewableModule parent_module) : base(parent_module)
        {
            // 处理可见性变化事件
            IsVisibleChanged += (_, e) =>
            {
                // Forwards every visibility change to the pipe host's handler, if one is
                // registered, with the new IsVisible value.
                PipeServiceHost.OnComponentVisibilityChanged?.Invoke(this, (bool)e.NewValue);
            };

            var layout = CreateDefaultLayout();
            layout.SetDefaultFontConfig();
            layout.SetDefaultFontConfig();
            // The grid is wrapped in a UserControl and becomes this widget's child, so any
            // container added later shows up without further wiring.
            Child = layout;

            this.SizeChanged += HandleSizeChanged;
        }
        /// <summary>
        /// When true, ResizeNewBox uses the fixed IndustryNews and JGCBHF pair whatever the
        /// security's market is.
        /// </summary>
        public bool IsIndustryNewsBox { get; set; } = false;
        /// <summary>
        /// Set by SetInfoTypes and never reset in this class, so once that method has run, all
        /// later resizes and feed starts only reload.
        /// </summary>
        bool IsHkNewsBoxs { get; set; } = false;
        private async void HandleSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // A change is ignored only when both dimensions move by less than MinWidthChange. For
            // example, 400x300 to 403x302 is ignored, while 400x300 to 410x300 goes on to a reload
            // or rebuild.
            if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) < MinWidthChange)
            {
                if (Math.Abs(e.NewSize.Height - e.PreviousSize.Height) < MinWidthChange)
                {
                    return;
                }
            }
            // Boxes set up through SetInfoTypes keep their own containers and only reload. The
            // reload is awaited here; ResizeNewBox starts the same reload without waiting.
            if (IsHkNewsBoxs)
            {
                await UpdateNews(_security, false);
            }
            else
            {
                ResizeNewBox();
            }
        }
        public Weldalio.Core.Security Security
        {
            get { return _security; }
            set
            {
                // The field is written before anything else because ResizeNewBox and UpdateNews
                // read _security rather than receiving the value.
                _security = value;
                isNeedRequest = true;
                if (!containers.Any())
                {
                    // Exactly two containers are made on first assignment, which is the most any
                    // market layout uses. ResizeNewBox later hides or removes the second one when
                    // it is not needed.
                    containers.Add(AddNewContainer());
                    containers.Add(AddNewContainer());
                }
                // Bad or null securities only store the value and the two containers; no layout or
                // request runs for them.
                if (!Security.IsNullOrBad(_security))
                {
                    ResizeNewBox();
                }
            }
        }

        public void SetInfoTypes(List<Weldalio.Core.InfoType> value)
        {
            // Existing containers and their columns are discarded, so each call replaces the
            // previous set instead of adding to it.
            ClearGridAndContainers();
            foreach (var infotype in value)
            {
                // Types missing from commonInfoTypes are dropped silently. If none match, the grid
                // ends up with no containers.
                if (commonInfoTypes.Contains(infotype))
                {
                    var container = AddNewContainer();
                    container.configItem = new InfoConfigItem(infotype, InfoColumnType.OneColumn);
                    containers.Add(container);
                }
            }
            IsHkNewsBoxs = true;
        }
        public override bool isLogicSealMember { get => false; set { } }

        private string _componentId;
        /// <summary>
        /// Created on first read and then reused, so the id stays the same for the life of this
        /// instance.
        /// </summary>
        public string ComponentId => _componentId ??= Guid.NewGuid().ToString();

        public bool IsCanVisble => this.IsVisible;

        private void ClearGridAndContainers()
        {
            containerGrid.ColumnDefinitions.Clear();
            containerGrid.Children.Clear();
            containers.Clear();
        }

        /// <summary>
        /// Keeps the most recently queued rebuild so that a newer call can abort it while it is
        /// still pending.
        /// </summary>
        private DispatcherOperation ResizeOperation;

        private void ResizeNewBox()
        {
            // Boxes set up through SetInfoTypes keep their own containers and only reload; the
            // rebuild below would overwrite their config with the market table.
            if (IsHkNewsBoxs)
            {
                _ = UpdateNews(_security, false);
                return;
            }
            // Aborting a rebuild that has not started yet means rapid resizes or security changes
            // run only the last queued rebuild.
            if (ResizeOperation != null && ResizeOperation.Status == DispatcherOperationStatus.Pending)
            {
                ResizeOperation.Abort();
            }
            // Queued at Background priority, below layout in the WPF dispatcher, so ActualWidth is
            // normally up to date when the column widths are computed.
            ResizeOperation = Dispatcher.BeginInvoke(new Action(async () =>
            {
                InfoConfigItem[] infoConfigItems = null;

                // The first branch that matches sets the layout: the industry flag first, then
                // markets for which IsNeedReveal is true, then the market table, and finally the
                // default pair.
                if (IsIndustryNewsBox)
                {
                    infoConfigItems = new InfoConfigItem[]
                        {
                            new InfoConfigItem(InfoType.IndustryNews,InfoColumnType.OneColumn),
                            new InfoConfigItem(InfoType.JGCBHF,InfoColumnType.OneColumn),
                        };
                }
                else if (!_security.Market.IsBad && _security.Market.IsNeedReveal())
                {
                    infoConfigItems = new InfoConfigItem[]
                        {
                            new InfoConfigItem(InfoType.Event,InfoColumnType.TwoColumn),
                        };
                }
                else
                {
                    // The table is scanned for the first key array that contains the market. A key
                    // lookup would not work, because array keys compare by reference.
                    var items = infoConfigItemsByMarket
                                        .Where(item => item.Key.Contains(_security.Market)).ToArray();
                    if (!items.Any())
                    {
                        // The default pair is built once, cached in defaultCofigItems, and then
                        // shared by every later rebuild that falls through to it.
                        if (defaultCofigItems == null)
                        {
                            defaultCofigItems = new InfoConfigItem[]
                            {
                                new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                                new InfoConfigItem(InfoType.IndustryNews,InfoColumnType.OneColumn),
                            };
                        }
                        infoConfigItems = defaultCofigItems;
                    }
                    else
                    {
                        infoConfigItems = items.First().Value;
                    }
                }

                // Each configured column gets an equal share of the width. For example, a width of
                // 600 gives 300 per column with two items and 600 with one.
                var itemWidth = ActualWidth / infoConfigItems.Length;
                if (infoConfigItems.Length == 1 && containers.Count == 2)
                {
                    // With a one-item layout, the second container is taken out of the grid, so
                    // UpdateNews neither counts nor loads it. A later two-item layout puts it
                    // back.
                    containerGrid.Children.Remove(containers[1]);
                }
                else if (containers.Count == 2 && !containerGrid.Children.Contains(containers[1]))
                {
                    containerGrid.Children.Add(containers[1]);
                }
                // Stops at the shorter of the layout and the container list, so any surplus on
                // either side is left unchanged.
                for (int i = 0; i < infoConfigItems.Length && i < containers.Count; ++i)
                {
                    if (containers[i].newsListBox.Items.Count > 0)
                    {
                        containers[i].newsListBox.ScrollIntoView(containers[i].newsListBox.Items[0]);
                    }

                    containers[i].Visibility = Visibility.Visible;
                    containers[i].configItem = infoConfigItems[i];
                    // Clearing the offset, the request flag and the last request time starts
                    // paging again from scratch for the new configuration. The date used is the
                    // earliest one DateTime can hold.
                    containers[i].newsOffset = "";
                    containers[i].isRequestingNews = false;
                    containers[i].lastRequestTime = new DateTime(1, 1, 1);
                    if (itemWidth > 0)
                    {
                        // Column definitions match containers by index because AddNewContainer
                        // adds one column per container. A width of zero or less keeps the star
                        // sizing from creation.
                        containerGrid.ColumnDefinitions[i].Width = new GridLength(itemWidth);
                    }
                }
                if (IsVisible && ActualWidth > 0)
                {
                    await UpdateNews(_security, false);
                }
                else
                {
                    // When hidden or still unmeasured, the load is deferred. StartDataFeed sees
                    // the flag and runs the rebuild again later.
                    isNeedRequest = true;
                }
            }), DispatcherPriority.Background);
        }
        
        private InfoConfigItem[] defaultCofigItems = null;
        public async Task UpdateNews(Weldalio.Core.Security security, bool IsUpdateByTimer = false)
        {
            // Nothing is requested while the panel is hidden, not loaded or has no width.
            // isNeedRequest stays as it was in that case, so a deferred load is not lost.
            if (!IsVisible || !IsLoaded || ActualWidth <= 0)
            {
                return;
            }
            isNeedRequest = false;
            int containerVisbleCount = 0;
            // Timer updates ask for Earliest from each container's stored offset. All other calls
            // ask for More with an empty offset, which reloads the list from its start.
            NewsRequestType newsRequestType = NewsRequestType.More;
            if (IsUpdateByTimer)
            {
                newsRequestType = NewsRequestType.Earliest;
            }
            string reqOffset = "";
            // Counts only the visible containers that are still in the grid. The count divides the
            // width among the columns that will actually render.
            foreach (NewsListContainer container in containerGrid.Children)
            {
                if (container.Visibility == Visibility.Visible)
                {
                    containerVisbleCount++;
                }
            }
            // For options and OTC funds, stock names for the main market are requested before any
            // news is fetched.
            if (security.Market.IsOption() || security.IsOtcFund())
            {
                await StockNameRequestManager.instance.RequestStockName(
                    StockNameRequestManager.instance.GetMainMarket(security));
            }
            foreach (NewsListContainer container in containerGrid.Children)
            {
                // Each container loses its selection, scrolls back to the top and has keyboard
                // navigation turned off before its data is replaced.
                container.newsListBox.SelectedIndex = -1;
                if (container.newsListBox.Items.Count > 0)
                {
                    container.newsListBox.ScrollIntoView(container.newsListBox.Items[0]);
                }
                KeyboardNavigation.SetControlTabNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetDirectionalNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetIsTabStop(container, false);
                if (container.configItem == null)
                {
                    // A container without a config ends the whole update, so containers after it
                    // in the grid are not requested in this pass.
                    return;
                }
                InfoType infoField = container.configItem.type;
                List<NewInfoReplyDataItem> orderedData = null;
                if (newsRequestType == NewsRequestType.Earliest)
                {
                    reqOffset = container.newsOffset;
                }
                NewsReplyData reqresult = await NewsCenter.Instanse.RequestNews(infoField, security, newsRequestType, reqOffset);
                if (reqresult == null || reqresult.listData == null || reqresult.listData.Count == 0)
                {
                    // An empty or missing reply empties the list and moves on to the next
                    // container, leaving its offset unchanged.
                    container.newsListBox.Items.Clear();
                    continue;
                }
                orderedData = reqresult.listData;
                var reqOffsetOut = reqresult.offset;
                if (string.IsNullOrEmpty(reqOffsetOut))
                {
                    // A reply without an offset is stored as "end", which makes
                    // RequestMoreNewsAsync stop paging this container.
                    reqOffsetOut = "end";
                }
                container.newsOffset = reqOffsetOut;
                // If Security was reassigned while the request was pending, the reply and the rest
                // of the update are abandoned. IndustryNews and JGCBHF results are still shown in
                // that case.
                if (security != _security && infoField != InfoType.IndustryNews && infoField != InfoType.JGCBHF)
                {
                    return;
                }
                if (containerVisbleCount <= 0)
                {
                    return;
                }
                // Each visible container gets an equal share of the widget's width. For example,
                // 600 across two visible containers gives a maxWidth of 300.
                var maxWidth = ActualWidth / containerVisbleCount;
                ReplaceNewsData(orderedData, container, maxWidth);
            }
        }
        public async Task RequestLastestNewsAsync(NewsListContainer container)
        {
            if (container.configItem == null)
            {
                return;
            }

            // Requests the Latest page from an empty offset for the widget's current security,
            // then replaces the list, sizing items by this container's own width.
            NewsReplyData reqData = await RequestNewsDataAsync(Security, container.configItem.type, NewsRequestType.Latest, "");
            if (reqData == null || reqData.listData == null || reqData.listData.Count == 0)
            {
                // An empty reply clears the list without touching the stored offset.
                container.newsListBox.Items.Clear();
                return;
            }

            if (string.IsNullOrEmpty(reqData.offset))
            {
                container.newsOffset = "end";
            }
            else
            {
                container.newsOffset = reqData.offset;
            }

            ReplaceNewsData(reqData.listData, container, container.ActualWidth);
        }

        public async Task RequestMoreNewsAsync(NewsListContainer container)
        {
            // Continues from the stored offset. "end" means the previous reply had no further
            // page, so nothing is requested.
            var reqOffset = container.newsOffset;
            if (reqOffset == "end")
            {
                return;
            }

            var reqData = await RequestNewsDataAsync(Security, container.configItem.type, NewsRequestType.More, reqOffset);
            // A null reply leaves both the list and the offset unchanged. An empty list still
            // updates the offset and appends nothing.
            if (reqData == null || reqData.listData == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(reqData.offset))
            {
                container.newsOffset = "end";
            }
            else
            {
                container.newsOffset = reqData.offset;
            }

            // Appends items after the existing ones instead of replacing the list, unlike
            // ReplaceNewsData.
            AddNewsDataToEnd(reqData.listData, container);
        }

        private async Task<NewsReplyData> RequestNewsDataAsync(Security security, InfoType infoField, NewsRequestType newsRequestType, string reqOffset)
        {
            var reqresult = await NewsCenter.Instanse.RequestNews(infoField, security, newsRequestType, reqOffset);
            return reqresult;
        }

        private void AddNewsDataToEnd(List<NewInfoReplyDataItem> listData, NewsListContainer container)
        {
            // In two-column mode each list row takes two consecutive news items, left then right.
            var isDoubleColumn = container.configItem.columnType == InfoColumnType.TwoColumn;
            var itemCount = 0;
            for (int i = 0; i < listData.Count; ++i)
            {
                var item = listData[i];               
                NewsBoxItem newsBoxItem = null;
                var lstItem = new ListBoxItem();

                NewsBoxItemInfo newsItemInfoLeft = new NewsBoxItemInfo(item.Type, GetTitle(item.Title), item.Url, item.Time,
                    Math.Max(0, container.ActualWidth - 8*4));
                if (!isDoubleColumn)
                {
                    newsBoxItem = new NewsBoxItem(newsItemInfoLeft);
                }
                else
                {
                    // Moves the index onto the right-hand item. Together with the loop's own step
                    // this covers two items per row, and with an odd count the last row gets an
                    // empty right side.
                    i++;
                    NewsBoxItemInfo newsItemInfoRight = new NewsBoxItemInfo();
                    if (i < listData.Count)
                    {
                        var itemRight = listData[i];
                        newsItemInfoRight = new NewsBoxItemInfo(itemRight.Type, GetTitle(itemRight.Title), itemRight.Url, itemRight.Time, 0);
                    }

                    // Both halves get half the container width less 32. For example, a width of
                    // 400 gives 168 per side.
                    newsItemInfoLeft.Width = Math.Max(0, container.ActualWidth / 2 - 8*4);
                    newsItemInfoRight.Width = Math.Max(0, container.ActualWidth / 2 - 8 * 4);

                    newsBoxItem = new NewsBoxItem(newsItemInfoLeft, newsItemInfoRight);
                    // Only two-column rows switch to the NewsListBoxItemTemplate resource;
                    // one-column rows keep the default template.
                    lstItem.SetResourceReference(ListBoxItem.TemplateProperty, "NewsListBoxItemTemplate");
                }
                lstItem.Content = newsBoxItem;
                // The container's isResizing flag is set to true only for the duration of each
                // Add.
                container.isResizing = true;
                container.newsListBox.Items.Add(lstItem);
                container.isResizing = false;
                itemCount++;
            }
        }

        public UserControl CreateDefaultLayout()
        {
            // Gives the grid the F1 background brush key before it is wrapped.
            containerGrid.SetBackgroundKey(BrushKeys.F1);           
            var userControl = new UserControl()
            {
                Content = containerGrid
            };

            return userControl;
        }
        private NewsListContainer AddNewContainer()
        {
            // Every container opens web dialogs through NewsBoxCefClass.OnShowWebDialog and
            // reports clicks back to OnClickNewsItemHandler.
            var container = new NewsListContainer(NewsBoxCefClass.OnShowWebDialog)
            {
                OnClickNewsItemHandler = OnClickNewsItemHandler
            };
            // Each container gets its own star-sized column and is placed in the newest column, so
            // containers line up left to right in creation order.
            containerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(container, containerGrid.ColumnDefinitions.Count - 1);
            // Names are taken from the child count before the add, giving InfoBox_0, InfoBox_1 and
            // so on. The numbering starts again after ClearGridAndContainers.
            container.Name = "InfoBox_" + containerGrid.Children.Count;
            containerGrid.Children.Add(container);
            return container;
        }
        private void OnClickNewsItemHandler(string url)
        {
            // Each click is recorded as a user action with the item's URL appended to a fixed
            // label.
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush("点击查看详情 " + url, this);
        }
        public void ReplaceNewsData(List<NewInfoReplyDataItem> orderedData, NewsListContainer container, double maxWidth)
        {
            // The list is first resized to the number of rows needed. The existing ListBoxItems
            // are then reused and only their content is replaced.
            var newsCount = orderedData.Count;

            if (container.configItem.columnType == InfoColumnType.TwoColumn)
            {
                // Two-column mode needs half as many rows, rounded up. For example, 5 items give
                // 5/2 + 5%2 = 3 rows.
                newsCount = newsCount / 2 + newsCount % 2;
            }
            while (newsCount > container.newsListBox.Items.Count)
            {
                container.AddItem("", "", "", "");
            }
            while (newsCount < container.newsListBox.Items.Count)
            {
                container.PopItem();
            }
            int i = 0;
            int j = 0;
            while (i < orderedData.Count)
            {
                var item = orderedData[i];
                // i indexes the news items and j indexes the rows. In two-column mode i moves by
                // two per row while j moves by one.
                if (container.newsListBox.Items[j] is ListBoxItem lstItem)
                {
                    NewsBoxItemInfo infoItem = new NewsBoxItemInfo(item.Type, GetTitle(item.Title), item.Url, item.Time, 0);
                    NewsBoxItem newsBoxItem = null;
                    if (container.configItem.columnType == InfoColumnType.OneColumn)
                    {
                        infoItem.Width = Math.Max(0, maxWidth - 8*4);
                        newsBoxItem = new NewsBoxItem(infoItem);
                    }
                    else if (container.configItem.columnType == InfoColumnType.TwoColumn)
                    {
                        NewsBoxItemInfo infoItemRight = new NewsBoxItemInfo();
                        i++;
                        // The right item is taken only when the index is odd and still in range.
                        // With 5 items the rows are (0,1), (2,3) and (4, empty).
                        if (i < orderedData.Count && i % 2 == 1)
                        {
                            var itemRight = orderedData[i];
                            infoItemRight = new NewsBoxItemInfo(itemRight.Type, GetTitle(itemRight.Title), itemRight.Url, itemRight.Time, 0);
                        }

                        // Both halves get half of maxWidth less 32. For example, a maxWidth of 300
                        // gives 118 per side.
                        infoItem.Width = Math.Max(0, maxWidth / 2 - 8*4);
                        infoItemRight.Width = Math.Max(0, maxWidth / 2 - 8*4);
                        newsBoxItem = new NewsBoxItem(infoItem, infoItemRight);
                    }
                    if (newsBoxItem != null)
                    {
                        lstItem.Content = newsBoxItem;
                    }
                }
                i++;
                j++;
            }
            // The scroll hookup runs only on the first non-empty reply after the container's
            // isFirstReqThisSecurity flag is set.
            if (container.isFirstReqThisSecurity && orderedData.Count > 0)
            {
                container.InitScrollChanged();
                container.isFirstReqThisSecurity = false;
            }
        }

        private string GetTitle(string title)
        {
            // Newlines are removed only when the title ends with one, and then every newline is
            // removed. "A\nB\n" becomes "AB", while "A\nB" is left as it is.
            if (title.EndsWith("\n"))
            {
                title = title.Replace("\n", "");
            }
            return title;
        }

        /// <summary>
        /// Maps groups of markets to the column layout ResizeNewBox uses for them. Each entry
        /// defines either two one-column lists or a single two-column list.
        /// </summary>
        private static readonly Dictionary<Market[], InfoConfigItem[]> infoConfigItemsByMarket = new Dictionary<Market[], InfoConfigItem[]>
        {
            {
                new Market[]
                {
                    Markets.ShanghaiStockA,Markets.ShanghaiStockB,Markets.ShanghaiCDR,
                    Markets.ShanghaiRisk,Markets.ShenzhenStockA,Markets.ShenzhenStockB,
                    Markets.QuitArrange,Markets.USTM,Markets.NewThreeBoardA,Markets.NewThreeBoardB,Markets.NewThreeBoardT,Markets.StockOff
                },
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
            {
                new Market[]{Markets.ShanghaiIndex,Markets.ShenzhenIndex,Markets.UZZI,Markets.NewThreeBoardIndex},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.OfferDynamics,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.JalsavanIndex,Markets.JalsavanTreeIndustry},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.HongkongStock,Markets.HongkongStockG},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
            {
                new Market[]{Markets.UsaNyse,Markets.UsaAmes,Markets.UsaNasdaqQ,Markets.UsaNasdaqS},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
            {
                new Market[]{Markets.IndexFuture},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.TransactionData,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.ShangHaiFutures,Markets.DaLianFutures,Markets.ZhengZhouFutures,Markets.YYLXFuture},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.IndustryNews,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.DLOption,Markets.SHOption,Markets.ZZOption},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.IndustryNews,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.SHANGFOption,Markets.SHENFOption,Markets.IndexOption},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.ForeignFutures,Markets.UCTF,Markets.UNXF,Markets.UCXF,Markets.UMEF},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.TransactionData,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.SpecialFutures},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.TransactionData,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.ShanghaiFund,Markets.ShenzhenFund,Markets.HongkongFund},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
            {
                new Market[]{Markets.BasicForeignExchange,Markets.RegularForeignExChange,Markets.CrossForeignExchange,Markets.ReverseForeignExchange},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.TickData,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.UKQBYG},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
            {
                new Market[]{Markets.CommodityIndex},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.ResearchReport,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.USKM,Markets.USKG,Markets.UZKM,Markets.USKT,Markets.UZKT},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.ResearchReportCN,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.ShangHaiGold},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.TwoColumn),
                }
            },
            {
                new Market[]{Markets.ShanghaiBond,Markets.ShenzhenBond},
                new InfoConfigItem[]
                {
                    new InfoConfigItem(InfoType.Event,InfoColumnType.OneColumn),
                    new InfoConfigItem(InfoType.JuGuanRecord,InfoColumnType.OneColumn),
                }
            },
        };
        /// <summary>
        /// Lists the info types that SetInfoTypes accepts; any other type passed to it is ignored.
        /// </summary>
        static readonly List<InfoType> commonInfoTypes = new List<InfoType>() { InfoType.NewsCN, InfoType.ResearchReportCN, InfoType.AnnouncementCN, InfoType.HkNews, InfoType.HkAnnouncement, InfoType.HkResearchReport, InfoType.HkEvent };
        /// <summary>
        /// When a deferred request is pending on a visible, loaded panel, the layout is rebuilt
        /// (boxes set up through SetInfoTypes only reload). Otherwise the current security is
        /// reloaded without waiting, and UpdateNews still checks visibility itself.
        /// </summary>
        public override void StartDataFeed()
        {
            if (IsVisible && IsLoaded && isNeedRequest)
            {
                ResizeNewBox();
            }
            else
            {
                UpdateNews(Security);
            }
            // Every container in the grid restarts its request timer, whichever branch ran above.
            foreach (NewsListContainer container in containerGrid.Children)
            {
                container.ReStartRequestTimer();
            }
        }
        public override void StopDataFeed()
        {
            // Stops the request timer of each container in the grid. Containers removed from the
            // grid are not reached.
            foreach (NewsListContainer container in containerGrid.Children)
            {
                container.StopRequestTimer();
            }
        }

        /// <summary>
        /// Market changes are ignored; the layout follows only the Security setter and resizes.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Does nothing and always returns true.
            return true;
        }

        /// <summary>
        /// Collects what is currently rendered rather than asking the server again. The parameters
        /// do not affect the result.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "all", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var dataArray = new JArray();

            foreach (NewsListContainer container in containerGrid.Children)
            {
                if (container.Visibility == Visibility.Visible)
                {
                    foreach (var entry in container.newsListBox.Items)
                    {
                        // Each two-column row can contribute up to two JSON objects, one for its
                        // left panel and one for its right panel.
                        if (entry is ListBoxItem item && item.Content is NewsBoxItem newsBoxItem)
                        {
                            ExtractNewsDataFromControl(newsBoxItem, dataArray);
                        }
                    }
                }
            }

            return dataArray;
        }

        private void ExtractNewsDataFromControl(NewsBoxItem newsBoxItem, JArray newsArray)
        {

            if (newsBoxItem.leftPanel != null)
            {
                var newsData = ExtractNewsFromPanel(newsBoxItem.leftPanel);
                if (newsData != null)
                    newsArray.Add(newsData);
            }

            if (newsBoxItem.rightPanel != null)
            {
                var newsData = ExtractNewsFromPanel(newsBoxItem.rightPanel);
                if (newsData != null)
                    newsArray.Add(newsData);
            }
        }

        private JObject ExtractNewsFromPanel(DockPanel panel)
        {
            // A missing or empty panel produces no entry, which the caller treats as nothing to
            // add.
            if (panel == null || panel.Children.Count == 0)
                return null;

            string category = "";
            string title = "";
            string url = "";
            string time = "";

            foreach (var child in panel.Children)
            {
                if (child is TextBlock textBlock)
                {
                    // The dock side tells the fields apart. Left-docked text is the category or
                    // the title, and right-docked text is the time.
                    var dock = DockPanel.GetDock(textBlock);

                    // 处理标题和分类
                    if (dock == Dock.Left)
                    {
                        // [分类] 标题格式
                        if (textBlock.Text.StartsWith("[") && textBlock.Text.EndsWith("]"))
                        {
                            // Text wrapped in square brackets is treated as the category, with all
                            // leading and trailing brackets trimmed, so "[[x]]" becomes "x".
                            category = textBlock.Text.Trim('[', ']');
                        }
                        else
                        {
                            // A later left-docked text block without brackets overwrites an
                            // earlier title.
                            title = textBlock.Text;
                        }
                    }
                    // 处理时间
                    else if (dock == Dock.Right)
                    {
                        time = textBlock.Text;
                    }
                }
            }

            // 获取URL - 从Panel的Tag属性
            url = panel.Tag?.ToString() ?? "";

            // 如果从Mention链接获取分类
            if (string.IsNullOrEmpty(category))
            {
                // When no bracketed category was found, the first text block with a non-empty Tag
                // supplies it instead.
                foreach (var child in panel.Children)
                {
                    if (child is TextBlock mentionBlock && mentionBlock.Tag != null)
                    {
                        var tagText = mentionBlock.Tag.ToString();
                        if (!string.IsNullOrEmpty(tagText))
                        {
                            category = tagText;
                            break;
                        }
                    }
                }
            }
            // A panel with neither a category nor a title yields null, so blank right halves add
            // nothing to the array.
            if (!string.IsNullOrEmpty(category) || !string.IsNullOrEmpty(title))
            {
                return new JObject
                {
                    ["category"] = category,
                    ["title"] = title,
                    ["url"] = url,
                    ["time"] = time                    
                };
            }

            return null;
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            //info widget组件大模型数据上下文信息添加
            string dataString = "";
            try
            {
                // The collected array is sent as its JSON text.
                dataString = (await GetDataToMcpServiceAsync()).ToString();
            }
            catch (Exception)
            {
                // Any failure while collecting the data still returns a context, with an empty
                // Data value.
                dataString = "";
            }
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "快讯",
                ["Data"] = dataString,
                ["Security"] = Security.ToString()
            };
        }
    }
}
