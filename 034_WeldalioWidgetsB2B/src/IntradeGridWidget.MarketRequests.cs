/*
 * Fetches security lists for the grid from several sources and pushes them into it. Screened lists
 * come from an HTTP query or from the sorted-collection service, are narrowed by a realtime field,
 * and are then wrapped in a SortedCollectionReplyData and passed to handle_security_list_request.
 * That method sets the sort header, the count text and the scrollbar, and hands the rows to
 * done_realy_data. Futures blocks are mapped to a market and requested one visible window at a
 * time, and the whole contract list with names goes to the after_getting_futures callback. The
 * bond lists are cached in three fields and paged by visible_begin, while other members raise the
 * list-changed event, merge linked data or reapply queued selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Threading.Tasks;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Core.Protocols;


using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Linking;

using StockField = Weldalio.Core.QuoteFields;
using Newtonsoft.Json.Linq;

namespace Weldalio.Widgets.B2B {
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable,
                                        ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable,
                                        IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation,
                                        IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable,
                                        IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable,
                                        ISecuritiesChangedable, IGotoMainWindow,
                                        IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable,
                                        ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields,
                                        ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents {

        /// <summary>
        /// Turns a screening query into securities, with at most 600 results per request. Every
        /// failure path gives a new empty list rather than null: an empty query, a nonzero
        /// errorcode, no usable items, or any exception.
        /// </summary>
        async Task<List<Security>> HandleSecuritiesFromWencaiAsync(string IwencaiParse) {
            //问财选股
            if (String.IsNullOrEmpty(IwencaiParse)) {
                return new List<Security>();
            }
            //注释：问财选股,一次性请求给600条,stock_suffix为number说明直接传?条后缀数字
            string jsonResult = await Globals.HttpGetStringAsync(String.Format("http://quotes.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number", IwencaiParse), false);
            // A malformed body, a missing "errorcode" key or a missing "result"/"data" node all
            // throw inside this try, and the catch turns that into the empty list at the end.
            try {
                JObject jsonObj = JObject.Parse(jsonResult);
                JToken result = jsonObj["result"];
                if (jsonObj["errorcode"].ToString() != "0") {
                    //错误处理,返回默认证券
                    return new List<Security>();
                }
                JToken datajsonArray = result["data"];
                List<Security> securities = new List<Security>();
                // Each item is read as text of the form code.marketpart. For "A.B.C" the split
                // gives three parts: "A" becomes the code, "B" goes to Market.ParseFromOldID, and
                // "C" is ignored.
                foreach (JToken jsonIwencaiDto in datajsonArray.Children()) {
                    //IwencaiDto对象dto
                    string[] dtoCodeStr = jsonIwencaiDto.ToString().Split('.');
                    // Items without a dot give a single part and are skipped silently.
                    if (dtoCodeStr.Length >= 2) {
                        securities.Add(new Security(Market.ParseFromOldID(dtoCodeStr[1]).ToString(), dtoCodeStr[0]));
                    }
                }
                // When every item was skipped, the result is an empty list, the same as an error.
                if (securities.Count == 0) {
                    //错误处理,返回默认证券
                    return new List<Security>();
                } else {
                    return securities;
                }
            } catch (Exception) {
                //错误处理,返回默认证券
            }
            return new List<Security>();
        }

        /// <summary>
        /// 新三板涨跌停是用的隐藏字段，需要先进行请求隐藏字段(zrzt)，得到涨跌停数据，再进行筛选并发送事件listChangedEvent
        /// </summary>
        /// <param name="sign">判断是涨停或者跌停的标记</param>
        private async void DealNewThree(string sign) {
            //按ZRZT降序的前100支证券
            var args1 = new SortArgs(0, 100, SortOrder.Descending, StockField.ZRZT);
            // Takes the 100 securities at each end of the ZRZT sort for the current block. If
            // either request comes back empty, the method returns without touching the grid.
            var reply1 = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args1);
            SortedCollectionReplyData reply_data1 = new SortedCollectionReplyData(reply1, args1);
            if (reply_data1.securities.Count == 0) {
                return;
            }
            //按ZRZT升序的前100支证券
            args1 = new SortArgs(0, 100, SortOrder.Ascending, StockField.ZRZT);
            var reply2 = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args1);
            SortedCollectionReplyData reply_data2 = new SortedCollectionReplyData(reply2, args1);
            if (reply_data2.securities.Count == 0) {
                return;
            }
            // The descending and ascending pages are concatenated into the first reply's list,
            // giving up to 200 candidates. In a small block the same security can be in both
            // pages.
            reply_data1.securities.AddRange(reply_data2.securities);
            //获取实时的涨跌停信息
            var realtime = await NewProtocol.DataCenter.RequestRealtimeV2(reply_data1.securities, new List<QuoteField> { StockField.ZRZT });
            RealtimeReplyData reply_data3 = new RealtimeReplyData(realtime, new List<QuoteField> { StockField.ZRZT }, null);
            realtime.Reset();
            List<Security> result_securities = new List<Security>();
            //将请求到的股票进行涨跌停筛选
            foreach (KeyValuePair<Security, Dictionary<Field, object>> time in reply_data3.data) {
                object third_zhangtie;
                if (time.Value.TryGetValue(StockField.ZRZT, out third_zhangtie)) {
                    if (third_zhangtie.ValueAsString() == sign) {
                        result_securities.Add(time.Key);
                    }
                }
            }
            //用筛选出来的涨停或者跌停证券重新构造reply_data
            SortedCollectionReplyData result_reply = new SortedCollectionReplyData(result_securities, result_securities.Count);
            // The filtered count serves as the total, so the scrollbar covers only the matched
            // securities.
            handle_security_list_request(result_reply);
        }
        /// <summary>
        /// Gives one window of a cached bond list, chosen by market_sign and market_sign2, and
        /// pushes it to the grid unless need_req is false. The lists are filled on the first call
        /// and reused on later calls. It returns null when the first fetch is empty or when no sign
        /// branch matches. is_jigo is not read here.
        /// </summary>
        private async Task<List<Security>> DealBond(string market_sign, string market_sign2, int visible_row_count, bool is_jigo, bool need_req = true) {
            if (list_sh_xiaogongmu == null || list_sz_xiaogongmu.Count == 0) {
                //获取小公募证券
                var args1 = new SortArgs(0, 9999, SortOrder.Descending, QuoteFields.sign);
                // The institutional block is fetched through Blocks.xiaogongmu_bonds, so both
                // blocks build their lists from the same source block.
                var block = _block;
                if (_block.id == Blocks.jigouxiaogongmu_bonds.id) {
                    block = Blocks.xiaogongmu_bonds;
                }
                var bond = await NewProtocol.DataCenter.RequestSortedCollectionV2(block.id, args1);
                SortedCollectionReplyData reply_data = new SortedCollectionReplyData(bond, args1);
                // On an empty first page the method returns null before the three lists are
                // created, so the next call tries the fetch again.
                if (reply_data.securities.Count == 0) {
                    return null;
                }
                //获取实时的市场标识,区分小公募
                var realtime1 = await NewProtocol.DataCenter.RequestRealtimeV2(reply_data.securities, new List<QuoteField> { QuoteFields.sign });
                RealtimeReplyData reply_data2 = new RealtimeReplyData(realtime1, new List<QuoteField> { QuoteFields.sign }, null);
                realtime1.Reset();
                // The three lists are replaced only once the first page has arrived, and the loops
                // below fill them.
                list_sh_xiaogongmu = new List<Security>();
                list_sz_xiaogongmu = new List<Security>();
                list_jigouxiaogongmu = new List<Security>();
                foreach (KeyValuePair<Security, Dictionary<Field, object>> time in reply_data2.data) {
                    object sigObj;
                    if (time.Value.TryGetValue(QuoteFields.sign, out sigObj)) {
                        string sig = sigObj.ValueAsString();
                        // Character index 5 of the sign decides the bucket. A sign of length 5 or
                        // less is skipped. A "\u0002" goes into both the Shenzhen list and the
                        // institutional list, so one security can appear in two lists.
                        if (sig.Length > 5 && sig.Substring(5, 1) == "L") { //上海 L
                            list_sh_xiaogongmu.Add(time.Key);
                        }
                        if (sig.Length > 5) {
                            if (sig.Substring(5, 1) == "\u0001" ||
                                "\u0002" == sig.Substring(5, 1)) //AB
                            {
                                list_sz_xiaogongmu.Add(time.Key);
                            }
                        }
                        if (sig.Length > 5 && "\u0002" == sig.Substring(5, 1)) {
                            list_jigouxiaogongmu.Add(time.Key);
                        }
                    }
                }
                //机构小公募
                args1 = new SortArgs(9999, 9999, SortOrder.Descending, QuoteFields.sign);
                // A second page starts at position 9999 of the same sort. It is sorted into the
                // lists by the same character-index-5 rules, and an empty page adds nothing.
                bond = await NewProtocol.DataCenter.RequestSortedCollectionV2(block.id, args1);
                reply_data = new SortedCollectionReplyData(bond, args1);
                if (reply_data.securities.Count != 0) {
                    var realtime2 = await NewProtocol.DataCenter.RequestRealtimeV2(reply_data.securities, new List<QuoteField> { QuoteFields.sign });
                    RealtimeReplyData reply_data3 = new RealtimeReplyData(realtime2, new List<QuoteField> { QuoteFields.sign }, null);
                    realtime2.Reset();
                    foreach (KeyValuePair<Security, Dictionary<Field, object>> time in reply_data3.data) {
                        object sigObj;
                        if (time.Value.TryGetValue(QuoteFields.sign, out sigObj)) {
                            string sig = sigObj.ValueAsString();
                            if (sig.Length > 5 && sig.Substring(5, 1) == "L") //上海 L
                            {
                                list_sh_xiaogongmu.Add(time.Key);
                            }
                            if (sig.Length > 5) {
                                if (sig.Substring(5, 1) == "\u0001" ||
                                    "\u0002" ==
                                    sig.Substring(5, 1)) //AB
                                {
                                    list_sz_xiaogongmu.Add(time.Key);
                                }
                            }
                            if (sig.Length > 5 && "\u0002" == sig.Substring(5, 1)) {
                                list_jigouxiaogongmu.Add(time.Key);
                            }
                        }
                    }
                }
            }
            if (market_sign == "L") //上海 L
            {
                // Paging example: with visible_begin 20 and visible_row_count 30, rows 20 to 49 of
                // the Shanghai list are shown. The full list count is passed as the total so that
                // the scrollbar spans the whole list.
                List<Security> list = list_sh_xiaogongmu.Skip(visible_begin).Take(visible_row_count).ToList();
                if (need_req) {
                    var reply_data = new SortedCollectionReplyData(list, list_sh_xiaogongmu.Count);
                    handle_security_list_request(reply_data);
                }
                return list;
            } else if (market_sign == "\u0001" && market_sign2 == "\u0002") //深圳  1和2
            {
                List<Security> list = list_sz_xiaogongmu.Skip(visible_begin).Take(visible_row_count).ToList();
                if (need_req) {
                    var reply_data = new SortedCollectionReplyData(list, list_sz_xiaogongmu.Count);
                    handle_security_list_request(reply_data);
                }
                return list;
            } else if (market_sign == "\u0002") {
                List<Security> list = list_jigouxiaogongmu.Skip(visible_begin).Take(visible_row_count).ToList();
                if (need_req) {
                    var reply_data = new SortedCollectionReplyData(list, list_jigouxiaogongmu.Count);
                    handle_security_list_request(reply_data);
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Applies a sorted reply to the grid. An empty reply resets the sort header and usually
        /// clears the rows; otherwise it updates the count text and scrollbar and then loads the
        /// rows.
        /// </summary>
        private void handle_security_list_request(SortedCollectionReplyData reply_data) {
            // The null-conditional comparison is false when securities is null, so this empty
            // branch needs a total of 0 or less and a list that exists and has no items.
            if (reply_data.total <= 0 && reply_data.securities?.Count <= 0) {
                // For the favourites block sorted by a real field, the header falls back to
                // StockField.zero. Every other block falls back to rise_percentage.
                if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(StockField.zero)) //自选 更新表头状态
                {
                    // Puts back the plain display name on the header that was showing the sort. A
                    // name containing the marker text becomes a single space. Clearing
                    // sort_column_header stops the next sort from editing this header again.
                    if (sort_column_header != null && sort_column_header.Content is TextBlock) {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName(); //"股票分类标记"
                        sort_column_header = null;
                    }
                    update_header(StockField.zero, SortOrder.Ascending);
                } else {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock) {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();//"股票分类标记"
                        sort_column_header = null;
                    }
                    update_header(StockField.rise_percentage, SortOrder.Ascending);
                }
                if (_block == Blocks.industry_type || is_second_futures_stock_link) {
                    replacecounttext(reply_data.total.ToString());
                }
                // Favourites keep their current rows when the reply is empty. All other blocks get
                // an empty list.
                if (_block.Equals(Blocks.my_favourite)) {
                    return;
                }
                done_realy_data(new List<Security>());
                return;
            }

            if (_block == Blocks.industry_type || is_second_futures_stock_link) {
                replacecounttext(reply_data.total.ToString());
            }

            //问财选股时不设置滚动条
            if (!(sort_field is IwencaiField)) {
                // For screening-query sorts the scrollbar maximum is left as it was.
                set__scrollbar_maxvalue(reply_data.total);
            }

            done_realy_data(reply_data.securities);
        }
        /// <summary>
        /// Sets market by ref for the futures blocks listed here. Any other block leaves the
        /// caller's value unchanged, and GetReqeustSecurityByMarket passes null. Both
        /// ShanghaiEngery and shang_futures map to ShangHaiFutures.
        /// </summary>
        private void get_block_market(Block m_block, ref Market market) {
            if (m_block == Blocks.shang_futures) {
                market = Markets.ShangHaiFutures;
            } else if (m_block == Blocks.da_shang_futures) {
                market = Markets.DaLianFutures;
            } else if (m_block == Blocks.zheng_shang_futures) {
                market = Markets.ZhengZhouFutures;
            } else if (m_block == Blocks.ShanghaiEngery) {
                market = Markets.ShangHaiFutures;
            }//港期顺序请求
            else if (m_block == Blocks.HongKongFutures) {
                market = Markets.HongKongFutures;
            } else if (m_block == Blocks.HongKongFuturesIndex) {
                market = Markets.HongKongFuturesIndex;
            } else if (m_block == Blocks.HongKongFuturesInterestRate) {
                market = Markets.HongKongFuturesInterestRate;
            } else if (m_block == Blocks.HongKongFuturesStock) {
                market = Markets.HongKongFuturesStock;
            } else if (m_block == Blocks.HongKongFuturesOtherMarket) {
                market = Markets.HongKongFuturesOtherMarket;
            }
        }
        /// <summary>
        /// 根据block和listview请求数据如果block中存在上海能源中心，需要请求两次数据。
        /// </summary>
        /// <param name="m_block"></param>
        private async Task<MarketListReplyData> GetReqeustSecurityByMarket(Block m_block, int begin, Int16 Count) {
            // Starting from null means a non-futures block asks RequestMarketSecurityListV2 with a
            // null market.
            Market market = null;
            get_block_market(m_block, ref market);
            MarketListReplyData mw;
            // These two blocks share one market, so the whole list is fetched with begin and count
            // of 0 and then split by exchange id and the begin/Count window. Other blocks ask the
            // server for the window directly with the widget's sort field and order.
            if (m_block == Blocks.ShanghaiEngery || m_block == Blocks.shang_futures) {
                //先用全局的排序参数请求该市场的全部合约
                mw = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type));
                //然后针对这些合约请求异动类型数据，按交易所和可见区间构造结果
                var d = await NewProtocol.DataCenter.RequestRealtimeV2(mw.securities, new List<QuoteField> { StockField.unusual_type });
                mw = new MarketListReplyData(d.FirstOrDefault(), BlockExtension.GetExchangeIdByBlock(m_block), begin, Count);
            } else {
                mw = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, begin, Count, sort_field, sort_order_type));
            }
            // The resolved market is stored on the reply so that ResquestSecurityByMarket can
            // reuse it without mapping again.
            mw.market = market;
            return mw;
        }
        /// <summary>
        /// Loads the visible window of a futures block into the grid. For market blocks it then
        /// also passes the full contract list with names to the futures callback. Any exception is
        /// swallowed, and steps already applied to the grid stay in place.
        /// </summary>
        private async void ResquestSecurityByMarket(Block m_block) {
            try {
                //NetWork与SocketRequest底层都做了请求增量请求，此处无需开发者关注
                MarketListReplyData data_all = await GetReqeustSecurityByMarket(m_block, visible_begin, (Int16)manager.portview_size);

                // The window size is manager.portview_size cast to Int16.
                set__scrollbar_maxvalue(data_all.total_count);
                //done将数据插入到listview
                done_realy_data(data_all.securities);

                if (BlockExtension.isMarketBlock(m_block)) {
                    //除了给listview插入数据之外，还需要把整个市场的合约交给期货处理回调
                    Market mkt = data_all.market;
                    MarketListReplyData md1;
                    // For the two shared-market blocks the full list is sorted by unusual_type and
                    // cut to positions 0 to 1024 for that exchange. Other market blocks use the
                    // widget's current sort field.
                    if (m_block == Blocks.ShanghaiEngery || m_block == Blocks.shang_futures) {
                        md1 = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(mkt, 0, 0, StockField.unusual_type, sort_order_type),
                            BlockExtension.GetExchangeIdByBlock(m_block), 0, 1024);
                    } else {
                        md1 = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(mkt, 0, 0, sort_field, sort_order_type));
                    }

                    //请求证券名称
                    var datas = await NewProtocol.DataCenter.RequestRealtimeV2(md1.securities, new List<QuoteField> { StockField.security_name });
                    // The name request has to finish before the callback, because the callback
                    // receives the realtime data, not just the security list.
                    RealtimeReplyData result = new RealtimeReplyData(datas, null);
                    datas.Reset();
                    // The delegate is copied to a local once, so the null check and the call use
                    // the same value.
                    futures_handler handler = after_getting_futures;
                    //更新UI
                    handler?.Invoke(result.data, m_block);
                }

            } catch (Exception) {

            }
        }

        // 替换股票总数
        private void replacecounttext(string str) {
            // Looks in the parent's visual tree for the first HotCountText. If none exists, the
            // count is not shown anywhere.
            HotCountText countText = Helpers.get_first_visual_child<HotCountText>(Parent);
            if (countText != null)
                countText.Text = str;
        }

        /// <summary>
        /// Asks for the linked securities of the given list and merges one value for each into the
        /// grid under AGGLZT. The reply is plain text, one security per line, with fields separated
        /// by commas.
        /// </summary>
        private async void request_futures_link_stock(List<Security> my_security) {
            string result = (await Weldalio.Core.DataCenterExtension.RequestFutureLinkedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, my_security)).AsString();
            var data = new Dictionary<Security, Dictionary<Field, object>>();
            // Example line "ABCD123,xyz": the market is "ABCD", the code is "123", and "xyz" is
            // stored as AGGLZT. Lines with fewer than two fields are skipped, including a trailing
            // empty line.
            foreach (string str in result.Split('\n')) {
                string[] ar = str.Split(',');
                if (ar.Length > 1) {
                    // A first field shorter than 4 characters makes Substring throw, and nothing
                    // in this method catches it.
                    var market_str = ar[0].Substring(0, 4);
                    var code = ar[0].Substring(4, ar[0].Length - 4);
                    var security = new Security(market_str, code);
                    var bond_conversion_plan = ar[1];
                    var tempData = new Dictionary<Field, object>();
                    tempData.Add(StockField.AGGLZT, bond_conversion_plan);
                    // Dictionary.Add throws if the reply lists the same security twice.
                    data.Add(security, tempData);
                }
            }
            update_multiple_security_data(data);
        }

        /// <summary>
        /// 列表变化的事件通知主窗口
        /// </summary>
        /// <param name="block"></param>
        /// <param name="securities"></param>
        /// <param name="currentSecurity"></param>
        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity) {
            // The event normally goes to the window that contains this widget. When
            // _IsgotoMainWindow is set, it goes to the application main window instead, and no
            // event is raised if that window is not a WeldalioWindow.
            WeldalioWindow parentwindow = WeldalioWindow.GetParentWindow(this);
            if (_IsgotoMainWindow)
                parentwindow = Application.Current.MainWindow as WeldalioWindow;

            if (parentwindow != null)
                parentwindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.ListChanged, new LastSecuritiesArgs { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
        }

        /// <summary>
        /// Raises the list-changed event after a multi-stock reply, choosing the block label and
        /// list to send.
        /// </summary>
        private async void handle_multistock_request(ReplyData data) {
            var reply = data as SortedCollectionReplyData;
            // For the industry block while the current security is in the JalsavanIndex market,
            // the event block is named after the current security. If the name lookup fails, the
            // exception is swallowed and no event is raised.
            if (_block == Blocks.industry_type && Security.Market.Equals((Markets.JalsavanIndex))) {
                var realtime = await NewProtocol.DataCenter.RequestRealtimeV2(_security, new List<QuoteField>() { StockField.security_name });
                try {
                    RealtimeReplyData stockname = new RealtimeReplyData(realtime, null);
                    realtime.Reset();
                    var stockName = stockname.data[_security][StockField.security_name].ValueAsString();
                    WeldalioRiseSecuritiesEvent(new Block(_block.id, stockName), reply.securities, followcode);
                } catch (Exception) {
                }
            } else {
                Block list_block = _block;
                // These block types have no fixed name of their own, so the widget's Name is used
                // as the block label.
                if (_block == Blocks.local_securities || _block == Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool || _block == Blocks.market_type) {
                    list_block = new Block(_block.id, this.Name);
                }
                // An empty reply sends _local_securities in place of an empty list.
                if (reply != null && (reply.securities == null || reply.securities.Count == 0)) {
                    WeldalioRiseSecuritiesEvent(list_block, _local_securities, followcode);
                    return;
                }
                WeldalioRiseSecuritiesEvent(list_block, reply.securities, followcode);
            }
        }

        private void Handle_goto_multi_stock_page() {

        }

        /// <summary>
        /// 将板块dp_fx添加到collection_profile.dp_fx_security里。(collection_profile向后兼容)
        /// </summary>
        /// <param name="securities">从服务端获取到的证券</param>
        private void add_dp_fx_security_to_list(List<Security> securities) {
            // Only acts on the dp_fx_bk block. New securities are appended in reply order, and
            // ones already in the profile list are skipped.
            if (_block == Blocks.dp_fx_bk) {
                foreach (Security sec in securities) {
                    if (!collection_profile.dp_fx_security.Contains(sec)) {
                        collection_profile.dp_fx_security.Add(sec);
                    }
                }

            }
        }

        /// <summary>
        /// Selects in the grid any queued multi-selection securities that are now loaded. Queued
        /// securities not found in the loaded rows are kept for a later call.
        /// </summary>
        private void handle_multiSecurities() {
            // The flag is true only while the selections below are added, and it is reset to false
            // at the end.
            UnNeedSelectedChanged = true;
            List<Security> secs = new List<Security>();  //已在当前列表中选中的证券
            foreach (var s in MultiSelectSecurities) {
                // The position in the securities list is used as the grid row index, which assumes
                // both are in the same order.
                var i = (securities as List<Security>).IndexOf(s);
                if (i >= 0 && i < data_grid.Items.Count) {
                    data_grid.SelectedItems.Add(data_grid.Items[i]);
                    secs.Add(s);
                }
            }
            //从待选中队列里移出已选中的证券
            foreach (var s in secs) {
                MultiSelectSecurities.Remove(s);
            }
            UnNeedSelectedChanged = false;
        }
    }
}
