/*
 * Keeps the intraday quote grid's rows in step with live data. Assigning the securities list stops
 * the previous cache request and push subscription, then requests fresh data for the new list with
 * fields adjusted per block. do_sub_subscribe opens realtime push jobs, and DoSubScribeReply
 * merges each push into the cache. Changed cells pile up in a locked list, and one background
 * dispatcher pass paints them through Push_ui. Option sensitivity fields are polled on a timer
 * instead of pushed. Sorted views are re-requested on a delayed timer after pushes. Other methods
 * compute the custom index id, read the group's average rise from an HTTP service, and load
 * special blocks (focus lists, exchange-rate comparison) a page at a time.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Markup;
using System.Collections;
using System.Timers;
using Timer = System.Timers.Timer;
using Newtonsoft.Json.Converters;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget,ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        /// <summary>
        /// Row order in this list is the row order of data_table, so find_security_index results
        /// are used directly as table row indexes.
        /// </summary>
        public ICollection<Security> securities
        {
            get { return _securities; }
            set
            {
                // The value is stored even while hidden, but the stop and re-request steps below
                // run only when the grid is visible.
                _securities = value;

                if (IsVisible == false) return;

                var _securities_bak = _securities;
                // Cache requests and push jobs for the previous list are stopped first, so replies
                // for old securities can't update rows that now hold other securities.
                cache.StopData();
                PushStop();

                securities_changed?.Invoke(_securities_bak);
                // The label count is 0 for a null or empty list, otherwise the larger of the list
                // size and total_count. For example, 20 visible rows out of a 350-row block gives
                // 350.
                if (UpdateSecurityLabel is not null)
                    UpdateSecurityLabel(_securities_bak == null || _securities_bak.Count == 0 ? 0 : Math.Max(_securities_bak.Count, total_count), _block);

                // Only non-local fields go to the cache request, since local fields are filled by
                // the local-data path (LocalDataDoSubScribeReply).
                List<Field> new_fields = fields.Where(item => item.IsLocal() == false).ToList();
                if (new_fields.Count > 0)
                {
                    // On the first load of a call-option view, the grid scrolls once to the last
                    // entry in _column_disply_index. The flag keeps later list changes from
                    // jumping the view again.
                    if (is_calloption && !_isLocateOptionColumn)
                    {
                        _isLocateOptionColumn = true;
                        data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[_column_disply_index.Count - 1]);
                    }
                    if (_securities_bak is not null && _securities_bak.Count > 0)
                    {
                        // Until the custom index table has been checked, GetRisePercentage(true)
                        // runs the check-or-create step, even if the list later turns out empty.
                        if (!isHasCheckTable)
                        {
                            GetRisePercentage(true);
                        }
                        // Favourites may hold the same security more than once, so the request
                        // list is de-duplicated. _securities itself keeps its duplicates.
                        if (_block == Blocks.my_favourite)
                        {
                            _securities_bak = _securities_bak.Distinct().ToList();
                        }
                        // Selecting the first row happens only on the first request, and only when
                        // that option is set, so later list changes keep the user's selection.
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
                        // Outside the local-securities block, selection follows followcode when it
                        // is valid, and a held Ctrl or Shift extends it to a multi-selection.
                        // Otherwise the current selection is cast to linked widgets.
                        if (_block != Blocks.local_securities)
                        {
                            if (Security.IsNullOrBad(followcode) == false)
                            {
                                data_grid.SelectedIndex = find_security_index(followcode);
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
                                    handle_multiSecurities();
                            }
                            else
                            {
                                Security follow = get_selected_security();
                                if (!Security.IsNullOrBad(follow))
                                    cast_security(follow);
                            }
                        }
                        List<Security> request_securities = _securities_bak.ToList();
                        // Index futures always need pre_settlement and latest, so these are added
                        // when absent from the displayed fields.
                        if (_block == Blocks.index_futures)
                        {
                            QuoteField[] index_futures = new QuoteField[] { QuoteFields.pre_settlement, QuoteFields.latest };
                            foreach (QuoteField qf in index_futures.Where(item => new_fields.Contains(item) == false))
                                new_fields.Add(qf);

                            request_securities = new List<Security>();
                            request_securities.AddRange(_securities_bak);
                        }
                        else if (_block == Blocks.local_securities)
                        {
                            // For option views, sensitivity fields are dropped from the request
                            // because requestOptionArg polls them separately. pre_settlement is
                            // always added.
                            if (is_calloption || is_putoption)
                            {
                                new_fields = new_fields.Where(x => !optionArgFields.Contains(x)).ToList();
                                if (!new_fields.Contains(QuoteFields.pre_settlement))
                                {
                                    new_fields.Add(QuoteFields.pre_settlement);
                                }
                            }
                        }
                        else if (is_futures_stock_link)
                        {
                            // The futures-to-stock link list is requested separately from
                            // _local_securities, and AGGLZT is left out of the quote request.
                            request_futures_link_stock(_local_securities);
                            if (new_fields.Contains(QuoteFields.AGGLZT))
                            {
                                new_fields.Remove(QuoteFields.AGGLZT);
                            }
                        }
                        cache.RequestData(request_securities, new_fields);
                    }
                    else
                        empty_security_grid();
                }
            }
        }

        /// <summary>
        /// Builds the realtime subscription for the current list. It runs only with at least one
        /// field, at least one security and a visible grid. Only QuoteField entries can be
        /// subscribed, so other field kinds are dropped.
        /// </summary>
        private async Task do_sub_subscribe()
        {
            ICollection<Field> new_fields = fields;
            if (new_fields.Count > 0 && securities.Count > 0 && IsVisible)
            {
                if (new_fields.Contains(QuoteFields.AGGLZT))
                {
                    new_fields.Remove(QuoteFields.AGGLZT);
                }

                if (this.is_calloption || this.is_putoption)
                {
                    new_fields = new_fields.Where(x => !optionArgFields.Contains(x)).ToList();
                }

                List<QuoteField> Subscibe_fields = new List<QuoteField>();
                foreach (var f in new_fields)
                {
                    if (f is QuoteField)
                        Subscibe_fields.Add(f as QuoteField);
                }

                // Existing jobs are stopped before new ones are added, so each security has one
                // active subscription and DoSubScribeReply is attached once per job.
                PushStop();
                if (IsVisible)
                {
                    if (is_calloption || is_putoption)
                    {
                        if (!Subscibe_fields.Contains(QuoteFields.pre_settlement))
                        {
                            Subscibe_fields.Add(QuoteFields.pre_settlement);
                        }
                    }

                    // Invalid securities are filtered out of the subscription. The subscribed
                    // field list is kept in SubScribe_fields because DoSubScribeReply needs the
                    // same list to decode push payloads.
                    var rs = DataCenter.SubscribeRealtimeV2(securities.Where(item => Security.IsNullOrBad(item) == false), Subscibe_fields);
                    foreach (DataPushJob job in rs)
                        job.Pushed += DoSubScribeReply;
                    SubScribe_fields = Subscibe_fields;
                    push_jobs.AddRange(rs);
                    // The option-argument polling timer starts only together with a live
                    // subscription, and PushStop stops it again.
                    _requestOptionArgTimer?.Start();
                }
            }
        }

        /// <summary>
        /// Builds the id of the custom index for the current block: "h" plus the block id in hex,
        /// left-padded with zeros to five hex digits. For example, block id 26 gives hex "1a", the
        /// loop adds 6-2-1=3 zeros, and the result is "h0001a". A bad block falls back to one fixed
        /// id, or another when isNew is set.
        /// </summary>
        public string indexid
        {
            get
            {
                string bk_id = "h00001";

                if (!_block.IsBad)
                {
                    bk_id = "h";
                    string id = System.Convert.ToString(block.id, 16);
                    for (int i = Math.Max(0, 6 - id.Length - 1); i > 0; i--)
                    {
                        bk_id = bk_id + "0";
                    }
                    bk_id = bk_id + id;
                }
                else if (isNew)
                {
                    bk_id = "h00002";
                }
                return bk_id;
            }
        }
        /// <summary>
        /// Detaches the reply handler before stopping the jobs, so a reply already in flight can't
        /// re-enter DoSubScribeReply once the jobs are cleared.
        /// </summary>
        public void PushStop()
        {
            foreach (DataPushJob job in push_jobs)
                job.Pushed -= DoSubScribeReply;
            push_jobs.Stop();
            push_jobs.Clear();
            _requestOptionArgTimer?.Stop();
        }

        /// <summary>
        /// Handles one realtime push. The payload is decoded only if at least one changed security
        /// is still in the current list, so pushes for a replaced list are ignored.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            Dictionary<Security, List<QuoteField>> changed_dict = ((DataResponseV2)rsp_v2).AsPushChanged();

            List<Security> secs = securities.ToList();

            if ((changed_dict.Keys.ToList().Where((se) => secs.Contains(se)).Any()))
            {
                var push_data = new Weldalio.Api.Quotes.GenericSubscribePushData((DataResponseV2)rsp_v2, SubScribe_fields);
                foreach (var security_data in push_data.data)
                {
                    var replied_security = (Security)security_data[QuoteFields.full_code];
                    // The cache compares the pushed values with its stored ones and returns only
                    // the fields that actually changed. Securities with no real change add nothing
                    // to the UI queue.
                    CellChangeData change_data = cache.update_single_security_push_data(replied_security, security_data, false);

                    if (change_data.fields.Count > 0)
                        AddPushChangeData(change_data);
                }

                if (GetPushChangeDataCount() > 0)
                {
                    if (this.PushUIOperation != null)
                    {
                        // While an earlier UI pass is still pending, this push returns early. That
                        // pass takes the whole queue when it runs, including the changes just
                        // added, so pushes arriving in bursts share one repaint.
                        if (this.PushUIOperation.Status == DispatcherOperationStatus.Pending)
                        {
                            return;
                        }
                    }
                    PushUIOperation = this.Dispatcher.InvokeAsync(() =>
                    {
                        List<CellChangeData> value = this.PeekAllPushChangeData();
                        push_ui_cellchanged?.Invoke(value, false);
                    },
                    DispatcherPriority.Background
                    ); //用优先级来控制. 在空闲时普通Push
                }
            }
        }
        /// <summary>
        /// Holds the set of locally calculated fields, as assigned by callers.
        /// </summary>
        public ICollection<Field> LoaclCalcFields { get; set; }

        /// <summary>
        /// Applies a local-data reply only if it is the same list instance as the current
        /// LocalData, so replies for an older data set are dropped. Rows are updated synchronously
        /// on the application dispatcher, with each entry's position in the reply used as its row
        /// index.
        /// </summary>
        public void LocalDataDoSubScribeReply(List<KeyValuePair<Security, Dictionary<Field, object>>> reply_data_dic)
        {
            if (reply_data_dic != LocalData) return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (KeyValuePair<Security, Dictionary<Field, object>> item in reply_data_dic)
                {
                    var replied_security = item.Key;

                    update_local_field_push_security_data(replied_security, item.Value, reply_data_dic.IndexOf(item));
                }
            });
        }
        /// <summary>
        /// Swaps in a new empty list under the lock and returns the old one. Pushes arriving during
        /// the UI pass go into the new list, so no change is lost or painted twice.
        /// </summary>
        private List<CellChangeData> PeekAllPushChangeData()
        {
            lock (this)
            {
                List<CellChangeData> returnValue = this.PushUIChangedList;
                this.PushUIChangedList = new List<CellChangeData>();
                return returnValue;
            }
        }

        /// <summary>
        /// All three queue helpers lock on the widget instance, because push replies and the
        /// dispatcher pass reach PushUIChangedList from different threads.
        /// </summary>
        private int GetPushChangeDataCount()
        {
            lock (this)
            {
                return PushUIChangedList.Count;
            }
        }

        private void AddPushChangeData(CellChangeData change_data)
        {
            lock (this)
            {
                PushUIChangedList.Add(change_data);
            }
        }

        /// <summary>
        /// Sends the current codes to the custom-index service as a create or change action for
        /// this user and indexid. Codes are grouped by market as "market(code,code);market(code)".
        /// For example, codes 1 and 2 in market A plus code 3 in market B give "A(1,2);B(3)". A
        /// null list sends nothing.
        /// </summary>
        public async void ActionSecuritiesToCustomTable(string Action)
        {
            var id = NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["userid"];

            string indexid = this.indexid;
            Dictionary<string, List<string>> Groups = new Dictionary<string, List<string>>();
            List<Security> items;
            if (securities != null)
                items = securities.ToList();
            else
                items = null;
            if (items != null)
            {
                foreach (Security x in items)
                {
                    var market = x.Market.ToString();
                    if (!Groups.ContainsKey(market))
                    {
                        Groups.Add(market, new List<string>());
                    }
                    Groups[market].Add(x.Code.ToString());
                }

                string code = string.Empty;
                foreach (KeyValuePair<string, List<string>> item in Groups)
                {
                    string code_value = string.Empty;
                    foreach (string codes in item.Value)
                    {
                        if (!string.IsNullOrEmpty(code_value))
                        {
                            code_value += ",";
                        }
                        code_value += codes;
                    }
                    if (!string.IsNullOrEmpty(code))
                    {
                        code += ";";
                    }
                    code += string.Format("{0}({1})", item.Key, code_value);
                }
                await Globals.HttpGetStringAsync(string.Format(CreateUrl, id, indexid, code, Action));
                if (!isHasCreateTable)
                {
                    isHasCreateTable = true;
                }

            }

        }

        /// <summary>
        /// Fetches the group's values from the custom-index service, with an incrementing tempid in
        /// the query. Without Force, an empty list skips the call, and a missing user id always
        /// does.
        /// </summary>
        public async void GetRisePercentage(bool Force)
        {

            if (!Force)
            {
                if (securities == null || securities.Count == 0)
                {
                    return;
                }
            }

            var id = NewProtocol.CurrentToken.UserId;
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            string indexid = this.indexid;

            string temp = await Globals.HttpGetStringAsync(string.Format(QueryUrl, id, indexid, "1,6,10", (++tempid).ToString()));
            if (temp == null)
            {
                return;
            }
            // The first successful reply only decides whether the table must be created or
            // updated: "ud-index not found" leads to create, anything else to change. The method
            // then returns without reading values. An empty first reply also reports -99999 to
            // UpdateAvgHandle.
            if (!isHasCheckTable)
            {

                if (temp.Trim().Equals(""))
                {
                    if (UpdateAvgHandle is not null)
                        UpdateAvgHandle(-99999);
                }

                if (temp.Contains("ud-index not found"))
                {
                    ActionSecuritiesToCustomTable("create");
                    isHasCheckTable = true;
                }
                else
                {
                    ActionSecuritiesToCustomTable("change");
                    isHasCheckTable = true;
                    isHasCreateTable = true;
                }
                return;
            }

            string[] alldata = temp.Split('\n');

            if (alldata.Length > 1)
            {
                string[] fields = alldata[0].Split(',');
                string[] values = alldata[1].Split(',');
                double preclose = 0;
                double risepercentage = 0;
                int i = 0;
                foreach (var item in fields)
                {
                    if (item == "6")
                    {
                        double.TryParse(values[i], out preclose);
                    }
                    else if (item == "10")
                    {
                        double.TryParse(values[i], out risepercentage);
                    }
                    i++;
                }

                // Reports the relative change of the "10" value against the "6" value. For
                // example, 100 and 105 give (105-100)/100 = 0.05. A NaN value or a base of 0 or
                // less reports -99999 instead.
                if (UpdateAvgHandle is not null)
                    UpdateAvgHandle(double.IsNaN(risepercentage) || double.IsNaN(preclose) || preclose <= 0 ? -99999 : (risepercentage - preclose) / preclose);
            }
        }
        /// <summary>
        /// Writes queued cell changes into data_table rows inside BeginEdit/EndEdit. Each
        /// security's row index comes from find_security_index. An index outside the table ends
        /// processing of the rest of the batch.
        /// </summary>
        private void Push_ui(List<CellChangeData> ChangedList, bool updateOptionArg = false)
        {
            if (ChangedList == null || !IsVisible)
            {
                return;
            }
            try
            {
                DataRow row; //当前需要更新的行
                foreach (var data in ChangedList)
                {
                    Security sec = data.security;

                    int row_index = find_security_index(sec); // 找到对应的行号
                    if (row_index >= data_table.Rows.Count || row_index < 0) return;

                    row = data_table.Rows[row_index];

                    row.BeginEdit();
                    // When the index column is shown, it holds the absolute row number
                    // visible_begin + 1 + row_index. For example, visible_begin 20 and row 0 give
                    // "21". The cell is replaced only when its text or brush differs.
                    if (is_has_index) //排序 + 序号状态， 需要设置序列号
                    {
                        if (row[0] != null && row[0] is CellData)
                        {
                            if (!(row[0] as CellData).IsValueNoChanged((visible_begin + 1 + row_index).ToString(), BrushKeys.C2))
                            {
                                row[0] = new CellData((visible_begin + 1 + row_index).ToString(), BrushKeys.C2);
                            }
                        }
                        else
                            row[0] = new CellData((visible_begin + 1 + row_index).ToString(), BrushKeys.C2);
                    }
                    List<Field> pushfields = data.fields;
                    // Regular pushes for option views leave out sensitivity fields, so polled
                    // values aren't overwritten. Only requestOptionArg passes updateOptionArg as
                    // true to let them through.
                    if (is_calloption || is_putoption)
                    {
                        if (!updateOptionArg)
                        {
                            pushfields = pushfields.Where(x => !optionArgFields.Contains(x)).ToList();
                        }
                    }
                    UpdateTableRow(sec, row, data_table.fields, pushfields);

                    row_index++;
                    row.EndEdit();
                }
                // When sorting by a pushed value rather than by code or the zero field, a delayed
                // re-request is scheduled so row order can follow the new values. A failed update
                // also schedules one.
                if (sort_field.Equals(QuoteFields.full_code) || sort_field.Equals(QuoteFields.zero))
                {
                    return;
                }
                DoRequestAgain();

            }
            catch (Exception e)
            {
                Logger.Error("有数据异常" + e.Message);
                DoRequestAgain();
            }
        }

        /// <summary>
        /// Arms the re-request timer only when none is pending, so a stream of pushes yields one
        /// request 8 seconds after the first. The timer instance is kept in _bktimer and reused
        /// after timer_request clears _timer.
        /// </summary>
        private void DoRequestAgain()
        {
            if (_timer == null)
            {
                if (_bktimer == null)
                {
                    _timer = new Timer();
                    _timer.Elapsed += timer_request;
                    _timer.Interval = 8000;
                    _timer.Start();
                    _bktimer = _timer;
                }
                else
                {
                    _timer = _bktimer;
                }
                _timer?.Start();
            }
        }

        /// <summary>
        /// Registers the page callback first and then triggers the today-focus request. The
        /// callback keeps the full list, requests the sorted page that starts at visible_begin and
        /// spans the viewport size, sets the scrollbar maximum from the reply total, and shows that
        /// page.
        /// </summary>
        private void request_today_focus_securites()
        {
            FocusBlockDataSevice.instance.today_done_ui(async (List<Security> e) =>
            {
                _local_securities = e;

                short portview_size = (short)manager.portview_size;
                SortArgs today_sort_args = new SortArgs(visible_begin, portview_size, sort_order_type, sort_field);

                var rr = await DataCenter.RequestSortedSecuritiesV2(e, today_sort_args);
                SortedCollectionReplyData srd = new SortedCollectionReplyData(rr, today_sort_args);

                set__scrollbar_maxvalue(srd.total);
                done_realy_data(srd.securities);

            });
            FocusBlockDataSevice.instance.do_today_focus_request();
        }
        /// <summary>
        /// Same flow as the today-focus loader, using the recent-block callback and request.
        /// </summary>
        private void request_recent_block_securites()
        {
            FocusBlockDataSevice.instance.recent_done_ui(async (List<Security> e) =>
            {
                _local_securities = e;

                short portview_size = (short)manager.portview_size;
                SortArgs today_sort_args = new SortArgs(visible_begin, portview_size, sort_order_type, sort_field);

                var rr = await DataCenter.RequestSortedSecuritiesV2(e, today_sort_args);
                SortedCollectionReplyData srd = new SortedCollectionReplyData(rr, today_sort_args);

                set__scrollbar_maxvalue(srd.total);
                done_realy_data(srd.securities);
            });

            FocusBlockDataSevice.instance.do_recent_focus_request();

        }

        /// <summary>
        /// Sorts the comparison stock list by a value derived with one exchange rate. The rate is
        /// read from the extra security added to the request. If that security or its exchange_rate
        /// is missing or not numeric, nothing is shown.
        /// </summary>
        private async void request_compare_exchange_rate_sort_securites()
        {

            List<Security> all_security = china_hongkong_compare_data.instance.all_security_list;
            List<QuoteField> fields = new List<QuoteField>
            {
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.exchange_rate,
            };
            List<Security> secs = new List<Security>(all_security);
            secs.Add(new Security("USHI", "1A0001"));

            var rs = await DataCenter.RequestRealtimeV2(secs, fields);
            try
            {
                RealtimeReplyData reply = new RealtimeReplyData(rs);
                rs.Reset(); //释放DataResponseV2占用的大部分内存

                var reply_data = reply.data;
                List<Security> stock_security = new List<Security>();
                if (reply_data.TryGetValue(new Security("USHI", "1A0001"), out Dictionary<Field, object> e))
                {
                    if (e.TryGetValue(QuoteFields.exchange_rate, out object v))
                    {
                        // _local_securities points to the same list instance that is filled and
                        // sorted below, so it ends up holding the full sorted list.
                        _local_securities = stock_security;
                        double rt = 0;
                        if (FieldValueExtension.TryValueAsDouble(v, out rt))
                        {
                            stock_security.AddRange(await china_hongkong_compare_data.instance.stock_list);
                            stock_security.Sort(new extrange_list_comparer(rt, reply_data, sort_order_type == SortOrder.ascend));
                            // Shows only the visible page. For example, 50 stocks, visible_begin
                            // 40 and a viewport of 20 take min(50-40, 20) = 10 rows starting at
                            // index 40.
                            done_realy_data(stock_security.GetRange(visible_begin, Math.Max(0, Math.Min(stock_security.Count - visible_begin, (short)manager.portview_size))));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("compare exchange rate sort request failed: " + ex.Message);
            }

        }

        /// <summary>
        /// Runs on the UI thread at Send priority. A null _timer means the request was already
        /// handled, so repeated elapses do nothing. Clearing _timer lets DoRequestAgain arm it
        /// again, and no request is made while repeated key presses are pending.
        /// </summary>
        private void timer_request(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (_timer == null)
                {
                    return;
                }
                _timer.Stop();
                _timer = null;
                if (is_need_request_after_repeat_keydown) return;
                this.request_securites();

            }, System.Windows.Threading.DispatcherPriority.Send);

        }

        private void _requestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                this.requestOptionArg();
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Polls sensitivity values only for option fields currently shown. The cache update is
        /// flagged true for these values, and the result goes to push_ui_cellchanged with
        /// updateOptionArg true so Push_ui writes them.
        /// </summary>
        private async void requestOptionArg()
        {
            if (!IsVisible)
            {
                return;
            }
            if (this.securities == null || this.securities.Count == 0)
            {
                return;
            }
            var showFields = this.fields;
            var requestFields = optionArgFields.Where(item => showFields.Contains(item)).ToList();
            if (requestFields == null || requestFields.Count == 0)
            {
                return;
            }
            SensitiveParameterReplyData srd = new SensitiveParameterReplyData(await DataCenter.RequestOptionArg(securities, requestFields), securities, requestFields);
            var pushdata = srd.data;
            List<CellChangeData> ChangedList = new List<CellChangeData>();
            foreach (var PushChange in pushdata)
            {
                // Only securities still in the list are applied, because the list may have changed
                // while the request was awaited.
                if (securities.Contains(PushChange.Key))
                {
                    CellChangeData change_data = cache.update_single_security_push_data(PushChange.Key, PushChange.Value, true);
                    if (change_data.fields.Count > 0)
                        ChangedList.Add(change_data);
                }
            }
            if (ChangedList.Count > 0)
            {
                this.Dispatcher.Invoke(push_ui_cellchanged, ChangedList, true);
            }
        }

        /// <summary>
        /// Forwards to the local-field updater with its boolean argument set to false. A row_index
        /// of -1 is passed through unchanged.
        /// </summary>
        void update_single_security_data(Security replied_security, Dictionary<Field, object> fields_data, int row_index = -1)
        {
            update_local_field_single_security_data(replied_security, fields_data, false, row_index);
        }

        //检查当前整个列表的第index行的品种是不是和传入的security一致
        private bool check_security_index(Security code, int index)
        {
            if (securities == null)
                return false;
            if (index >= 0 && index < securities.Count)
            {
                if ((securities as List<Security>)[index] == code)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching position, or -1 when the list is null or lacks the security.
        /// Push_ui treats -1 as out of range.
        /// </summary>
        private int find_security_index(Security code)
        {
            if (securities == null)
            {
                return -1;
            }
            return (securities as List<Security>).IndexOf(code);
        }
    }
}
