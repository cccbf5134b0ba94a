/*
 * Lays out a row of news columns in a grid and fills each column with items fetched from the data
 * service, sorted newest first. Columns come from one of two sources. Setting a security picks a
 * column set by the security's market, or a fixed industry pair. Setting info_types builds one
 * column per recognized type and switches the widget into a mode where resizing and reshowing only
 * re-request. update_news replaces each container's pending request with a new one, and the
 * completion callback hands the sorted reply to add_order_data_to_news, which reuses list items
 * and sizes them to the widget width. Requests are deferred while the widget is hidden or has no
 * width, with is_need_request recording that one is pending, and a three-minute timer re-requests
 * for the current security.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CefSharp;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;

namespace Module.NewsBox
{
    public partial class NewsBoxWidget : Widget, ISecuritySettable, IInfoTypeSettable //资讯组件
    {
        /// <summary>
        /// One container per grid column, added in the same order as the columns, so index i in
        /// this list and column i in container_grid refer to the same news list; the security
        /// setter and resize code rely on that pairing.
        /// </summary>
        readonly List<news_list_container> _containers = new List<news_list_container>();
        /// <summary>
        /// Starts as the bad security, so the first real assignment always differs and runs the
        /// full setter.
        /// </summary>
        Security _security = Security.BadSecurity;
        readonly Grid container_grid = new Grid();

        /// <summary>
        /// Restarted on each security change and by StartDataFeed; each Tick re-requests news for
        /// the current security, using the interval set in the constructor.
        /// </summary>
        DispatcherTimer request_timer = new DispatcherTimer();  //启动定时刷新

        private CefWinformBrowser cefWinform;

        /// <summary>
        /// Array keys are compared by reference, so this table is never looked up by key; callers
        /// scan it with Where and Contains on the security's market and take the first group found.
        /// Each market listed appears in only one group, and the order of each value array decides
        /// the left-to-right column order.
        /// </summary>
        private static readonly Dictionary<Market[], info_config_item[]> _info_config_items_by_market =
        new Dictionary<Market[], info_config_item[]>
        {
            [new[] { Markets.ShanghaiStockA, Markets.ShanghaiStockB, 
                     Markets.ShanghaiRisk,                              //上交所股票
                     Markets.ShenzhenStockA, Markets.ShenzhenStockB, 
                     Markets.QuitArrange,                               //深交所股票
                     Markets.NewThreeBoardA,Markets.NewThreeBoardB, Markets.NewThreeBoardT ,   //新三板股票
                     Markets.StockOff
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsStockInfo_Ss, "资讯" ),
                new info_config_item( InfoTypes.HsStockNotice_Ss, "公告" ),  
            },

            [new[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsIndexBreaking_Ss, "解盘" ),
                new info_config_item( InfoTypes.HsIndexEssential_Ss, "要闻"),
            },

            [new[] { Markets.JalsavanIndex, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsStockInfo_Ss, "资讯" ),
                new info_config_item( InfoTypes.HsJalsavanIndexReport_Ss, "研报" ),
            },

            [new[] { Markets.HongkongStock, Markets.HongkongStockG, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsStockInfo_Ss, "资讯" ),
                new info_config_item( InfoTypes.HsWorldEssential_Ss, "要闻" ),  
            },

            [new[] { Markets.UsaNyse, Markets.UsaAmes, 
                     Markets.UsaNasdaqQ, Markets.UsaNasdaqS, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsStockInfo_Ss, "资讯" ),
                new info_config_item( InfoTypes.HsStockNotice_Ss, "资讯" ),
            },

            [new[] { Markets.IndexFuture, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsIndexFutureInfo_Ss, "资讯" ),
            },

            [new[] { Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsCommodityInfo_Ss, "资讯" ),
            },

            [new[] { Markets.ForeignFutures, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsIndexFutureInfo_Ss, "资讯" ),
            },

            [new[] { Markets.ShanghaiFund, Markets.ShenzhenFund, 
            }] = new[] 
            {
                new info_config_item( InfoTypes.HsStockNotice_Ss, "资讯" ),
            },

            [new[] { Markets.BasicForeignExchange,
                 Markets.CrossForeignExchange,
                 Markets.ReverseForeignExchange
            }] = new[] 
            {
                new info_config_item(InfoTypes.Forex_Info,"资讯"), //外汇关联资讯
                new info_config_item(InfoTypes.Forex_Finance,"财经"),  //外汇关联财经
            }
        };

        /// <summary>
        /// Catalog for the info_types setter: each requested type is matched against this list by
        /// type, and a type not found here gets no column.
        /// </summary>
        private static readonly List<info_config_item> _info_config_items_by_info_type =
        new List<info_config_item>
        {   
            new info_config_item( InfoTypes.HsWorldInfo_Ss, "资讯" ),
            new info_config_item( InfoTypes.HsWorldEssential_Ss, "要闻" ) ,
            new info_config_item( InfoTypes.HsWorldBreaking_Ss, "异动" ) ,                                        
            new info_config_item( InfoTypes.HsWorldPrimary_Ss, "全球股市" ),
            new info_config_item( InfoTypes.IntlNewsFlash_Ss, "" ),                      
            new info_config_item( InfoTypes.internationalFinance_Ss, "国际财经" ),                    
            new info_config_item( InfoTypes.HsMarketInfo_Ss, "经济数据" ),
        };

        /// <summary>
        /// Explicit interface member forwarding to the public security property, so setting the
        /// security through ISecuritySettable runs the same setter logic.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { return _security; }
            set {
                // Assigning the same security again does nothing: no timer restart and no
                // re-request.
                if (_security == value) return;
                _security = value;
                is_need_request = true;

                // The first assignment creates two containers even for a bad security, which
                // matches the widest column set any branch below produces.
                if (!_containers.Any())
                {
                    _containers.Add(add_new_container());
                    _containers.Add(add_new_container());
                }
                // A bad security stops here, after the pending flag is set, so no columns are
                // configured and no request is sent.
                if (_security.IsBad) return;

                info_config_item[] column_configs = null;
                if (this._is_industry_newsbox)
                {
                    column_configs = new[]
                    {
                        new info_config_item( InfoTypes.Industry_Nes, "资讯" ),
                        new info_config_item( InfoTypes.Industry_Report, "研报" ),
                    };
                }
                else
                {
                    // For example, a Hong Kong stock matches the group holding HongkongStock and
                    // gets the 资讯 and 要闻 columns.
                    var matched_items = _info_config_items_by_market.Where(item => item.Key.Contains(_security.market)).ToArray();
                    // Unlike resize_new_box and the visibility handler, which return early when no
                    // group matches, the setter falls back to a two-column default.
                    if (!matched_items.Any())
                    {
                        column_configs = new[]
                        {
                            new info_config_item( InfoTypes.HsStockInfo_Ss, "资讯" ),
                            new info_config_item( InfoTypes.HsCommodityInfo_Ss, "资讯" ),
                        };
                    }
                    else
                    {
                        column_configs = matched_items.First().Value;
                    }
                }

                // Hides containers past the chosen column count; with one config, as for
                // IndexFuture, the second container is collapsed.
                for (int i = column_configs.Length; i < container_grid.ColumnDefinitions.Count; ++i)
                {
                    _containers[i].Visibility = Visibility.Collapsed;
                }

                // Example: 600 pixels wide with two configs gives 300 per column; before the first
                // layout ActualWidth is 0, so the widths are left at their star sizing.
                double column_width = ActualWidth / column_configs.Length;
                for (int i = 0; i < column_configs.Length && i < _containers.Count; ++i)
                {
                    _containers[i].Visibility = Visibility.Visible;
                    _containers[i].config_item = column_configs[i];
                    // Marks each column as freshly switched, so the fail handler in update_news
                    // may clear the old security's items when the server has no data.
                    _containers[i].is_first_req_this_security = true;
                    if (column_width > 0)
                    {
                        container_grid.ColumnDefinitions[i].Width = new GridLength(column_width);
                    }
                }

                // Hidden or zero-width widgets postpone the request; StartDataFeed or the size and
                // visibility handlers pick it up later.
                if (IsVisible && ActualWidth > 0) update_news(_security);
                else
                {
                    is_need_request = true;
                }

                stop_request_timer();   //设置更新定时器
                request_timer.Start();
            }
        }
        /// <summary>
        /// Write-only: rebuilds the grid from scratch with one column per recognized type in the
        /// order given, then requests with the bad security instead of a real one.
        /// </summary>
        public List<InfoType> info_types {
            set{
                clear_grid_and_containers();
                _info_types = value;
                foreach (var type in value)
                {
                    var info_item = _info_config_items_by_info_type.Find(item => item.type == type);
                    if (info_item != null)
                    {
                        news_list_container container = add_new_container();
                        container.config_item = info_item;
                        _containers.Add(container);       
                    }
                }
                // Once set, the size and visibility handlers only re-request and no longer rebuild
                // columns from the market tables.
                is_hk_new_boxs = true;
                update_news(Security.BadSecurity);
            }

        }
        private List<InfoType>  _info_types ;
        private bool is_need_request = false;
        /// <summary>
        /// Checked wherever column configs are chosen; when true, every security gets the fixed
        /// industry pair of columns.
        /// </summary>
        public bool _is_industry_newsbox = false;//是否是行业资讯box,模板里面的 是行业就 true
        private bool is_hk_new_boxs = false;//是否是动态资讯box

        /// <summary>
        /// Only stores the flag; nothing is re-laid out until the security changes, the size
        /// changes, or the widget becomes visible.
        /// </summary>
        public bool is_industry_news_box 
        {
            set 
            {
                _is_industry_newsbox = value;
            }
        }

        public NewsBoxWidget(ViewableModule parent_module) : base(parent_module)
        {
            request_timer.Interval = new TimeSpan(0,3,0); //资讯定时更新时间设置

            // In info_types mode a resize only re-requests, because the column set never changes;
            // otherwise resize_new_box recomputes column widths, which depend on ActualWidth.
            this.SizeChanged += (sender, e) =>
            {
                if (is_hk_new_boxs)
                {
                    update_news(Security.BadSecurity);
                    return;
                }
                resize_new_box();

            }; 

            // Each tick sends fresh requests through update_news, which cancels each container's
            // earlier request first.
            request_timer.Tick += (sender, e) =>    //使用timer刷新
            {
                update_news(security);
            };

            this.IsVisibleChanged += (sender, e) =>     //可见性改变事件
            {
                // Only the change to visible is handled; hiding does nothing here, and update_news
                // skips any call made while hidden.
                if ((bool)e.NewValue)
                {
                    if (is_hk_new_boxs)
                    {
                        update_news(Security.BadSecurity);
                        return ;
                    }
                    // Same column setup as resize_new_box: a market that matches no group returns
                    // without sending a request.
                    info_config_item[] column_configs = null;
                    if (this._is_industry_newsbox)
                    {
                        column_configs = new[]
                        {
                            new info_config_item( InfoTypes.Industry_Nes, "资讯" ),
                            new info_config_item( InfoTypes.Industry_Report, "研报" ),
                        };
                    }
                    else
                    {
                        var matched_items = _info_config_items_by_market.Where(item => item.Key.Contains(_security.market)).ToArray();
                        if (!matched_items.Any()) return;
                        column_configs = matched_items.First().Value;
                    }
                    double width = Math.Max(0, ActualWidth);
                    double column_width = width / column_configs.Length;
                    for (int i = 0; i < column_configs.Length && i < _containers.Count; ++i)
                    {
                        _containers[i].Visibility = Visibility.Visible;
                        _containers[i].config_item = column_configs[i];
                        if (column_width > 0)
                        {
                            container_grid.ColumnDefinitions[i].Width = new GridLength(column_width);
                        }
                    }

                    update_news(security);
                }
            };
        }
        /// <summary>
        /// Used only by the info_types setter; clearing columns, children and list together keeps
        /// the index pairing between _containers and grid columns.
        /// </summary>
        private void clear_grid_and_containers()
        {
            container_grid.ColumnDefinitions.Clear();
            container_grid.Children.Clear();
            _containers.Clear();
        }
        /// <summary>
        /// Recomputes the column set from the current security and industry flag, gives each column
        /// an equal share of the width, then requests news. It does not collapse unused containers;
        /// that is left to the security setter.
        /// </summary>
        private void resize_new_box()
        {
            #region 行业和个股的分开判断
            info_config_item[] column_configs = null;
            if (this._is_industry_newsbox)
            {
                column_configs = new[]
                {
                    new info_config_item( InfoTypes.Industry_Nes, "资讯" ),
                    new info_config_item( InfoTypes.Industry_Report, "研报" ),
                };
            }
            else
            {
                // A bad security or an unlisted market matches nothing, so the method returns
                // without requesting.
                var matched_items = _info_config_items_by_market.Where(item => item.Key.Contains(_security.market)).ToArray();
                if (!matched_items.Any()) return;
                column_configs = matched_items.First().Value;
            }
            #endregion

            double width = Math.Max(0, ActualWidth);
            double column_width = width / column_configs.Length;

            for (int i = 0; i < column_configs.Length && i < _containers.Count; ++i)
            {
                _containers[i].Visibility = Visibility.Visible;
                _containers[i].config_item = column_configs[i];
                if (column_width > 0)
                {
                    container_grid.ColumnDefinitions[i].Width = new GridLength(column_width);
                }
            }
            update_news(security);
        }
        /// <summary>
        /// Sends one request per grid child for the given security and that child's type. The early
        /// return leaves is_need_request untouched, so a pending request survives for
        /// StartDataFeed.
        /// </summary>
        private void update_news(Security security)
        {
            if (!IsVisible || ActualWidth <= 0)
            {
                return;
            }
            is_need_request = false;

            // Counted before any request, so each reply's callback can split the width by the
            // number of visible columns.
            int container_visble_count = 0;
            foreach (news_list_container container in container_grid.Children)
            {
                if (container.Visibility == Visibility.Visible)
                {
                    ++container_visble_count;
                }
            }

            foreach (news_list_container container in container_grid.Children)
            {
                // Clears the selection and takes the container out of tab and arrow-key
                // navigation.
                container.news_list_box.SelectedIndex = -1;
                KeyboardNavigation.SetControlTabNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetDirectionalNavigation(container, KeyboardNavigationMode.None);
                KeyboardNavigation.SetIsTabStop(container, false);


                // Cancels the container's previous request before a new one replaces it in
                // news_requestor.
                container.news_requestor?.Cancel(); //判断容器是否有请求

                // A container without a config ends the whole method, so children after it in the
                // grid get no request either.
                if (container.config_item == null) return;

                InfoRequestArgs args = null;
                args = new InfoRequestArgs(security, container.config_item.type);

                container.news_requestor = DataService.Current.Provider.SendRequest(args);

                container.news_requestor.FailUI((e, data) =>
                {   
                    // Only a no-data failure on the first request after a security change clears
                    // the list, so items from the previous security are not left in place; other
                    // failures keep the current items.
                    if (data.message == "no respond" && container.is_first_req_this_security)
                    {
                        //资讯栏空数据时隐藏当前行
                        container.news_list_box.Items.Clear();
                    }
                    e.Cancel();
                });

                container.news_requestor.DoneUI((e, data) =>
                {
                    InfoReplyData reply_data = data as InfoReplyData;
                    // Notices get date handling based on sctime; every other type is sorted as
                    // received.
                    if (container.config_item.type == InfoTypes.HsStockNotice_Ss)
                    {
                        List<InfoReplyDataItem> times_processed_list = new List<InfoReplyDataItem>();
                        foreach (InfoReplyDataItem item in reply_data.data)
                        {
                            InfoReplyDataItem time_processed = item;
                            time_processed.show_date = false;
                            // Example: an item whose time is today and whose sctime is valid (year
                            // after 1970) but from an earlier day gets show_date true and later
                            // shows as MM-dd; if sctime is also today, time is replaced with
                            // sctime and shows as HH:mm.
                            if ((item.sctime.Year > 1970) && ((item.time.Day == DateTime.Now.Date.Day) &&
                                 (item.time.Month == DateTime.Now.Date.Month) &&
                                 (item.time.Year == DateTime.Now.Date.Year)))
                            {
                                if ((item.sctime.Day != DateTime.Now.Date.Day) ||
                                 (item.sctime.Month != DateTime.Now.Date.Month) ||
                                 (item.sctime.Year != DateTime.Now.Date.Year))
                                {
                                    time_processed.show_date = true;
                                }
                                else
                                {
                                    time_processed.time = item.sctime;
                                }
                            }
                            times_processed_list.Add(time_processed);
                        }

                        // An empty reply clears the column and stops without calling
                        // add_order_data_to_news.
                        if (times_processed_list.Count == 0)
                        {
                            container.news_list_box.Items.Clear();
                            e.Cancel();
                            return ;
                        }

                        // Descending order puts the newest item at the top of the list.
                        var ordered_data =
                            times_processed_list.OrderByDescending(item => item.time).
                            ToList();

                        add_order_data_to_news(ordered_data, container, container_visble_count);    //添加信息
                    }
                    else
                    {
                        // Cleared on every successful non-notice reply, so later no-data failures
                        // keep the existing items; the notice branch leaves the flag set.
                        container.is_first_req_this_security = false;
                        if (reply_data.data.Count == 0)
                        {
                            container.news_list_box.Items.Clear();
                            e.Cancel();
                            return ;
                        }
                        var ordered_data =
                            reply_data.data.OrderByDescending(item => item.time).
                            ToList();

                        add_order_data_to_news(ordered_data, container, container_visble_count);    //添加信息
                    }
                    e.Cancel();
                });
            }

        }
        /// <summary>
        /// Brings the list box to exactly one item per reply entry by adding blank items or popping
        /// extras, then overwrites each item in place with category, title, time text, url and
        /// width.
        /// </summary>
        public void add_order_data_to_news(List<InfoReplyDataItem> ordered_data, news_list_container container, int container_visble_count)
        {

            #region 数据数量问题简介处理
            while (ordered_data.Count > container.news_list_box.Items.Count)//如果ordered_data的数量大于当前container的news_list_box的数    量
            {
                // Blank placeholder that the loop below fills in.
                container.add_item("", DateTime.MinValue, "", "");
            }
            while (ordered_data.Count < container.news_list_box.Items.Count) //如果ordered_data的数量小于当前container的news_list_box的数量
            {
                //弹出部分数据使数量对上
                container.pop_item();
            }

            #endregion

            // When this returns, the item count is already synced, but the items keep their
            // previous text.
            if (container_visble_count <= 0)//没有可见容器，直接返回，不继续执行
            {
                return;
            }
            // Example: 600 pixels and two visible columns give 300 per item, and 32 is taken off
            // below, leaving 268; a negative result becomes 0.
            double news_item_width = Math.Max(0, ActualWidth) / container_visble_count;//根据可见容器数量和窗口宽度，计算出news_item的宽度
            for (int i = 0; i < ordered_data.Count; i++)
            {
                InfoReplyDataItem item = ordered_data[i];
                news_item single_news_item = null;
                single_news_item = container.news_list_box.Items[i] as news_item;
                if (single_news_item != null)
                {
                    // A per-item extra_name overrides the column's category label and is also
                    // stored in Tag; otherwise Text and Tag come from two different fields of the
                    // column's config.
                    if (!string.IsNullOrEmpty(item.extra_name))
                    {
                        single_news_item.category_text_block.Text = item.extra_name;
                        single_news_item.category_text_block.Tag = item.extra_name;
                    }
                    else
                    {
                        single_news_item.category_text_block.Text = container.config_item.category_text_block;
                        single_news_item.category_text_block.Tag = container.config_item.category;
                    }
                }

                single_news_item.title_text_block.Text = item.title;

                #region 判断发布时间是否等于当当前系统时间，等于则显示小时和分钟
                // Today's items show hour and minute unless the notice handling set show_date;
                // anything older shows month and day.
                if (!item.show_date && (item.time.Date.CompareTo(DateTime.Now.Date) == 0))
                {
                    single_news_item.date_time_text_block.Text = item.time.ToString("HH:mm");
                }
                else
                {
                    single_news_item.date_time_text_block.Text = item.time.ToString("MM-dd");
                }


                #endregion


                single_news_item.url = item.url;
                single_news_item.Width = Math.Max(0, news_item_width - 32);     //给news_list_item设置宽度
            }
        }

        /// <summary>
        /// Each call appends a star-sized column and places the new container in it, so its column
        /// index equals the number of columns before the call. The name suffix is the child count
        /// before adding, giving InfoBox_0, InfoBox_1 and so on. The caller must add the returned
        /// container to _containers to keep the pairing.
        /// </summary>
        private news_list_container add_new_container()
        {
            news_list_container container = new news_list_container(on_show_web_dialog);//新建一个容器
            container_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            Grid.SetColumn(container, container_grid.ColumnDefinitions.Count - 1);
            container.Name = ("InfoBox_" + container_grid.Children.Count);

            container_grid.Children.Add(container);

            return container;
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            // The grid is the widget's whole content, with its background taken from the
            // Brush.Module resource key.
            container_grid.SetBackgroundKey("Brush.Module");
            return new WidgetLayout()
            {
                Content = container_grid,
            };
        }

        /// <summary>
        /// Catches up on a request deferred while the widget was hidden or had no width, then
        /// restarts the refresh timer.
        /// </summary>
        public override void StartDataFeed()
        {
            if(IsVisible && IsLoaded && is_need_request)
            {
                resize_new_box();
            }
            stop_request_timer();
            request_timer.Start();

        }
        /// <summary>
        /// Callers stop the timer before each Start, so the countdown restarts from a full
        /// interval.
        /// </summary>
        private void stop_request_timer()
        {
            request_timer.Stop();
        }
        /// <summary>
        /// Only the timer stops; requests already sent are not cancelled here.
        /// </summary>
        public override void StopDataFeed()
        {
            stop_request_timer();
        }

        public override void MarketChanged(string market)
        {
        }
    }
}
