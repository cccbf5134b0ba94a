/*
 * Shows one or more side-by-side news lists for the current security inside a WPF grid, and picks
 * the news categories from a table keyed by market. Setting the security chooses the categories,
 * creates two list containers on first use, sizes their columns and requests news. Size changes,
 * visibility changes, StartDataFeed and a three-minute timer all lead back to the same refresh.
 * UpdateNews walks the grid's containers in order and fetches each one's category from the shared
 * news center or, for domestic futures, from an HTTP feed decoded as GBK. AddOrderData then puts
 * the sorted items into each list. _containers, the grid's column definitions and the grid's
 * children are added and cleared together, so container i sits in column i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Module.NewsBox;

namespace Weldalio.Widgets.FuturePro
{
    using System.Net;
    using InfoConfigItem = Weldalio.Core.InfoConfigItem;


    public partial class FuturesNewsWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Kept parallel to container_grid's columns and children: AddNewContainer adds to all
        /// three, clear_grid_and_containers clears all three, and the loops below index columns and
        /// containers with the same i.
        /// </summary>
        readonly List<FuturesNewsListContainer> _containers = new List<FuturesNewsListContainer>();

        /// <summary>
        /// System.Timers.Timer with a 180000 ms interval, so news is refreshed every three minutes
        /// while the timer runs. Its Elapsed event fires off the UI thread, which is why the
        /// handler goes through the Dispatcher.
        /// </summary>
        Timer _InfoUpdateTimer { get; } = new Timer(180000);


        /// <summary>
        /// Starts as the bad security, so the first real assignment always passes the equality
        /// check in the setter and builds the containers.
        /// </summary>
        Security _security = Security.BadSecurity;
        /// <summary>
        /// When true, every layout path uses the fixed two-box industry set instead of the market
        /// table.
        /// </summary>
        public bool _is_industry_newsbox;
        readonly Grid container_grid = new Grid();

        CefWinformBrowser cefWinform;
        /// <summary>
        /// Set when a new security arrives and cleared at the start of UpdateNews; StartDataFeed
        /// reads it to decide whether it must redo the full layout before refreshing.
        /// </summary>
        bool is_need_request;
        /// <summary>
        /// Read by the size and visibility handlers; when true they skip the layout step and
        /// refresh with the bad security.
        /// </summary>
        bool is_hk_new_boxs;

        /// <summary>
        /// Maps groups of markets to the news categories shown for them, one container per item, in
        /// order. The keys are arrays, so they compare by reference and are never found by a
        /// dictionary lookup. Callers scan all entries with Contains on the market and take the
        /// first match. An item's count decides how many columns are shown; with two containers,
        /// only the first two items of any entry are used.
        /// </summary>
        static readonly Dictionary<Market[], InfoConfigItem[]> _info_config_items_by_market
            = new Dictionary<Market[], InfoConfigItem[]>
              {

                  {
                      new[]
                      {
                          Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiCDR, Markets.ShanghaiRisk,
                          Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.QuitArrange, Markets.NewThreeBoardA,
                          Markets.NewThreeBoardB, Markets.NewThreeBoardT, Markets.StockOff
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                          new InfoConfigItem(InfoType.Notice, "公告"),
                      }
                  },
                  {
                      new[] {Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.UZZI},
                      new[]
                      {
                          new InfoConfigItem(InfoType.DongTouYanJiu, "解盘"),
                          new InfoConfigItem(InfoType.DaPanTouCe, "要闻"),
                      }
                  },
                  {
                      new[] {Markets.JalsavanIndex, Markets.JalsavanTreeIndustry},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                          new InfoConfigItem(InfoType.InfoReport, "研报"),
                      }
                  },
                  {
                      new[] {Markets.HongkongStock, Markets.HongkongStockG},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                          new InfoConfigItem(InfoType.HKNewsHot, "要闻"),
                      }
                  },
                  {
                      new[]
                      {
                          Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                          new InfoConfigItem(InfoType.Notice, "资讯"),
                      }
                  },

                  {
                      new[] {Markets.IndexFuture},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoFutures, "资讯"),
                      }
                  },
                  {
                      new[]
                      {
                          Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.YYLXFuture
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoFuturesDom, "资讯")
                      }
                  },

                  {
                      new[] {Markets.DLOption, Markets.SHOption, Markets.ZZOption},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"),
                      }
                  },
                  {
                      new[] {Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                      }
                  },
                     {
                      new[] {Markets.ForeignFutures},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoFutures, "资讯"),
                      }
                  },
                          {
                      new[] {Markets.SpecialFutures},
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoFutures, "资讯"),
                      }
                  },
                  {
                      new[] {Markets.ShanghaiFund, Markets.ShenzhenFund},
                      new[]
                      {
                          new InfoConfigItem(InfoType.Notice, "资讯"),
                      }
                  },
                  {
                      new[]
                      {
                          Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange,
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.JianLiContent, "资讯"),
                          new InfoConfigItem(InfoType.JianLiIndex, "财经"),
                      }
                  },
                  {
                      new[]
                      {
                          Markets.UKQBYG
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                          new InfoConfigItem(InfoType.Notice, "资讯"),
                      }
                  },

                  {
                      new[]
                      {
                          Markets.CommodityIndex
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.InfoGlobalCommodity, "资讯"),
                      }
                  },

                  {
                      new[]
                      {
                          Markets.USKM, Markets.USKG, Markets.UZKM
                      },
                      new[]
                      {
                          new InfoConfigItem(InfoType.HKNewsHot, "要闻"),
                      }
                  },
              };

        /// <summary>
        /// Wires the layout and handlers only; no containers exist until the security setter runs
        /// for the first time.
        /// </summary>
        public FuturesNewsWidget(ViewableModule parent_module) : base(parent_module)
        {
            UserControl defaultLayout = CreateDefaultLayout();

            defaultLayout.SetDefaultFontConfig();

            Child = defaultLayout;
            SizeChanged += HandleSizeChanged;
            _InfoUpdateTimer.Elapsed += HandleUpdateTimerElapsed;
            IsVisibleChanged += HandleVisibleChanged;
        }

        /// <summary>
        /// 定时刷新资讯
        /// </summary>
        private async void HandleUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Timer callbacks run on a thread-pool thread, so the refresh is marshalled onto the
            // UI dispatcher before it touches controls. The property security is read at that
            // moment, so the refresh uses whatever security is current when the timer fires.
            await Dispatcher.BeginInvoke(new Action(async () => { await UpdateNews(this.security); }));
        }

        /// <summary>
        /// 处理改变大小事件
        /// </summary>
        private async void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ResizeNewsBox re-derives the category set and resets column widths from the new
            // ActualWidth, then refreshes.
            if (is_hk_new_boxs)
            {
                await UpdateNews(Security.BadSecurity);
            }
            else
            {
                ResizeNewsBox();
            }
        }

        /// <summary>
        /// 处理可视状态改变事件
        /// </summary>
        private async void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible matters; going hidden does nothing here, and
            // UpdateNews itself returns early while the widget is hidden.
            if ((bool) e.NewValue)
            {
                if (is_hk_new_boxs)
                {
                    await UpdateNews(Security.BadSecurity);
                }
                else
                {
                    // Reapplies the category set and widths, because the columns may have been
                    // sized while the widget had zero width and the width guard then skipped them.
                    InfoConfigItem[] newboxs = null;

                    if (_is_industry_newsbox)
                    {
                        newboxs = new InfoConfigItem[] { new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"), new InfoConfigItem(InfoType.InfoReport, "研报") };
                    }
                    else
                    {
                        var newsBoxItems = _info_config_items_by_market
                          .Where(item => item.Key.Contains(_security.Market)).ToArray();

                        // Unlike the security setter, a market that is not in the table gets no
                        // default categories here, so the method leaves without refreshing.
                        if (!newsBoxItems.Any())
                        {
                            return;
                        }

                        newboxs = newsBoxItems.First().Value;
                    }



                    // Example: an ActualWidth of 600 with two categories gives 300 per column. A
                    // width of 0 (not yet laid out) leaves the star-sized columns as they are.
                    double newis_width = ActualWidth / newboxs.Length;
                    // The bound on _containers.Count keeps this from indexing past the containers
                    // created so far. If the setter has never run, the list is empty and nothing
                    // is assigned.
                    for (int i = 0; i < newboxs.Length && i < _containers.Count; i++)
                    {
                        _containers[i].Visibility = Visibility.Visible;
                        _containers[i].InfoConfigItem = newboxs[i];

                        if (newis_width > 0)
                        {
                            container_grid.ColumnDefinitions[i].Width = new GridLength(newis_width);
                        }
                    }

                    await UpdateNews(this.security);
                }
            }
        }


        /// <summary>
        /// Explicit interface member that forwards to the security property, so the setter's side
        /// effects also run for callers that use the interface.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get => _security;

            set
            {
                // Assigning the same security again is a no-op and does not restart the timer or
                // re-request news.
                if (_security == value)
                {
                    return;
                }

                _security = value;

                is_need_request = true;
                

                // The first assignment creates exactly two containers, and they stay in place
                // afterwards. Later assignments reuse them, so at most two categories are ever
                // displayed.
                if (!_containers.Any())
                {
                    _containers.Add(AddNewContainer());
                    _containers.Add(AddNewContainer());
                }

                // Returning here leaves the containers as they were and does not start the timer.
                // is_need_request is still set, so the next StartDataFeed takes the layout path.
                if (Security.IsNullOrBad(_security))
                {
                    return;
                }

                InfoConfigItem[] newboxs = null;
                
                if (_is_industry_newsbox)
                {
                    newboxs = new InfoConfigItem[] { new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"), new InfoConfigItem(InfoType.InfoReport, "研报") };
                }
                else
                {
                    var newsBoxItems = _info_config_items_by_market
                      .Where(item => item.Key.Contains(_security.Market)).ToArray();

                    // A market that is not in the table falls back to two boxes, general business
                    // news and domestic futures news, so the widget never shows an empty layout
                    // for a valid security.
                    if (!newsBoxItems.Any())
                    {
                        newboxs = new[]
                        {
                    new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                    new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"),
                };
                    }
                    else
                    {
                        newboxs = newsBoxItems.First().Value;
                    }
                }


                // Collapses the columns beyond the chosen category count. With one category,
                // container 1 is hidden and only container 0 is shown.
                for (int i = newboxs.Length; i < container_grid.ColumnDefinitions.Count; i++)
                {
                    _containers[i].Visibility = Visibility.Collapsed;
                }

                // The width is divided by the category count, not the container count, so the
                // visible columns share the full width.
                double width = ActualWidth / newboxs.Length;
                for (int i = 0; i < newboxs.Length && i < _containers.Count; i++)
                {
                    _containers[i].Visibility = Visibility.Visible;
                    _containers[i].InfoConfigItem = newboxs[i];
                    // Marks each container as holding a fresh security. The non-Notice branch of
                    // UpdateNews clears this flag after its first request.
                    _containers[i].IsFirstReqThisSecurity = true;


                    if (width > 0)
                    {
                        container_grid.ColumnDefinitions[i].Width = new GridLength(width);
                    }
                }



                // News is requested right away only if the widget can show it. The call is not
                // awaited, so the setter returns before the replies arrive.
                if (IsVisible && ActualWidth > 0)
                {
                    UpdateNews(_security);
                }
                else
                {
                    // A deferred request is picked up by StartDataFeed or by the visibility
                    // handler once the widget is shown.
                    is_need_request = true;
                }

                // Stop then Start restarts the three-minute interval from now, so a security
                // change does not get an extra timer refresh shortly after its own request.
                StopTimer();
                _InfoUpdateTimer.Start();
            }
        }
        /// <summary>
        /// Write-only switch. It changes no layout on its own; it takes effect the next time the
        /// setter, ResizeNewsBox or the visibility handler picks the category set.
        /// </summary>
        public bool is_industry_news_box
        {
            set
            {
                _is_industry_newsbox = value;
            }
        }
        /// <summary>
        /// Always reports false, and any assigned value is discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Clears all three parallel collections together so their indices stay aligned. Afterwards
        /// the next security change creates two new containers.
        /// </summary>
        private void clear_grid_and_containers()
        {
            container_grid.ColumnDefinitions.Clear();
            container_grid.Children.Clear();
            _containers.Clear();
        }

        /// <summary>
        /// Recomputes the category set for the current security, resizes the columns for the
        /// current width, then refreshes news without awaiting it.
        /// </summary>
        private void ResizeNewsBox()
        {
            InfoConfigItem[] newboxs = null;

            if (_is_industry_newsbox)
            {
                newboxs = new InfoConfigItem[] { new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"), new InfoConfigItem(InfoType.InfoReport, "研报") };
            }
            else if (MarketTypeExtension.IsNeedReveal(_security.Market))
            {
                newboxs = new[]
                {
                    new InfoConfigItem(InfoType.InfoBusiness, "资讯"),
                    new InfoConfigItem(InfoType.InfoFuturesDom, "资讯"),
                };
            }
            else
            {
                var newsBoxItems = _info_config_items_by_market
                  .Where(item => item.Key.Contains(_security.Market)).ToArray();

                // If the market is not in the table, neither the widths nor the news are updated.
                if (!newsBoxItems.Any())
                {
                    return;
                }

                newboxs = newsBoxItems.First().Value;
            }

            double width = ActualWidth / newboxs.Length;
            for (int i = 0; i < newboxs.Length && i < _containers.Count; i++)
            {
                _containers[i].Visibility = Visibility.Visible;
                _containers[i].InfoConfigItem = newboxs[i];

                if (width > 0)
                {
                    container_grid.ColumnDefinitions[i].Width = new GridLength(width);
                }
            }

            UpdateNews(security);
        }

        /// <summary>
        /// Shows fetched news in each container. It does nothing while the widget is hidden or has
        /// no width. The security comes in as a parameter, and callers pass either the current
        /// security or the bad security.
        /// </summary>
        async Task UpdateNews(Security security)
        {
            if (!IsVisible || ActualWidth <= 0)
            {
                return;
            }

            // Cleared before any request, so a request that fails or returns early still counts as
            // done for StartDataFeed.
            is_need_request = false;

            int container_visble_count = 0;
            // Counts the visible containers so AddOrderData can size each item to its share of the
            // width. Every child of the grid is assumed to be a FuturesNewsListContainer, since
            // the foreach casts each one.
            foreach (FuturesNewsListContainer container in container_grid.Children)
            {
                if (container.Visibility == Visibility.Visible)
                {
                    container_visble_count = container_visble_count + 1;
                }
            }

            // For option markets, the names of the main market are loaded first, because the
            // option-code lookup further down reads from the stock-name cache.
            if (MarketTypeExtension.IsOption(security.Market))
            {
                await StockNameRequestManager.instance.RequestStockName(StockNameRequestManager.instance.GetMainMarket(security));
            }
            foreach (FuturesNewsListContainer container in container_grid.Children)
            {
                // Clears any selection and removes the container from tab and arrow-key navigation
                // before its contents are replaced.
                container.NewsListBox.SelectedIndex = -1;
                KeyboardNavigation.SetControlTabNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetDirectionalNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetIsTabStop(container, false);
                // A container with no category stops the whole loop, so containers after it are
                // not refreshed either.
                if (container.InfoConfigItem == null)
                {
                    return;
                }

                InfoReplyData reply_data = null;
                var info_field = container.InfoConfigItem.type;

                // Four routes in order: GuZhuanRihui, categories listed in OtherInfoRoutes, and
                // global commodities use category-wide requests that ignore the security.
                // Everything else is requested per security.
                if (info_field == InfoType.GuZhuanRihui)
                {
                    reply_data = await NewsCenter.Instanse.RequestGuZhuanNews();
                }
                else if (DataCenterExtension.OtherInfoRoutes.ContainsKey(info_field))
                {
                    reply_data = await NewsCenter.Instanse.RequestOtherInfoRoutesNews(info_field);
                }
                else if (info_field == InfoType.InfoGlobalCommodity)
                {
                    reply_data = await NewsCenter.Instanse.RequestCommodityIndexNews();
                }
                else
                {
                    // reqSecurity is the security the news center is asked about. For options it
                    // is swapped for an underlying; otherwise it stays the displayed security.
                    var reqSecurity = security;
                    if (MarketTypeExtension.IsOption(security.Market))
                    {
                        // Financial and index options use the target code from FutureHelper when
                        // it is valid, and otherwise keep the option itself.
                        if (security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption))
                        {
                            if (!Security.IsNullOrBad(FutureHelper.GetOptionTargetCode(security)))
                            {
                                reqSecurity = FutureHelper.GetOptionTargetCode(security);
                            }
                        }
                        else
                        {
                            // Commodity options take the first five characters of their cached
                            // option code, strip every digit and trim. Example: a code beginning
                            // "m2405" becomes "m", and the request then uses "m9999" on the
                            // matching futures exchange. The code needs at least five characters
                            // for Substring to succeed.
                            var code = Regex.Replace((await StockNameCache.instance.AsyncGetOptionCodeByKey(security)).Substring(0, 5), @"[0-9]", "", RegexOptions.IgnoreCase).Trim();
                            if (security.Market.Equals(Markets.DLOption))
                            {
                                reqSecurity = new Security(Markets.DaLianFutures, new Code(code + @"9999"));
                            }
                            else if (security.Market.Equals(Markets.SHOption))
                            {
                                reqSecurity = new Security(Markets.ShangHaiFutures, new Code(code + @"9999"));
                            }
                            else if (security.Market.Equals(Markets.ZZOption))
                            {
                                reqSecurity = new Security(Markets.ZhengZhouFutures, new Code(code + @"9999"));
                            }
                        }
                    }

                    // For these futures markets the HTTP feed is tried first with the displayed
                    // security, not reqSecurity. A null result, meaning an empty or invalid reply,
                    // falls through to the news-center request below.
                    if (security.Market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures,
                        Markets.DaLianFutures, Markets.ZhengZhouFutures))
                    {
                        reply_data = await GetFuturesNewsInfoReplyData(security);
                    }

                    if (reply_data == null)
                    {
                        reply_data = await NewsCenter.Instanse.RequestSecurityInfoNews(info_field, reqSecurity);
                    }
                }

                // Notices get their display time adjusted: an item whose time is today uses its
                // sctime when sctime is also today, and is flagged to show a date when sctime is
                // on another day. Items with sctime in 1970 or earlier keep their original time.
                if (container.InfoConfigItem.type == InfoType.Notice)
                {
                    List<InfoReplyDataItem> temp_list = new List<InfoReplyDataItem>();
                    foreach (InfoReplyDataItem item in reply_data.data)
                    {
                        InfoReplyDataItem newsItem = item;
                        newsItem.show_date = false;
                        if (item.sctime.Year > 1970)
                        {
                            if (item.time.Day == DateTime.Now.Date.Day && item.time.Month == DateTime.Now.Date.Month
                            && item.time.Year == DateTime.Now.Date.Year)
                            {
                                if (item.sctime.Day ==
                                    DateTime.Now.Date.Day && item.sctime.Month == DateTime.Now.Date.Month
                                    && item.sctime.Year ==
                                    DateTime.Now.Date.Year)
                                {
                                    newsItem.time = item.sctime;
                                }
                                else
                                {
                                    newsItem.show_date = true;
                                }
                            }
                        }
                        temp_list.Add(newsItem);
                    }

                    // An empty notice list clears the box and returns, which also skips any
                    // containers after this one.
                    if (temp_list.Count == 0)
                    {
                        container.NewsListBox.Items.Clear();
                        return;
                    }

                    var ordered_data = temp_list.OrderByDescending(item => item.time).ToList();
                    AddOrderData(ordered_data, container, container_visble_count);
                }
                else
                {
                    // Only non-notice containers clear the first-request flag. An empty result
                    // clears the list and moves on to the next container.
                    container.IsFirstReqThisSecurity = false;
                    if (reply_data.data.Count == 0)
                    {
                        container.NewsListBox.Items.Clear();
                        continue;
                    }
                    // Both branches sort newest first by time before binding, so the top row is
                    // always the latest item.
                    var ordered_data = reply_data.data.OrderByDescending(item => item.time).ToList();
                    AddOrderData(ordered_data, container, container_visble_count);
                }

                reply_data = null;
            }
        }

        /// <summary>
        /// Fetches the futures feed and wraps it as reply data. It returns null when the body is
        /// empty or not valid JSON, and UpdateNews treats null as a signal to fall back to the news
        /// center.
        /// </summary>
        private async Task<InfoReplyData> GetFuturesNewsInfoReplyData(Security security)
        {
            var str = await GetJsonString(security);
            if (!FuturesSelfStock.IsValidJson(str) || string.IsNullOrEmpty(str))
            {
                return null;
            }

            return new InfoReplyData(str, false);
        }

        /// <summary>
        /// The query string ends with "code=", so GetRequestString only needs to append the
        /// simplified product code.
        /// </summary>
        private static readonly string FuturesNewsUrl = "http://ftapi.futures-data.example/ljapi/futures/news/timetab/?code=";

        /// <summary>
        /// A single static HttpClient is shared by all instances. Its default headers are therefore
        /// shared too, which is why the User-Agent is added only when it is missing.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();
        private static readonly string UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:x.x.x) Gecko/20041107 Firefox/x.x";

        private async Task<string> GetJsonString(Security security)
        {
            try
            {
                if (!HttpClient.DefaultRequestHeaders.Contains("User-Agent"))
                {
                    HttpClient.DefaultRequestHeaders.Add("User-Agent", UserAgent);
                }
                // The address is built from the first letters of the futures code, so every
                // contract of one product asks for the same news.
                var response = await HttpClient.GetAsync(GetRequestString(security));

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // The body is read as raw bytes and decoded with the GBK encoding rather than
                    // with whatever charset the response declares.
                    var res = await response.Content.ReadAsByteArrayAsync();

                    return WeldalioHelper.GbkEncoding.GetString(res);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                Logger.Info("获取国内期货资讯失败" + e.ToString(), true);
                return string.Empty;
            }
        }
        string GetRequestString(Security security)
        {
            string code = GetSimplifyCode(security);
            return FuturesNewsUrl + code;
        }

        /// <summary>
        /// Takes the letters before the first digit of the code, capped at two characters. The loop
        /// runs right to left, so len ends at the leftmost digit's index. Examples: "rb2405" gives
        /// "rb", "a2405" gives "a", "IF2406" gives "IF". A code containing "TL" is cut to its first
        /// character, and a code with no digits is cut only by the two-character cap.
        /// </summary>
        string GetSimplifyCode(Security security)
        {
            string code = security.Code.ToString();
            var arr = code.ToCharArray();

            int len = arr.Length;
            for (int i = code.Length - 1; i >= 0; i--)
            {
                if (arr[i] >= '0' && arr[i] <= '9')
                {
                    len = i;
                }
            }

            if (code.Contains("TL")) len = 1;

            if (len > 2) len = 2;
            return code.Substring(0, len);
        }

        /// <summary>
        /// 将数据绑定到情报盒上
        /// </summary>    
        public void AddOrderData(List<InfoReplyDataItem> ordered_data, FuturesNewsListContainer container, int container_visble_count)
        {
            // Each container keeps a pool of list items that is grown or shrunk to match the reply
            // count exactly, so existing item controls are reused instead of rebuilt on every
            // refresh.
            while (ordered_data.Count > container.NewsListBox.Items.Count)
            {
                container.AddItem("", DateTime.MinValue, "", "");//池不足则添加
            }

            while (ordered_data.Count < container.NewsListBox.Items.Count)
            {
                container.PopItem();    //池有多余则剔除
            }

            // With no visible containers the pool is resized but its items are left without text.
            if (container_visble_count <= 0)
            {
                return;
            }

            // Example: an ActualWidth of 600 with two visible containers gives 300, so each item
            // is set to 268 after the 32-unit margin. Math.Max keeps the width from going
            // negative.
            double width = ActualWidth / container_visble_count;

            for (int i = 0; i < ordered_data.Count; i++)
            {
                InfoReplyDataItem tmp_item = ordered_data[i];
                news_item get_box_item = null;
                // The items are expected to be news_item. A non-matching item keeps its old
                // category text, and the title assignment below relies on the cast succeeding.
                get_box_item = container.NewsListBox.Items[i] as news_item;
                if (get_box_item != null)
                {
                    // An item's own extra_name overrides the container's category label, both for
                    // the shown text and for the Tag.
                    if (!string.IsNullOrEmpty(tmp_item.extra_name))
                    {
                        get_box_item.category_text_block.Text = tmp_item.extra_name;
                        get_box_item.category_text_block.Tag = tmp_item.extra_name;
                    }
                    else
                    {
                        get_box_item.category_text_block.Text = container.InfoConfigItem.category_text_block;
                        get_box_item.category_text_block.Tag = container.InfoConfigItem.category;
                    }
                }

                string temp_title = tmp_item.title;
                // When a title ends with a newline, every newline in it is removed, not only the
                // trailing one.
                if (temp_title.EndsWith("\n"))
                {
                    temp_title = tmp_item.title.Replace("\n", "");
                }
                get_box_item.title_text_block.Text = temp_title;

                // 商品资讯不显示时间
                if (container.InfoConfigItem.type == InfoType.InfoGlobalCommodity)
                {
                    get_box_item.date_time_text_block.Text = "";
                }
                else if ((!tmp_item.show_date) && tmp_item.time.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    get_box_item.date_time_text_block.Text = tmp_item.time.ToString("HH:mm");
                }
                else
                {
                    get_box_item.date_time_text_block.Text = tmp_item.time.ToString("MM-dd");
                }

                get_box_item.url = tmp_item.url;

                get_box_item.Width = Math.Max(0, width - 32);
            }
        }

        /// <summary>
        /// Appends a star-width column and places the new container in it, so containers fill
        /// columns left to right. The name uses the child count before the add, giving InfoBox_0
        /// and InfoBox_1. ShowWebDialogue is handed to the container as its callback.
        /// </summary>
        FuturesNewsListContainer AddNewContainer()
        {
            var container = new FuturesNewsListContainer(ShowWebDialogue);
            container_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(container, container_grid.ColumnDefinitions.Count - 1);
            container.Name = "InfoBox_" + container_grid.Children.Count;
            container_grid.Children.Add(container);
            return container;
        }

        /// <summary>
        /// The grid that holds the containers is wrapped in a UserControl, and the constructor sets
        /// that control as the widget's child.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            container_grid.SetBackgroundKey(BrushKeys.Module);

            return new UserControl {Content = container_grid};
        }

        /// <summary>
        /// If a security change is still pending and the widget is shown and loaded, the full
        /// layout is redone, which also refreshes. Otherwise it just refreshes, and UpdateNews
        /// returns early when hidden. In both cases the three-minute timer is restarted.
        /// </summary>
        public override void StartDataFeed()
        {
            if (IsVisible && IsLoaded && is_need_request)
            {
                ResizeNewsBox();
            }
            else
            {
                UpdateNews(security);
            }

            StopTimer();
            _InfoUpdateTimer.Start();
        }

        private void StopTimer()
        {
            _InfoUpdateTimer.Stop();
        }

        /// <summary>
        /// Stops only the periodic refresh; requests already in flight still complete and update
        /// the lists.
        /// </summary>
        public override void StopDataFeed()
        {
            StopTimer();
        }

        /// <summary>
        /// Does nothing on a market-change notification; the layout follows the security setter
        /// instead.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }
    }
}
