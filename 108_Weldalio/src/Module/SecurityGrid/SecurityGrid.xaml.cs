/*
 * Backs a grid of securities whose rows mirror the `securities` list by position, so a security's
 * index in that list is also its row in `data_table` and `data_grid`. Assigning `securities` stops
 * current pushes and starts a cache request. `do_sub_subscribe` registers `DoSubScribeReply`,
 * which merges pushed values through the cache and queues the cell updates on the dispatcher.
 * `Push_ui` writes those changes into the table and starts an 8-second timer whose tick calls
 * `request_securites` again. Other methods fetch block-specific lists (instructor ranking, focus
 * blocks, market comparison), raise the list to the parent window, and sync a server-side custom
 * index used for a rise-percentage figure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Data;

using Weldalio.Sdk;
using Weldalio.Core;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Quotes;
using System.Timers;
using Weldalio.Sdk.Controls;
using System.Collections;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.UI;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget
    {
        #region 广播
        /// <summary>
        /// Does nothing when the control is not hosted in a window, so no event is raised before
        /// the control is attached.
        /// </summary>
        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {
            var window = WeldalioWindow.GetParentWindow(this);
            if (window != null)
            {
                window.WeldalioRaiseEvent(RaseEventType.Securities, new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
            }
        }
        #endregion

        #region 跳转
        /// <summary>
        /// For an industry block whose `security` is in the JalsavanIndex market, the block is
        /// renamed with the security name fetched for `_security`. That branch returns whether the
        /// lookup succeeds or throws, so it never reaches the fallback below.
        /// </summary>
        private async void handle_multistock_request(ReplyData data)
        {
            var reply = data as SortedCollectionReplyData;
            if (_block == Blocks.industry_type)
            {
                if (security.Market.Equals(Markets.JalsavanIndex))
                {
                    var reply_res = await DataCenter.RequestRealtimeV2(_security, new List<QuoteField>() { QuoteFields.security_name });

                    try
                    {
                        var reply_data = new RealtimeReplyData(reply_res);
                        // The reply is reset only after `RealtimeReplyData` has read it.
                        reply_res.Reset();
                        var name = reply_data.data[_security][QuoteFields.security_name].ValueAsString();
                        WeldalioRiseSecuritiesEvent(new Block(_block.id, name), reply.securities, followcode);
                    }
                    catch (Exception e)
                    {
                    }
                    return;
                }
            }

            var block = _block;
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool || 
                _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool || 
                _block == Blocks.market_type)
            {
                // These blocks are re-created with the control's `Name` as their label while
                // keeping the original id.
                block = new Block(_block.id, this.Name);
            }
            // An empty reply, or data that is not a sorted collection reply, falls back to the
            // locally held securities.
            if (reply == null || reply.securities == null || reply.securities.Count == 0)
            {
                WeldalioRiseSecuritiesEvent(block, _local_securities, followcode);
                return;
            }

            WeldalioRiseSecuritiesEvent(block, reply.securities, followcode);
        }

        private void Handle_goto_multi_stock_page()
        {
        }
        #endregion

        /// <summary>
        /// Only applies to the dp_fx_bk block. It appends each security not already in
        /// `collection_profile.dp_fx_security`, keeping its order, so repeated calls with
        /// overlapping lists add no duplicates.
        /// </summary>
        private void add_dp_fx_security_to_list(List<Security> securities)
        {
            if (_block != Blocks.dp_fx_bk)
                return;
            foreach (var item in securities)
            {
                if (!collection_profile.dp_fx_security.Contains(item))
                {
                    collection_profile.dp_fx_security.Add(item);
                }
            }
        }

        /// <summary>
        /// Restores a Ctrl/Shift multi-selection after the list changes. `UnNeedSelectedChanged`
        /// stays true for the whole pass and is cleared at the end.
        /// </summary>
        private void handle_multiSecurities()
        {
            UnNeedSelectedChanged = true;
            var selectedSecurities = new List<Security>();

            foreach (var code in MultiSelectSecurities)
            {
                // The position in `securities` doubles as the row index. Securities not on the
                // current page get -1, are skipped, and stay in `MultiSelectSecurities` for a
                // later pass.
                var index = (securities as List<Security>).IndexOf(code);
                if (index >= 0 && index < data_grid.Items.Count)
                {
                    data_grid.SelectedItems.Add(data_grid.Items[index]);
                    selectedSecurities.Add(code);
                }
            }
            // Restored entries are removed in a second loop because removing them while
            // enumerating `MultiSelectSecurities` would throw.
            foreach (var code in selectedSecurities)
            {
                MultiSelectSecurities.Remove(code);
            }
            UnNeedSelectedChanged = false;
        }


        public ICollection<Security> securities
        {
            get
            {
                return _securities;
            }
            // The new list is stored even when the control is hidden, but requests start only
            // while it is visible.
            set
            {
                _securities = value;

                if (!IsVisible)
                    return;

                // Existing cache requests and push subscriptions are stopped first, so replies for
                // the previous list cannot land in rows now holding other securities.
                cache.StopData();
                PushStop();
                // Only non-local fields are requested. With none of them, nothing is requested and
                // the grid is left as it was.
                var temp_fields = fields.Where(item => !item.IsLocal()).ToList();
                if (temp_fields.Count <= 0)
                {
                    return;
                }
                if (_securities == null || _securities.Count <= 0)
                {
                    empty_security_grid();
                    return;
                }

                if (!isHasCheckTable && weldalio_func == weldalio_function.防红三兵)
                {
                    GetRisePercentage(true);
                }

                if (_block == Blocks.my_favourite)
                {
                    // The favourites list is de-duplicated after it has been stored. `_securities`
                    // is replaced, so row positions follow the de-duplicated order.
                    _securities = _securities.Distinct().ToList();
                }

                // Both flags must be set. The first row is selected once, then `is_first_requset`
                // is cleared so later assignments keep the user's selection.
                if (is_first_requset && is_first_requset_selected_first)
                {
                    data_grid.SelectedIndex = 0;
                    is_first_requset = false;
                }

                if (is_set_main_focus_control)
                {
                    data_grid.Focus();
                    is_set_main_focus_control = false;
                }

                // With no followed security, the current selection is passed to `cast_security` if
                // there is one. Otherwise the row of `followcode` is selected, and that index is
                // -1 when the security is absent.
                if (followcode.IsBad)
                {
                    var selected = get_selected_security();
                    if (!selected.IsBad)
                        cast_security(selected);
                }
                else
                {
                    data_grid.SelectedIndex = find_security_index(followcode);

                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
                        handle_multiSecurities();
                }

                var _data_securities = _securities;

                // The China/Hong Kong comparison block uses its own request path and skips the
                // cache request.
                if (_block == Blocks.china_hongkong_compare)
                {
                    request_compare_securites();
                    return;
                }

                if (_block == Blocks.index_futures)
                {
                    // Index futures always also need the previous settlement and latest price.
                    // They are added only when missing, and the cache gets a fresh copy of the
                    // list.
                    foreach (var item in new QuoteField[] { QuoteFields.pre_settlement, QuoteFields.latest }.Where(item => !temp_fields.Contains(item)))
                    {
                        temp_fields.Add(item);
                    }
                    _data_securities = new List<Security>();
                    ((List<Security>)_data_securities).AddRange(_securities);
                }
                else if (is_futures_stock_link)
                {
                    // Futures-linked stocks are requested from `_local_securities`, and AGGLZT is
                    // removed from the cache request.
                    request_futures_link_stock(_local_securities);
                    if (temp_fields.Contains(QuoteFields.AGGLZT))
                        temp_fields.Remove(QuoteFields.AGGLZT);
                }

                cache.RequestData(_data_securities, temp_fields);
            }
        }

        /// <summary>
        /// Replaces all push subscriptions with one covering the current non-bad securities. It
        /// returns early when there are no fields, no securities, or the control is hidden.
        /// </summary>
        private async Task do_sub_subscribe()
        {
            // `temp_fields` is the same list object as `fields`, so removing AGGLZT below also
            // removes it from `fields`.
            var temp_fields = this.fields;

            if (temp_fields.Count <= 0 || securities.Count <= 0 || !IsVisible)
                return;

            if (temp_fields.Contains(QuoteFields.AGGLZT))
                temp_fields.Remove(QuoteFields.AGGLZT);

            List<QuoteField> sub_fields = new List<QuoteField>();
            // Only `QuoteField` instances can be subscribed. Other field kinds are left out.
            foreach (var item in temp_fields)
            {
                if (item is QuoteField)
                {
                    sub_fields.Add(item as QuoteField);
                }
            }
            // Previous jobs are stopped and their handlers detached before subscribing, so each
            // push reaches `DoSubScribeReply` only once.
            PushStop();
            if (IsVisible)
            {
                var jobs = DataCenter.SubscribeRealtimeV2(securities.Where(item => !item.IsBad), sub_fields);
                foreach (var item in jobs)
                {
                    item.Pushed += DoSubScribeReply;
                }
                // `DoSubScribeReply` decodes pushes with these fields, so this list has to match
                // the fields that were subscribed.
                SubScribe_fields = sub_fields;
                push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// Builds the custom index id: "h" followed by the block id in hexadecimal, zero-padded to
        /// six characters in total. For example, an id of 26 gives hex "1a" and a padding count of
        /// 6-2-1=3, which yields "h0001a". A bad block gives "h00001", or "h00002" when `isNew` is
        /// set.
        /// </summary>
        public string indexid
        {
            get
            {
                string idstring = "h00001";
                if (!_block.IsBad)
                {
                    idstring = "h";
                    string hex = Convert.ToString(block.id, 16);
                    for (int count = Math.Max(0, 6 - hex.Length - 1), i = 0; i < count; i++)
                    {
                        idstring += "0";
                    }
                    idstring += hex;
                }
                else if (isNew)
                {
                    idstring = "h00002";
                }

                return idstring;
            }
        }

        /// <summary>
        /// Detaches `DoSubScribeReply` from every job before stopping and clearing them, so a late
        /// push from a stopped job cannot update the grid.
        /// </summary>
        public void PushStop()
        {
            foreach (var task in push_jobs)
            {
                task.Pushed -= DoSubScribeReply;
            }
            push_jobs.Stop();
            push_jobs.Clear();
        }

        /// <summary>
        /// Handles a push. Pushes that change none of the listed securities are ignored.
        /// </summary>
        public void DoSubScribeReply(IDataPushJob push_job, IDataResponse rsp_v2)
        {
            var tempChanged = (rsp_v2 as DataResponseV2).AsPushChanged();

            var tempSecs = securities.ToList();
            if (tempChanged.Keys.ToList().Where(se => tempSecs.Contains(se)).Any())
            {
                var sub_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, SubScribe_fields);
                var dataChanges = new List<CellChangeData>();

                foreach (var item in sub_data.data)
                {
                    // Each pushed record names its own security through full_code. The cache
                    // merges the values and reports which fields actually changed.
                    var sec = Security.FromString(item[QuoteFields.full_code].ValueAsString());
                    var dataChange = cache.update_single_security_push_data(sec, item);
                    if (dataChange.fields.Count > 0)
                    {
                        dataChanges.Add(dataChange);
                    }
                }
                if (dataChanges.Count > 0)
                {
                    // Rows are updated on the UI dispatcher. The queued operation is handed to the
                    // cache along with the changes.
                    cache.add_dipacher_operation(Dispatcher.BeginInvoke(push_ui_cellchanged, dataChanges));
                }
            }
        }

        /// <summary>
        /// Sends the current list to the custom-index service with the given action ("create" or
        /// "change"). The request carries the user id from the passport, `indexid` and the encoded
        /// securities.
        /// </summary>
        public async void ActionSecuritiesToCustomTable(string Action)
        {
            var user_token = NewProtocol.CurrentToken;
            string userid = user_token.Passport.PassportValueDictionary["userid"];

            string indexid = this.indexid;

            Dictionary<string, List<string>> market_code = new Dictionary<string, List<string>>();

            if (_securities == null)
                return;
            // Codes are grouped by market, keeping first-seen market order. For example, codes
            // 600000 and 600001 in market A and 00700 in market B encode as
            // "A(600000,600001);B(00700)".
            foreach (var item in _securities)
            {
                var market = item.Market.ToString();
                if (!market_code.ContainsKey(market))
                {
                    market_code.Add(market, new List<string>());
                }
                market_code[market].Add(item.Code.ToString());
            }

            string securities = string.Empty;
            foreach (var item in market_code)
            {
                string codes = string.Empty;
                foreach (var i in item.Value)
                {
                    if (!string.IsNullOrEmpty(codes))
                    {
                        codes += ",";
                    }
                    codes += i;
                }
                if (!string.IsNullOrEmpty(securities))
                {
                    securities += ";";
                }
                securities += String.Format("{0}({1})", item.Key, codes);
            }

            // The response text is not examined. Only the local flags below and the follow-up
            // query depend on the call having been made.
            var result = await Weldalio.Core.Globals.HttpGetStringAsync(String.Format(CreateUrl, userid, indexid, securities, Action));

            if (!isHasCreateTable)
            {
                isHasCreateTable = true;
            }

            // For the 防红三兵 function, the rise percentage is queried again now that the index has
            // been created or changed.
            if (weldalio_func == weldalio_function.防红三兵)
            {
                GetRisePercentage(false);
            }
        }

        /// <summary>
        /// Queries fields 1, 6 and 10 of the custom index and reports a relative change through
        /// `UpdateAvgHandle`. `Force` skips the empty-list check, so the first check can run before
        /// any securities are loaded.
        /// </summary>
        public async void GetRisePercentage(bool Force)
        {
            if (Force)
            {
            }
            else
            {
                if (securities == null || securities.Count == 0)
                {
                    return;
                }
            }

            var user_token = NewProtocol.CurrentToken;

            string userid = user_token.UserId;
            if (String.IsNullOrEmpty(userid))
            {
                return;
            }
            string indexid = this.indexid;
            // `tempid` is incremented on every query, so each request URL differs.
            var result = await Weldalio.Core.Globals.HttpGetStringAsync(String.Format(QueryUrl, userid, indexid, @"1,6,10", (++tempid).ToString()));
            if (result == null) return;
            // The first reply only checks whether the index exists. An empty reply reports the
            // -99999 sentinel. A "ud-index not found" reply creates the index, and any other reply
            // changes it. `isHasCheckTable` is set right after the async call returns at its first
            // await, so the `GetRisePercentage(false)` issued when that call finishes takes the
            // parsing path.
            if (!isHasCheckTable)
            {
                if (result.Trim().Equals("") && UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                {
                    UpdateAvgHandle(-99999);
                }

                if (result.Contains("ud-index not found"))
                {
                    ActionSecuritiesToCustomTable("create");
                    isHasCheckTable = true;
                    return;
                }

                ActionSecuritiesToCustomTable("change");
                isHasCheckTable = true;
                isHasCreateTable = true;
                return;
            }

            // The reply is expected as a header line of field ids and a value line. Values are
            // matched to ids by position: id 6 fills `sum1` and id 10 fills `sum2`.
            String[] ResultArrays = result.Split('\n');
            if (ResultArrays.Length > 1)
            {
                String[] Base = ResultArrays[0].Split(',');
                String[] Values = ResultArrays[1].Split(',');
                double sum1 = 0;
                double sum2 = 0;
                int i = 0;
                foreach (var KeyCode in Base)
                {
                    switch (KeyCode)
                    {
                        case "6":
                            double.TryParse(Values[i], out sum1);
                            break;
                        case "10":
                            double.TryParse(Values[i], out sum2);
                            break;
                        default:
                            break;
                    }
                    i++;
                }
                if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                {
                    double RedValue;
                    // A zero, negative or unparsed base (TryParse leaves 0) gives -99999.
                    // Otherwise the result is the relative change: with sum1=10 and sum2=11 it is
                    // (11-10)/10 = 0.1.
                    if (double.IsNaN(sum2) || double.IsNaN(sum1) || sum1 <= 0)
                    {
                        RedValue = -99999;
                    }
                    else
                    {
                        RedValue = (sum2 - sum1) / sum1;
                    }
                    UpdateAvgHandle(RedValue);
                }
            }
        }

        /// <summary>
        /// Applies queued cell changes on the UI thread. Any exception is swallowed, which also
        /// skips the timer setup below.
        /// </summary>
        private void Push_ui(List<CellChangeData> ChangedList)
        {
            if (ChangedList == null)
                return;

            try
            {
                foreach (var change in ChangedList)
                {
                    var sec = change.security;
                    var dataindex = find_security_index(sec);
                    // The first change whose security is no longer in the list ends the whole
                    // batch, including the timer setup.
                    if (dataindex >= data_table.Rows.Count || dataindex < 0)
                        return;

                    var datarow = data_table.Rows[dataindex];
                    datarow.BeginEdit();
                    if (is_has_index)
                    {
                        // Row numbers continue across pages. With `visible_begin` at 20, the first
                        // row shows "21". A cell is replaced only when its text differs.
                        var index_text = (visible_begin + 1 + dataindex).ToString();
                        if (datarow[0] != null && datarow[0] is CellData)
                        {
                            if (!(datarow[0] as CellData).IsValueNoChanged(index_text, BrushKeys.Text))
                                datarow[0] = new CellData(index_text, BrushKeys.Text, ImageType.None);
                        }
                        else
                        {
                            datarow[0] = new CellData(index_text, BrushKeys.Text, ImageType.None);
                        }
                    }
                    cache.UpdateTableRow(sec, datarow, data_table.fields, change.fields);
                    datarow.EndEdit();
                }

                // The first batch starts a single 8000 ms timer. `_bktimer` keeps it, so later
                // batches restart the same instance instead of creating another one.
                if (_timer == null)
                {
                    if (_bktimer != null)
                    {
                        _timer = _bktimer;
                    }
                    else
                    {
                        _timer = new System.Timers.Timer();
                        _timer.Elapsed += timer_request;
                        _timer.Interval = 8000;
                        _timer.Start();
                        _bktimer = _timer;
                    }
                    _timer?.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        #region 教官榜接口
        /// <summary>
        /// Requests one sorted page of the instructor ranking: `portview_size` rows starting at
        /// `visible_begin`, using the current sort order and field. The reported total sets the
        /// scrollbar range.
        /// </summary>
        private async void do_jgc_secuities(List<Security> jgc_securities)
        {
            short row_count = (short)manager.portview_size;
            SortArgs today_sort_args = new SortArgs(visible_begin, row_count, sort_order_type, sort_field);
            var today_res = new SortedCollectionReplyData(await DataCenter.RequestSortedSecuritiesV2(jgc_securities, today_sort_args), today_sort_args);
            set__scrollbar_maxvalue(today_res.total);
            //info: 保证基础 Securities 列表数量不大于表格容量
            done_realy_data(today_res.securities);
        }

        private void request_jgc_securites()
        {
            // A negative viewport size means the layout has not been measured yet, so no request
            // is made.
            if (manager.portview_size < 0)
                return;
            // When the service has no data yet, it is asked to load, and the callback fills the
            // grid only while the control is visible. Otherwise the service's cached list is used
            // directly.
            if (jgc_data_sevice.instance.is_empty())
            {
                jgc_data_sevice.instance.do_jgc_request();
                jgc_data_sevice.instance.jgc_securities_done_ui(item =>
                {
                    if (!this.IsVisible)
                        return;
                    do_jgc_secuities(item);
                    _local_securities = item;
                });
            }
            else
            {
                do_jgc_secuities(jgc_data_sevice.instance.securities);
            }
        }
        #endregion

        #region 智能复盘
        /// <summary>
        /// The callback stores the full focus list in `_local_securities`, then requests only the
        /// visible page, sorted, from `DataCenter`. The callback is registered before the request
        /// is started.
        /// </summary>
        private void request_today_focus_securites()
        {
            FocusBlockDataSevice.instance.today_done_ui(async item =>
            {
                _local_securities = item;

                short row_count = (short)manager.portview_size;
                SortArgs today_sort_args = new SortArgs(visible_begin, row_count, sort_order_type, sort_field);
                var today_res = new SortedCollectionReplyData(await DataCenter.RequestSortedSecuritiesV2(item, today_sort_args), today_sort_args);
                set__scrollbar_maxvalue(today_res.total);
                //info: 保证基础 Securities 列表数量不大于表格容量
                done_realy_data(today_res.securities);
            });

            FocusBlockDataSevice.instance.do_today_focus_request();
        }

        /// <summary>
        /// Same flow as the today-focus request, but driven by the recent-block callback and
        /// request.
        /// </summary>
        private void request_recent_block_securites()
        {
            FocusBlockDataSevice.instance.recent_done_ui(async item =>
            {
                _local_securities = item;

                short row_count = (short)manager.portview_size;
                SortArgs today_sort_args = new SortArgs(visible_begin, row_count, sort_order_type, sort_field);
                var today_res = new SortedCollectionReplyData(await DataCenter.RequestSortedSecuritiesV2(item, today_sort_args), today_sort_args);
                set__scrollbar_maxvalue(today_res.total);
                //info: 保证基础 Securities 列表数量不大于表格容量
                done_realy_data(today_res.securities);
            });

            FocusBlockDataSevice.instance.do_recent_focus_request();
        }
        #endregion

        #region 市场对比
        /// <summary>
        /// Sorts the comparison stock list locally by a comparer built from the fetched exchange
        /// rate and quotes. The descending order depends on `sort_order_type`.
        /// </summary>
        private async void request_compare_exchange_rate_sort_securites()
        {
            var all_security_list = china_hongkong_compare_data.instance.all_security_list;

            List<QuoteField> fields_list = new List<QuoteField>();
            fields_list.Add(QuoteFields.full_code);
            fields_list.Add(QuoteFields.latest);
            fields_list.Add(QuoteFields.exchange_rate);

            List<Security> all_security_list_and_exchange_rate = all_security_list;
            // The security built from "USHI" and "1A0001" is added so that its exchange_rate
            // arrives in the same reply as the stock quotes.
            all_security_list_and_exchange_rate.Add(new Security("USHI", "1A0001"));

            var cny_to_hkd_res = await DataCenter.RequestRealtimeV2(all_security_list_and_exchange_rate, fields_list);
            try
            {
                var res_cny_to_hkd = new RealtimeReplyData(cny_to_hkd_res);
                cny_to_hkd_res.Reset();

                var data_cny_to_hkd = res_cny_to_hkd.data;

                var cny_to_hkd_res_exchange_rate = FieldValue.bad_value;

                List<Security> stock_security = new List<Security>();

                if (data_cny_to_hkd.TryGetValue(new Security("USHI", "1A0001"), out Dictionary<Field, FieldValue> rate_items) && rate_items.TryGetValue(QuoteFields.exchange_rate, out cny_to_hkd_res_exchange_rate))
                {
                    // `_local_securities` is given the list object before it is filled, so it
                    // holds the stocks added below.
                    _local_securities = stock_security;

                    double exchange_rate = 0;
                    if (cny_to_hkd_res_exchange_rate.TryValueAsDouble(out exchange_rate))
                    {
                        stock_security.AddRange(await china_hongkong_compare_data.instance.stock_list);
                        stock_security.Sort(new extrange_list_comparer(exchange_rate, data_cny_to_hkd, sort_order_type == Weldalio.Core.SortOrder.descending ? true : false));
                        // Slices the visible page out of the sorted list. For example, with 50
                        // stocks, `visible_begin` at 40 and a viewport of 20, Min(50-40, 20)=10
                        // gives rows 40–49. Max(0, …) keeps the count from going negative.
                        done_realy_data(stock_security.GetRange(visible_begin, Math.Max(0, Math.Min(stock_security.Count - visible_begin, (short)manager.portview_size))));
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        /// <summary>
        /// Elapsed fires off the UI thread, so the work is marshalled to the dispatcher at Send
        /// priority. Stopping and nulling `_timer` makes this a one-shot refresh until `Push_ui`
        /// starts the timer again.
        /// </summary>
        private void timer_request(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_timer == null)
                    return;

                _timer.Stop();
                _timer = null;

                // The timer is still cleared in this case, but the refresh request is skipped.
                if (is_need_request_after_repeat_keydown)
                    return;

                request_securites();
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Full replies go through the same writer as pushes with `is_push` false, so the
        /// row-number column is also rewritten.
        /// </summary>
        private void update_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data)
        {
            update_local_field_single_security_data(replied_security, fields_data);
        }

        /// <summary>
        /// Returns -1 for a security not in the list. Callers check the range before using the
        /// index as a row.
        /// </summary>
        private int find_security_index(Security code)
        {
            return (securities as List<Security>).IndexOf(code);
        }

        private void update_local_field_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data, bool is_push = false)
        {
            var dataindex = find_security_index(replied_security);

            if (dataindex < 0 || dataindex >= data_table.Rows.Count) { return; }

            var datarow = data_table.Rows[dataindex];
            datarow.BeginEdit();

            // The row number is set only for full updates and only when the grid has header
            // definitions.
            if (is_has_index && !is_push && head_list.Length > 0) //info: 设置序号列
            {
                datarow[0] = new CellData((visible_begin + 1 + dataindex).ToString(), BrushKeys.Text, ImageType.None);
            }

            if (SecurityNameLabelsDic.Keys.Contains(dataindex))
            {
                SecurityNameLabelsDic[dataindex].security = replied_security;
            }

            foreach (var item in fields_data)
            {
                var field = item.Key;
                int column_index = -1;
                // Finds the column whose header Tag equals the field. For anything but an
                // `IwencaiField`, the column's own Field object is used from here on for
                // formatting and colour.
                foreach (var col in _column_index)
                {
                    var tag_field = (col.Value.Header as DataGridColumnHeader).Tag as Field;

                    if (field.Equals(tag_field))
                    {
                        column_index = col.Key;
                        if (field is IwencaiField)
                        {
                            break;
                        }
                        field = tag_field;
                        break;
                    }
                }

                if (column_index >= 0)
                {
                    // Columns beyond `head_list` fall back to the first header definition's format
                    // and colour.
                    var head_def = head_list[0];
                    if (column_index <= head_list.Length - 1)
                    {
                        head_def = head_list[column_index];
                    }
                    if (is_push)
                    {
                        // Push updates skip empty values, so a partial push does not blank cells
                        // that already hold data.
                        if (string.IsNullOrEmpty(item.Value.ToString()))
                            continue;
                    }

                    if (column_index < datarow.Table.Columns.Count)
                    {
                        var cellData = new CellData(FieldTextConverter.Convert(replied_security, field, fields_data, head_def.m_format), FieldColorKeyCoverter.Convert(replied_security, field, fields_data, head_def.m_color), ImageType.None);

                        datarow[column_index] = cellData;

                        //info: 实现AI相似度专区单选按钮点击效果
                        if (_block == Blocks.ai_similiarty_type && field.FieldID == QuoteFields.AISimiliartyIsOverlap.FieldID && list_radio.Count > dataindex)
                        {
                            // Keeps the AI-similarity radio buttons in step with the overlap
                            // value. `is_mouse_click_checked` is cleared before each change made
                            // here, and IsChecked is set only when it differs.
                            if (cellData.value == "True")
                            {
                                if (list_radio[dataindex].IsChecked == false)
                                {
                                    is_mouse_click_checked = false; list_radio[dataindex].IsChecked = true;
                                }
                            }
                            else
                            {
                                if (list_radio[dataindex].IsChecked == true)
                                {
                                    is_mouse_click_checked = false; list_radio[dataindex].IsChecked = false;
                                }
                            }
                        }
                    }
                }
            }

            datarow.EndEdit();
        }
    }
}
