/*
 * Keeps the security grid's cells current from live data. Subscription pushes are merged into a
 * cache, queued under a lock, and drained onto the UI thread by a single background dispatch that
 * rewrites rows of the bound DataTable. Special lists (focus blocks, the jgc list and the
 * exchange-rate comparison list) are fetched one sorted page at a time and handed to
 * done_realy_data, with the scrollbar maximum set from the reply total. When a push lands while
 * the grid is sorted by a data field, an 8-second timer calls request_securites again on the
 * dispatcher. The code also drives a remote custom index table over HTTP and rewrites Iwencai
 * column headers. Rows are located by a security's position in the securities list, so that list
 * and the rows of data_table must stay in the same order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Timers;
using System.Windows.Input;
using System.Web;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.UI;

using Weldalio.Sdk;

using Battlefield.Engine;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;

using Weldalio.Nano;
using Weldalio.Widgets;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Runs off the UI thread for each subscription push. The payload is ignored unless at
        /// least one changed security is still in the current securities list. Each security's
        /// fields are merged into the cache, and only entries that report changed fields are
        /// queued.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            Dictionary<Security, List<QuoteField>> push_data=(rsp_v2 as DataResponseV2).AsPushChanged ();
            // A snapshot is taken so the Contains checks below do not run against a collection
            // that another thread may be replacing.
            var securities_list = securities.ToList();
            if (push_data.Keys.ToList().Where(se => securities_list.Contains(se)).Any())
            {
                // Reparses the full response into one dictionary per security, limited to
                // SubScribe_fields; each dictionary carries its security under
                // QuoteFields.full_code.
                var changed_list = new GenericSubscribePushData((rsp_v2 as DataResponseV2), SubScribe_fields);
                foreach (var data_dic in changed_list.data)
                {
                    var reply_security = (Security)data_dic[QuoteFields.full_code];
                    // The final false is the same flag requestOptionArg passes as true, so pushes
                    // and option-argument replies reach the cache through separate paths.
                    var change_data = cache.update_single_security_push_data(reply_security, data_dic, false);
                    if (change_data.fields.Count > 0)
                    {
                        AddPushChangeData(change_data);
                    }
                }
                if (GetPushChangeDataCount() > 0)
                {
                    // Coalesces UI work. A new background dispatch is queued only when none is
                    // still pending. A pending dispatch has not yet drained the list, so it will
                    // also pick up the changes just added.
                    if ((PushUIOperation == null) || (PushUIOperation.Status != System.Windows.Threading.DispatcherOperationStatus.Pending))
                    {
                        PushUIOperation = base.Dispatcher.InvokeAsync(() =>
                        {
                            // Swaps out the whole queue at once, so changes that arrive after this
                            // point go to the fresh list and wait for the next dispatch.
                            var pending_list = PeekAllPushChangeData();
                            if (push_ui_cellchanged!=null)
                                push_ui_cellchanged(pending_list, false);
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the caller the current list and installs an empty one under the same lock that
        /// AddPushChangeData uses. The caller then owns the returned list, and no add can be lost
        /// between the read and the reset.
        /// </summary>
        List<CellChangeData> PeekAllPushChangeData()
        {
            lock (this)
            {
                var list = PushUIChangedList;
                PushUIChangedList = new List<CellChangeData>();
                return list;
            }
        }

        /// <summary>
        /// Read under the lock because AddPushChangeData and PeekAllPushChangeData may run on other
        /// threads.
        /// </summary>
        int GetPushChangeDataCount()
        {
            lock (this)
            {
                return PushUIChangedList.Count;
            }
        }

        void AddPushChangeData(CellChangeData change_data)
        {
            lock (this)
            {
                PushUIChangedList.Add(change_data);
            }
        }

        /// <summary>
        /// Sends every current security to the remote custom index table using CreateUrl. Action is
        /// "create" or "change", as called from GetRisePercentage. The response text is not
        /// inspected. In hg function mode the method then queries the rise percentage without
        /// forcing it.
        /// </summary>
        public async void ActionSecuritiesToCustomTable(string Action)
        {
            string useer_id = Weldalio.Sdk.NewProtocol.CurrentToken.Passport.PassportValueDictionary["userid"];
            string indexId = indexid;
            Dictionary<string, List<string>> list = new Dictionary<string, List<string>>();
            if (_securities == null)
            {
                return;
            }
            // Groups codes by market while keeping the order in which markets first appear.
            foreach (var one in _securities)
            {
                string market = one.Market.ToString();

                if (!list.ContainsKey(market))
                {
                    list.Add(market, new List<string>());
                }


                list[market].Add(one.Code.ToString());
            }

            // Builds "market(code,code);market(code)". For example, codes 1 and 2 in market A and
            // code 3 in market B give "A(1,2);B(3)".
            string marketCodes = string.Empty;
            foreach (var one in list)
            {
                string codes = string.Empty;


                foreach (var one1 in one.Value)
                {
                    if (!string.IsNullOrEmpty(codes))
                    {
                        codes += ",";
                    }

                    codes += one1;
                }


                if (!string.IsNullOrEmpty(marketCodes))
                {
                    marketCodes += ";";
                }

                marketCodes += string.Format("{0}({1})", one.Key, codes);

            }
            string queryResult = await Globals.HttpGetStringAsync(string.Format(CreateUrl, useer_id, indexId, marketCodes, Action));
            if (!isHasCreateTable)
            {
                isHasCreateTable = true;
            }
            if (weldalio_func == weldalio_function.hg)
            {
                GetRisePercentage(false);
            }
        }

        /// <summary>
        /// Queries fields "1,6,10" for the current index through QueryUrl. ++tempid gives each
        /// request a different URL. Force skips the empty-securities guard. The first successful
        /// reply only creates or updates the remote table, and later replies compute the rise
        /// ratio.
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

            string useer_id = Weldalio.Sdk.NewProtocol.CurrentToken.UserId;

            if (string.IsNullOrEmpty(useer_id))
            {
                return;
            }

            string indexId = indexid;

            // A null result, for example from a failed request, ends the call with no handler
            // update.
            string queryResult = await Globals.HttpGetStringAsync(string.Format(QueryUrl, useer_id, indexId, "1,6,10", ++tempid));

            if (queryResult == null)
            {
                return;
            }
            if (!isHasCheckTable)
            {
                // An empty first reply reports the sentinel -99999 to listeners, then falls
                // through to the create or change branch below.
                if (queryResult.Trim().Equals("") && UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length > 0)
                {
                    UpdateAvgHandle(-99999);
                }
                // The first reply only decides between creating the remote table (when the text
                // says the index is not found) and updating it. ActionSecuritiesToCustomTable
                // later calls back here in hg mode, and by then isHasCheckTable is already true.
                if (queryResult.Contains("ud-index not found"))
                {
                    ActionSecuritiesToCustomTable("create");
                    isHasCheckTable = true;
                    return;
                }
                else
                {
                    ActionSecuritiesToCustomTable("change");
                    isHasCheckTable = true;
                    isHasCreateTable = true;
                    return;
                }
                

            }
            // Expects a header line of field ids and a value line in the same column order. Values
            // are matched to ids by position, so "6" fills prev_close and "10" fills open_home.
            string[] lines = queryResult.Split(new char[] { '\n' });
            if (lines.Length > 1)
            {

                string[] indexs = lines[0].Split(new char[] { ',' });
                string[] values = lines[1].Split(new char[] { ',' });

                double open_home = 0;
                double prev_close = 0;
                int startIndex = 0;
                foreach (var indexValue in indexs)
                {
                    if (indexValue == "6")
                    {
                        double.TryParse(values[startIndex], out prev_close);
                    }
                    else if (indexValue == "10")
                    {
                        double.TryParse(values[startIndex], out open_home);
                    }

                    startIndex++;
                }

                if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length > 0)
                {
                    // Reports (open_home - prev_close) / prev_close. For example, prev_close 10
                    // and open_home 10.5 give 0.05. If prev_close is zero or negative, or either
                    // value is NaN, -99999 is reported instead. A value that fails to parse stays
                    // at 0, so a zero prev_close also takes the sentinel path.
                    if (double.IsNaN(open_home) || double.IsNaN(prev_close) || prev_close <= 0)
                    {
                        UpdateAvgHandle(-99999);
                    }
                    else
                    {
                        UpdateAvgHandle((open_home - prev_close) / prev_close);
                    }
                }

            }
        }

        /// <summary>
        /// Applies queued cell changes on the UI thread and does nothing while the widget is
        /// hidden. updateOptionArg is passed through to UpdateTableRow and is true for
        /// option-argument refreshes. The loop stops at the first change whose security has no row.
        /// </summary>
        void Push_ui(List<CellChangeData> ChangedList, bool updateOptionArg = false)
        {
            if (ChangedList == null || !this.IsVisible)
            {
                return;
            }
            try
            {
                foreach (var change_data in ChangedList)
                {
                    var one = change_data.security;
                    var sid = find_security_index(one);
                    if (sid >= data_table.Rows.Count || sid < 0)
                    {
                        return;
                    }
                    DataRow r = data_table.Rows[sid];
                    r.BeginEdit();

                    // The first column holds the 1-based row number within the whole list. For
                    // example, with visible_begin 20 and sid 0 it shows "21". The cell is rebuilt
                    // only when its text or brush differs, which avoids needless cell replacement.
                    if (is_has_index)
                    {
                        if (r[0] != null && r[0] is CellData)
                        {
                            if (!(r[0] as CellData).IsValueNoChanged((visible_begin + 1 + sid).ToString(), BrushKeys.Text))
                            {
                                r[0] = new CellData((visible_begin + 1 + sid).ToString(), BrushKeys.Text);
                            }
                        }
                        else
                        {
                            r[0] = new CellData((visible_begin + 1 + sid).ToString(), BrushKeys.Text);
                        }

                    }

                    UpdateTableRow(one, r, data_table.fields, change_data.fields, updateOptionArg);
                    sid++;
                    r.EndEdit();
                }
                // When the grid is sorted by code or by the zero field, pushed values are not
                // re-requested. Any other sort field schedules a delayed full request.
                if (sort_field.Equals(QuoteFields.full_code) || sort_field.Equals(QuoteFields.zero))
                {
                    return;
                }
                DoRequestAgain();
            }
            catch (Exception ex)
            {
                // An exception is logged and still schedules the delayed request, so the rows are
                // reloaded after a failed update.
                Logger.Error(string.Format("有数据异常{0}", ex.Message), true);
                DoRequestAgain();
            }

        }

        /// <summary>
        /// Schedules one call to request_securites 8 seconds from now. While _timer is set, a
        /// request is already scheduled, so further calls do nothing. The first call creates the
        /// timer and keeps it in _bktimer, and later calls restart that same instance.
        /// </summary>
        private void DoRequestAgain()
        {

            if (_timer == null)
            {
                if (_bktimer == null)
                {
                    _timer = new System.Timers.Timer();
                    _timer.Elapsed += new ElapsedEventHandler(timer_request);
                    _timer.Interval = TimeSpan.FromSeconds(8).TotalMilliseconds;
                    _timer.Start();
                    _bktimer = _timer;
                }
                else
                {
                    _timer = _bktimer;
                }

                if (_timer != null)
                {
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Asks the data center to sort the given securities and return only the visible page. The
        /// page starts at visible_begin and holds the portview size, using the current sort order
        /// and field. The reply total sets the scrollbar range, and the page securities go to
        /// done_realy_data.
        /// </summary>
        async void do_jgc_secuities(List<Security> jgc_securities)
        {
            var compare_style_size = (short)manager.portview_size;

            var today_sort_args = new SortArgs(visible_begin, compare_style_size, sort_order_type, sort_field);
            var today_reply = new SortedCollectionReplyData(await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, jgc_securities, today_sort_args), today_sort_args);
            set__scrollbar_maxvalue(today_reply.total);
            done_realy_data(today_reply.securities);
        }

        /// <summary>
        /// Returns when the portview size is negative. If the shared jgc service has no list yet,
        /// it starts that request and registers a callback that shows the list only while visible
        /// and then stores it as _local_securities. Otherwise the cached list is shown at once.
        /// </summary>
        void request_jgc_securites()
        {
            var compare_style_size = (short)manager.portview_size;
            if (compare_style_size < 0)
            {
                return;
            }

            if (jgc_data_sevice.instance.is_empty())
            {
                jgc_data_sevice.instance.do_jgc_request();
                jgc_data_sevice.instance.jgc_securities_done_ui((e =>
                {
                    if (!this.IsVisible)
                    {
                        return;
                    }
                    do_jgc_secuities(e);
                    this._local_securities = e;
                }));
            }
            else
            {
                do_jgc_secuities(jgc_data_sevice.instance.securities);
            }
        }

        /// <summary>
        /// The callback is registered before the request is issued, so the reply is handled by this
        /// widget's closure. The page request uses visible_begin and sort settings as they are when
        /// the reply arrives.
        /// </summary>
        void request_today_focus_securites()
        {
            FocusBlockDataSevice.instance.today_done_ui(async e =>
            {
                this._local_securities = e;

                var compare_style_size = (short)manager.portview_size;
                var today_sort_args = new SortArgs(visible_begin, compare_style_size, sort_order_type, sort_field);
                var today_reply = new SortedCollectionReplyData(await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, e, today_sort_args), today_sort_args);
                set__scrollbar_maxvalue(today_reply.total);
                done_realy_data(today_reply.securities);
            });
            FocusBlockDataSevice.instance.do_today_focus_request();

        }
        /// <summary>
        /// Works the same as request_today_focus_securites, but for the recent-block list of the
        /// same service.
        /// </summary>
        void request_recent_block_securites()
        {
            FocusBlockDataSevice.instance.recent_done_ui(async e =>
            {
                this._local_securities = e;

                var compare_style_size = (short)manager.portview_size;
                var today_sort_args = new SortArgs(visible_begin, compare_style_size, sort_order_type, sort_field);
                var today_reply = new SortedCollectionReplyData(await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, e, today_sort_args), today_sort_args);
                set__scrollbar_maxvalue(today_reply.total);
                done_realy_data(today_reply.securities);
            });
            FocusBlockDataSevice.instance.do_recent_focus_request();

        }

        /// <summary>
        /// Sorts the exchange-rate comparison list on the client instead of through the data
        /// center. It requests latest and exchange_rate for every listed security plus one fixed
        /// extra security, whose exchange_rate supplies the conversion rate for the comparer.
        /// </summary>
        async void request_compare_exchange_rate_sort_securites()
        {
            var code_list = china_hongkong_compare_data.instance.all_security_list;

            var exchange_fields = new List<QuoteField>();
            exchange_fields.Add(QuoteFields.full_code);
            exchange_fields.Add(QuoteFields.latest);
            exchange_fields.Add(QuoteFields.exchange_rate);

            // The fixed security is added to the list taken from the shared compare-data instance
            // before the request.
            code_list.Add(new Security("USHI", "1A0001"));

            var result = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, code_list, exchange_fields);

            try
            {

                var real_time_reply = new RealtimeReplyData(result);
                // The reply is reset after RealtimeReplyData has read it. Only the parsed
                // dictionary is used afterwards.
                result.Reset();

                var reply_data = real_time_reply.data;
                List<Security> stock_security = new List<Security>();

                object exchange_value;
                Dictionary<Field, Object> code_value;
                // Nothing is shown unless the fixed security's reply contains an exchange_rate.
                if (reply_data.TryGetValue(new Security("USHI", "1A0001"), out code_value) && code_value.TryGetValue(QuoteFields.exchange_rate, out exchange_value))
                {
                    // Assigned before the list is filled, so _local_securities ends up referring
                    // to the same list that is filled and sorted below.
                    _local_securities = stock_security;

                    double rt = 0;
                    if (exchange_value.TryValueAsDouble(out rt))
                    {
                        stock_security.AddRange(await china_hongkong_compare_data.instance.stock_list);

                        // Ascending when sort_order_type is Asec. The comparer gets the rate and
                        // all replied values, so ordering uses the converted prices.
                        stock_security.Sort(new extrange_list_comparer(rt, reply_data, sort_order_type ==  SortOrder.Asec));
                        // Takes the visible page. For example, with 50 securities, visible_begin
                        // 40 and a portview of 20, the count is min(10, 20) = 10, so items 40 to
                        // 49 are shown. If visible_begin is past the end, GetRange throws and the
                        // catch below ends the method.
                        done_realy_data(stock_security.GetRange(visible_begin, Math.Max(0, Math.Min(stock_security.Count - visible_begin, (short)manager.portview_size))));
                    }
                }

            }
            catch (Exception ex)
            {
                return;
            }


        }

        /// <summary>
        /// Fires on a timer thread and runs synchronously at Send priority on the UI thread. The
        /// timer is stopped and _timer cleared, so the next DoRequestAgain can schedule again. No
        /// request is made while is_need_request_after_repeat_keydown is set.
        /// </summary>
        void timer_request(object sender, ElapsedEventArgs e)
        {
            base.Dispatcher.Invoke(() =>
            {
                // A null _timer means this tick was already handled, so nothing is requested
                // twice.
                if (_timer == null)
                {
                    return;
                }
                _timer.Stop();
                _timer = null;
                if (is_need_request_after_repeat_keydown)
                {
                    return;
                }
                request_securites();
            }, System.Windows.Threading.DispatcherPriority.Send);

        }

        void _requestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            base.Dispatcher.Invoke(() =>
            {
                requestOptionArg();
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Refreshes option sensitivity fields. Only fields that are both in optionArgFields and
        /// currently displayed are requested. Nothing happens when the widget is hidden, has no
        /// securities, or shows none of those fields.
        /// </summary>
        private async void requestOptionArg()
        {
            if (!this.IsVisible)
            {
                return;
            }
            if (securities == null || securities.Count == 0)
            {
                return;
            }
            var showFields = fields;
            var requestFields = optionArgFields.Where(item => showFields.Contains(item)).ToList();
            if (requestFields == null || requestFields.Count == 0)
            {
                return;
            }
            var reply = new SensitiveParameterReplyData(await Weldalio.Core.DataCenterExtension.RequestOptionArg(Weldalio.Sdk.NewProtocol.DataCenter, securities, requestFields), securities, requestFields);
            var changedList = new List<CellChangeData>();
            foreach (var kvp in reply.data)
            {
                // Replies for securities no longer in the list are dropped, because they would
                // have no row.
                if (securities.Contains(kvp.Key))
                {
                    var change_data = cache.update_single_security_push_data(kvp.Key, kvp.Value, true);
                    if (change_data.fields.Count > 0)
                    {
                        changedList.Add(change_data);
                    }
                }
            }
            if (changedList.Count > 0)
            {
                // Applied synchronously with updateOptionArg true, unlike pushes, which are
                // coalesced into a background dispatch.
                this.Dispatcher.Invoke(push_ui_cellchanged, changedList, true);
            }
        }

        void update_single_security_data(Security replied_security, Dictionary<Field, Object> fields_data)
        {
            update_local_field_single_security_data(replied_security, fields_data, false);
        }

        /// <summary>
        /// Returns -1 when the security is not in the list. Callers treat that and any index beyond
        /// the table's rows as "no row".
        /// </summary>
        int find_security_index(Security code)
        {
            return (securities as List<Security>).IndexOf(code);
        }

        /// <summary>
        /// Writes one security's values into its row. Each field is matched to a column through the
        /// Field stored in the Tag of that column's header. The text and brush come from the
        /// column's format and color settings in head_list. With is_push true, the row-number cell
        /// is left alone and empty values are skipped, so a blank push does not clear a cell.
        /// </summary>
        void update_local_field_single_security_data(Security replied_security, Dictionary<Field, Object> fields_data, bool is_push)
        {
            int sid = find_security_index(replied_security);

            if (sid < 0 || sid >= data_table.Rows.Count)
            {
                return;
            }
            DataRow r = data_table.Rows[sid];
            r.BeginEdit();
            if (is_has_index && !is_push)
            {
                if (head_list.Length > 0)
                {
                    r[0] = new CellData((visible_begin + 1 + sid).ToString(), BrushKeys.Text);
                }
            }

            // Keeps the name label cached for this row pointing at the security now shown in it.
            if (SecurityNameLabelsDic.Keys.Contains(sid))
            {
                SecurityNameLabelsDic[sid].security = replied_security;
            }

            foreach (var field_value in fields_data)
            {
                Field data_field = field_value.Key;

                int column_index = -1;
                foreach (var index_column in _column_index)
                {
                    Field column_field = (index_column.Value.Header as DataGridColumnHeader).Tag as Field;

                    if (column_field.Equals(data_field))
                    {
                        column_index = index_column.Key;
                        // For an Iwencai field, the incoming field object is kept because it
                        // carries its own attributes. Any other field is replaced by the column's
                        // instance before conversion.
                        if (data_field is IwencaiField)
                        {
                            break;
                        }
                        data_field = column_field;
                        break;
                    }
                }

                if (column_index >= 0)
                {
                    // Uses head_list[0]'s format and color when the column index is beyond
                    // head_list.
                    var temp_head_list = head_list[0];
                    if (column_index <= head_list.Length - 1)
                    {
                        temp_head_list = head_list[column_index];
                    }
                    if (!is_push || !string.IsNullOrEmpty(field_value.Value.ToString()))
                    {
                        if (column_index < r.Table.Columns.Count)
                        {
                            var cell_data = new CellData(FieldTextConverter.Convert(replied_security, data_field, fields_data, temp_head_list.m_format), FieldColorKeyCoverter.Convert(replied_security, data_field, fields_data, temp_head_list.m_color));
                            r[column_index] = cell_data;

                            // In the AI similarity block, the row's radio button mirrors the
                            // overlap flag: "True" checks it and any other text clears it.
                            // is_mouse_click_checked is cleared before each programmatic change to
                            // IsChecked.
                            if (_block == Blocks.ai_similiarty_type && data_field.FieldID == QuoteFields.AISimiliartyIsOverlap.FieldID)
                            {
                                if (cell_data.value == "True")
                                {
                                    if (list_radio.Count > index)
                                    {
                                        if (list_radio[sid].IsChecked == false)
                                        {
                                            is_mouse_click_checked = false;
                                            list_radio[sid].IsChecked = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (list_radio.Count > index)
                                    {
                                        if (list_radio[sid].IsChecked == true)
                                        {
                                            is_mouse_click_checked = false;
                                            list_radio[sid].IsChecked = false;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            r.EndEdit();
        }

        /// <summary>
        /// Copies the type of the incoming Iwencai field onto the matching header key and returns
        /// true at the first match. If nothing matches, it returns false, and an exception during
        /// the copy also leaves false.
        /// </summary>
        bool update_Iwencai_type(IwencaiField update_field)
        {
            bool b = false;
            foreach (var iw in Iwencai_update_headers)
            {
                var data_field = iw.Key;
                if (data_field.Equals(update_field))
                {
                    try
                    {
                        data_field.type = update_field.type;
                        b = true;
                        break;
                    }
                    catch (Exception ex)
                    { }
                }
            }

            return b;
        }

        /// <summary>
        /// Replaces the bracketed timestamp in a matching Iwencai header's display name with the
        /// new one, then updates the header text and tooltip. The name before the first '[' is
        /// escaped for parentheses and followed by \[(.+)\]. For example, "Vol(x)[old]" gives the
        /// pattern Vol\(x\)\[(.+)\], and "old" is replaced. A '[' at position 0 is not trimmed.
        /// </summary>
        bool update_Iwencai_header(IwencaiField update_field)
        {
            bool b = false;
            foreach (var iw in Iwencai_update_headers)
            {
                var data_field = iw.Key;
                if (data_field.Equals(update_field))
                {
                    try
                    {
                        var old_name = data_field.GetFieldDisplayName();

                        var timestamp_old = iw.Key.show_name;
                        int start_index = timestamp_old.IndexOf('[');
                        if (start_index > 0)
                        {
                            timestamp_old = timestamp_old.Substring(0, start_index);
                        }
                        timestamp_old = timestamp_old.Replace("(", "\\(");
                        timestamp_old = timestamp_old.Replace(")", "\\)");
                        var timestamp_r = timestamp_old + "\\[(.+)\\]";

                        var match_r = System.Text.RegularExpressions.Regex.Match(old_name, timestamp_r);
                        if (match_r.Success)
                        {
                            // Replace changes every occurrence of the captured text in the name,
                            // not only the one inside the brackets.
                            old_name = old_name.Replace(match_r.Groups[1].Value, update_field.timestamp);
                            data_field.DisplayName = old_name;
                            iw.Key.timestamp = update_field.timestamp;
                            iw.Value.Text = old_name;
                            var headr = iw.Value.get_nearest_parent_with_type<DataGridColumnHeader>();
                            // The tooltip is updated only when one is already set.
                            if (headr != null && headr.ToolTip != null)
                            {
                                headr.ToolTip = old_name;
                            }
                            b = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            }

            return b;
        }

        /// <summary>
        /// Writes a full reply under thisLock and then updates the block id from the selected row.
        /// Rows from reply_data.Count onward are assumed to be left over from an earlier, longer
        /// page and are blanked. For example, a 15-security reply on a 20-row grid clears rows 15
        /// to 19.
        /// </summary>
        void update_multiple_security_data(Dictionary<Security, Dictionary<Field, Object>> reply_data)
        {
            lock (this.thisLock)
            {
                foreach (var code_value in reply_data)
                {
                    update_single_security_data(code_value.Key, code_value.Value);
                }

                GetSecurityNameSetBlockId(reply_data);
            }


            for (int i = reply_data.Count; i < data_grid.Items.Count; i++)
            {
                // The bell in a blanked row is reset to BadSecurity so that it no longer refers to
                // an old security.
                var cell = data_grid.GetCell(i, Bell_ColumIndex);
                if (cell != null)
                {
                    var last_bell = cell.find_visual_children<AnimatableBell>().ToList();
                    if (last_bell.Count > 0)
                    {
                        last_bell.First().security = Security.BadSecurity;
                    }
                }
                var dataRow = data_table.Rows[i];

                for (var j = 0; j < data_table.Columns.Count; j++)
                {
                    var cellData = dataRow[j] as CellData;
                    // Cells that are already empty are skipped, so an unchanged row is not
                    // rewritten.
                    if (cellData == null || string.IsNullOrEmpty(cellData.ToString())) continue;
                    dataRow[j] = new CellData(string.Empty, BrushKeys.DataPlain);
                }
            }
        }


        /// <summary>
        /// Applies only to the dp_fx_bk block and to futures-stock linking, and only when a row is
        /// selected. It reads the selected security's name from the reply: security_name for
        /// dp_fx_bk, or AGGLZT when linking. That name goes to SetBlockIDToGrid. When linking and
        /// AGGLZT is absent, an empty name is passed.
        /// </summary>
        void GetSecurityNameSetBlockId(Dictionary<Security, Dictionary<Field, Object>> reply_data)
        {
            if (_block == Blocks.dp_fx_bk || is_futures_stock_link)
            {
                var dataRowIndex = data_grid.SelectedIndex;
                if (dataRowIndex < 0) return;
                var securityList = _securities as List<Security>;
                var SecurityName = string.Empty;
                if (_block == Blocks.dp_fx_bk)
                {
                    SecurityName = reply_data[securityList[dataRowIndex]][QuoteFields.security_name].ValueAsString(); ;
                }
                else if (is_futures_stock_link)
                {
                    var dicData = reply_data[securityList[dataRowIndex]];
                    if (dicData.ContainsKey(QuoteFields.AGGLZT))
                    {
                        SecurityName = dicData[QuoteFields.AGGLZT].ValueAsString(); ;
                    }
                }
                SetBlockIDToGrid(SecurityName);
            }
        }

        /// <summary>
        /// Handles replies that come as a list of field dictionaries. Each security is rebuilt from
        /// its full_code text and written in push mode, so empty values are skipped. Any exception
        /// ends the loop silently, and entries after the failing one are not written.
        /// </summary>
        void update_multiple_security_data(List<Dictionary<Field, Object>> reply_data)
        {
            lock (this.thisLock)
            {
                try
                {
                    foreach (var reply in reply_data)
                    {
                        var replied_security = Security.FromString(reply[QuoteFields.full_code].ValueAsString());
                        update_local_field_single_security_data(replied_security, reply, true);
                    }

                }
                catch
                {                   
                }
            }

        }
    }

}
