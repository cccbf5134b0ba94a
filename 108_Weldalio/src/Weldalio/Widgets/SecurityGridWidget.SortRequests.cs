/*
 * Fetches, sorts and pushes the rows of the security grid when a sort needs work on the client or
 * data beyond a plain server sort. The request methods fetch a security list from
 * NewProtocol.DataCenter and sort it locally with a comparer where needed. They cut the page that
 * starts at visible_begin with portview_size rows and hand it to done_realy_data. Push handlers
 * turn subscribed pushes into CellChangeData lists, and Push_ui writes those into data_table rows
 * on the UI thread. DoRequestAgain arms an 8-second timer whose handler clears it and calls
 * request_securites; state shared along this path includes _timer, _bktimer, _local_securities,
 * push_jobs and SubScribe_fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using static Weldalio.Sdk.NewProtocol;

using SortArgs = Weldalio.Core.SortArgs;
using FocusBlockDataSevice = Weldalio.Common.FocusBlockDataSevice;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;
using extrange_list_comparer = Weldalio.Common.extrange_list_comparer;
using hk_ah_list_comparer = Weldalio.Common.hk_ah_list_comparer;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 负责页面，如报价下面的所有页面的证券表格的显示
    /// </summary>
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// Writes each changed security's fields into its data_table row, found by the security's
        /// position in Securities. With updateOptionArg false, call and put option grids drop the
        /// option-argument fields, so only requestOptionArg (which passes true) updates those
        /// cells. The sort timer is armed after a full pass when IsEnableSortTimer is set, and
        /// after any exception regardless of that flag.
        /// </summary>
        private void Push_ui(List<CellChangeData> ChangedList, bool updateOptionArg = false)
        {
            // A null list or a hidden widget leaves the table untouched and does not arm the
            // timer.
            if (ChangedList == null || !IsVisible)
            {
                return;
            }

            try
            {
                foreach (CellChangeData da in ChangedList)
                {
                    var item = da.security;
                    int index = find_security_index(item);
                    // An index of -1 (security not in Securities) or one past the table ends the
                    // whole method, not just this item, so later entries in ChangedList are not
                    // written and the timer is not armed.
                    if (index >= data_table.Rows.Count || index < 0) return;
                    var row = data_table.Rows[index];
                    row.BeginEdit();
                    // The row-number column shows visible_begin + 1 + index; for example,
                    // visible_begin 20 and index 3 give "24". The cell is only replaced when its
                    // text or brush differs, or when it does not yet hold a CellData.
                    if (is_has_index)
                    {
                        if (row[0] != null && row[0] is CellData cellData)
                        {
                            if (!cellData.IsValueNoChanged((visible_begin + 1 + index).ToString(), BrushKeys.C2))
                                row[0] = new CellData((visible_begin + 1 + index).ToString(), BrushKeys.C2);
                        }
                        else
                        {
                            row[0] = new CellData((visible_begin + 1 + index).ToString(), BrushKeys.C2);
                        }

                    }

                    var cellFields = da.fields;
                    if (is_calloption || is_putoption)
                    {
                        if (!updateOptionArg)
                            cellFields = cellFields.Where(x => !optionArgFields.Contains(x)).ToList();
                    }

                    UpdateTableRow(item, row, data_table.Fields, cellFields);
                    index++;

                    row.EndEdit();
                }

                if (IsEnableSortTimer)
                {
                    DoRequestAgain();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("有数据异常" + ex.Message);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(SecurityGridWidget), nameof(Push_ui), "推送数据异常"), ex);
                DoRequestAgain();
            }
        }

        /// <summary>
        /// Arms the re-sort timer only when none is pending (_timer is null). The first call
        /// creates the timer with an 8000 ms interval and attaches timer_request once. Later calls
        /// reuse the instance kept in _bktimer and restart it. timer_request sets _timer back to
        /// null, which lets the next call arm it again.
        /// </summary>
        private void DoRequestAgain()
        {
            if (_timer == null)
            {
                if (_bktimer != null)
                {
                    _timer = _bktimer;
                }
                else
                {
                    //如果上一个计时器没完成，重新开启一个计时器
                    _timer = new System.Timers.Timer();
                    _timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_request);//触发时间间隔
                    _timer.Interval = 8 * 1000;
                    //触发事件
                    _timer.Start();
                    _bktimer = _timer;
                }
                _timer?.Start();

            }
        }

        /// <summary>
        /// Registers a reply callback with FocusBlockDataSevice and then starts its request. The
        /// callback stores the returned list in _local_securities and asks the server to sort it
        /// for the visible page, using visible_begin, portview_size, the current order and
        /// sort_field. It then sizes the scrollbar from the reply's total and shows the page.
        /// </summary>
        private void request_recent_block_securites()
        {
         
            FocusBlockDataSevice.instance.recent_done_ui(async e =>
            {
                _local_securities = e;
                var primary_amount = (short)this.manager.portview_size;

                var today_sort_args = new SortArgs(this.visible_begin, primary_amount,
                    order: this.sort_order_type,
                    sort_by: sort_field);
                var replydata_v2 =
                    new SortedCollectionReplyData(
                        await NewProtocol.DataCenter.RequestSortedSecuritiesV2(e,
                            today_sort_args), today_sort_args);
                this.SetScrollbarMaxvalue(replydata_v2.total);
                this.done_realy_data(replydata_v2.securities);
            });
            FocusBlockDataSevice.instance.do_recent_focus_request();
        }


        /// <summary>
        /// 债券规模/担保价值 排序
        /// </summary>
        async Task<List<Security>> RequestBondsSortSecuritesList()
        {
            // Builds the whole block list sorted locally by sort_field. SortArgs(0, 0) fetches all
            // members ordered by latest. Only sort_field is then requested for each member, and
            // SpecialCalcFieldcomparer sorts them in the current direction using the pushed
            // values. Any failure is logged and gives an empty list.
            try
            {
                var args = new SortArgs(0, 0, SortOrder.desc, QuoteFields.latest);
                var replydata = new RealtimeReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id,
                    args));
                var seclist = replydata.data.Keys.ToList();
                //根据最新值排序后，取code列表
                var codelist = new List<QuoteField>()
                {
                    (sort_field as QuoteField)
                };
                var datalist2 = await NewProtocol.DataCenter.RequestRealtimeV2(seclist, codelist);
                var replydata2 = new RealtimeReplyData(datalist2, seclist, codelist);
                // The raw response is reset only after RealtimeReplyData has read it; pushdata is
                // taken from the parsed reply.
                datalist2.Reset();
                var pushdata = replydata2.data;
                //取到数据后排序，生成一个新的 portview
                seclist.Sort(new SpecialCalcFieldcomparer(pushdata, this.sort_order_type == SortOrder.desc,
                    this.sort_field as QuoteField));
                return seclist;
            }
            catch (Exception ex)
            {
                Logger.Warning("特殊计算字段排序失败" + ex);
            }

            return new List<Security>();

        }


        private async void RequestBondsSpecialCalcSortSecurites()
        {
            try
            {
                var seclist = await RequestBondsSortSecuritesList();

                // The page count is max(0, min(Count - visible_begin, portview_size)). For
                // example, 55 securities, visible_begin 50 and a page of 20 give GetRange(50, 5).
                // Exceptions from the fetch or the cut are logged and leave the grid unchanged.
                done_realy_data(seclist.GetRange(visible_begin, Math.Max(0, Math.Min(seclist.Count - visible_begin, (int)(short)manager.portview_size))));
            }
            catch (Exception ex)
            {
                Logger.Warning("特殊计算字段排序失败" + ex);

            }
        }

        /// <summary>
        /// 中股行业板块排序
        /// </summary>
        async Task<List<Security>> RequestZGIndustrySortSecuritesList(SortArgs args)
        {
            // 端侧排序
            try
            {
                //先按最新值对板块排整体序
                var sort_args = new SortArgs(0, 0, SortOrder.desc, QuoteFields.latest);
                // Fetches every block member ordered by latest and maps them through
                // NewUndirectedGraph to related securities. Those are requested sorted by industry
                // with the caller's args; sort_by is overwritten on the caller's object. Each
                // sorted result is then mapped back to a block member.
                var replydata = new RealtimeReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id,
                    sort_args));
                var seclist = replydata.data.Keys.ToList();
                var blockInfo_secs = NewUndirectedGraph.Instance.Query(seclist);

                // 请求行业信息
                args.sort_by = QuoteFields.industry;
                var replydata_v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestIndustrySortedSecuritiesV2(blockInfo_secs
                , args), args);

                // blockInfo_secs的退市股剔除
                var result_secs = new List<Security>();
                // For each sorted item, the inner loop stops at the first related security that is
                // in the block list and that TryAddWithoutDuplicates reports as added. Each item
                // therefore adds at most one row, and related securities outside the block are
                // dropped.
                foreach (Security item in replydata_v2.securities)
                {
                    foreach (Security security in NewUndirectedGraph.Instance.Query(item))
                    {
                        if (seclist.Contains(security) && result_secs.TryAddWithoutDuplicates(security))
                        {
                            break;
                        }
                    }
                }

                return result_secs;
            }
            catch (Exception ex)
            {
                Logger.Warning("特殊计算字段排序失败" + ex);

            }

            return new List<Security>();
        }

        private async Task RequestBondsSpecialCalcSortSecuritesByZGIndustry()
        {

            {   
                // 端侧排序
                try
                {

                    // The page position and size go to the server request inside
                    // RequestZGIndustrySortSecuritesList. Its result is shown as returned, with no
                    // local GetRange as in the bonds path.
                    var args = new SortArgs(visible_begin, (short)manager.portview_size,
                        order: this.sort_order_type,
                        sort_by: QuoteFields.industry);

                    var result_secs = await RequestZGIndustrySortSecuritesList(args);
                    done_realy_data(result_secs);
                }
                catch (Exception ex)
                {
                    Logger.Warning("特殊计算字段排序失败" + ex);

                }
            }

        }

        private async void request_compare_exchange_rate_sort_securites()
        {
            var seclist = china_hongkong_compare_data.instance.get_all_security_list();
            var codelist = new List<QuoteField>()
            {
                QuoteFields.full_code,
                QuoteFields.latest,
                QuoteFields.exchange_rate
            };
            // The fixed security USHI / 1A0001 is added to the request so that its exchange_rate
            // field can be read from the same reply.
            seclist.Add(new Security("USHI", "1A0001"));
           var  response = await NewProtocol.DataCenter.RequestRealtimeV2(seclist, codelist);
            try
            {
                var replydata2 = new RealtimeReplyData(response);
                response.Reset();
                var pushdata = replydata2.data;
                var stock_security = new List<Security>();
                if (pushdata.TryGetValue(new Security("USHI", "1A0001"), out var exchange_rate_dict))
                {
                    if (exchange_rate_dict.TryGetValue(QuoteFields.exchange_rate, out var price))
                    {
                        // _local_securities refers to the same list that is filled and sorted
                        // below, so it ends up holding the sorted stock list. When the rate is
                        // missing or not numeric, the grid is not updated and _local_securities
                        // stays as this empty list.
                        _local_securities = stock_security;
                        if (price.TryValueAsDouble(out var exchange_rate))
                        {
                            stock_security.AddRange(await china_hongkong_compare_data.instance.get_stock_list());
                            // The stock list from get_stock_list is ordered by
                            // extrange_list_comparer, using the rate and every pushed value. The
                            // visible page is then cut with the same formula as the bonds path.
                            stock_security.Sort(new extrange_list_comparer(exchange_rate, pushdata,
                                this.sort_order_type == SortOrder.desc));
                            done_realy_data(stock_security.GetRange(visible_begin,
                            Math.Max(0, Math.Min(stock_security.Count - visible_begin, (int)(short)manager.portview_size))));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(SecurityGridWidget),
                    Business = nameof(request_compare_exchange_rate_sort_securites)
                }, ex);
            }
        }

        private async void request_compare_hk_sort_securites()
        {
            var seclist = china_hongkong_compare_data.instance.get_all_security_list();
            var codelist = new List<QuoteField>()
            {
                QuoteFields.ah_premium_rate
            };
            var datalist = await NewProtocol.DataCenter.RequestRealtimeV2(seclist, codelist);
            try
            {
                var replydata2 = new RealtimeReplyData(datalist);
                datalist.Reset();
                var pushdata = replydata2.data;

                // Only securities whose reply contains ah_premium_rate are kept.
                // compose_hk_sort_field_data runs on that list and the pushed data before
                // hk_ah_list_comparer sorts it. The page is then cut as in the other local sorts.
                List<Security> stock_security = (from item in pushdata
                                                 where item.Value.ContainsKey(QuoteFields.ah_premium_rate)
                                                 select item.Key).ToList();
                _local_securities = stock_security;

                compose_hk_sort_field_data(stock_security, pushdata);
                //排序
                stock_security.Sort(new hk_ah_list_comparer(pushdata, this.sort_order_type == SortOrder.desc));


                done_realy_data(stock_security.GetRange(visible_begin,
                Math.Max(0, Math.Min(stock_security.Count - visible_begin, (int)(short)manager.portview_size))));
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(SecurityGridWidget),
                    Business = nameof(request_compare_hk_sort_securites)
                }, ex);
            }
        }

        /// <summary>
        /// Stops the current pushes before subscribing. SubScribe_fields is set before the jobs
        /// exist because the push handler reads it to decode every push. Each new job gets the
        /// handler and is kept in push_jobs.
        /// </summary>
        void DoCompareSecuritesSubscribe(List<Security> subscrieCodes, List<QuoteField> subscriefields)
        {
            PushStop();
            SubScribe_fields = subscriefields;
            var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(subscrieCodes, subscriefields);
            foreach (var job in jobs)
            {
                job.Pushed += DoComCompareSecuritesSubscribeHandle;
            }
            push_jobs.AddRange(jobs);
        }



        /// <summary>
        /// The response is parsed and Securities is copied on the push thread. Only the cache
        /// comparison and the table write run on the dispatcher. The extra DoRequestAgain arms the
        /// timer even when Push_ui returns early, for example when the widget is hidden. When
        /// Push_ui has already armed the timer, _timer is set and this call does nothing.
        /// </summary>
        private void DoComCompareSecuritesSubscribeHandle(DataPushJob push_job, DataResponse rsp_v2)
        {
            var changed_info = (rsp_v2 as DataResponseV2).AsPushChanged();
            var secs = Securities.ToList();
            var push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2,
                    SubScribe_fields);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Push_ui(cache.cellchanged_list(secs, push_data));

                if (IsEnableSortTimer)
                {
                    DoRequestAgain();
                }

            }));
        }

        /// <summary>
        /// Runs on the UI thread at Send priority. Clearing _timer lets DoRequestAgain arm a new
        /// one. When sorting by code, name or zero outside the Future board, data is fetched
        /// without client sorting only if a shown field belongs to TelsaTix. With no such field,
        /// nothing is re-requested.
        /// </summary>
        private void timer_request(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A tick that arrives after another tick has already cleared _timer finds it null
                // and is dropped. Each armed timer therefore leads to at most one request.
                if (_timer == null) return;
                _timer.Stop();
                _timer = null;

                if (sort_field.Equals(QuoteFields.full_code) || sort_field.Equals(QuoteFields.zero) ||
                    sort_field.Equals(QuoteFields.security_name))
                {
                    // 远期、地产以及商业查询，查询结果以服务端返回顺序为准，端侧禁止排序
                    if (CurrentGridBoardType.BoardType != GridBoardTypes.Future)
                    {
                        if (Fields.Any(it => FieldExtensions.IsBelongsToTelsaTix(it)))
                        {
                            // After this fetch, control still falls through to the key-repeat
                            // check and request_securites. On the Future board, and for any other
                            // sort field, execution goes straight to that check.
                            GetWebDataNoSort();
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // While is_need_request_after_repeat_keydown is set, the timer has already been
                // cleared, so no new request happens until DoRequestAgain arms it again.
                if (is_need_request_after_repeat_keydown)
                {
                    return;
                }
                request_securites();
            }), DispatcherPriority.Send);

        }

        private void _requestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread only until requestOptionArg reaches its first await
            // or finishes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                requestOptionArg();
            }), DispatcherPriority.Send);
        }

        /// <summary>
        /// Returns early when the widget is hidden, has no securities, or shows none of the
        /// option-argument fields. Otherwise it requests just the shown option fields for all of
        /// Securities. Each security's reply is passed through the cache together with its upper
        /// and lower limits from DataPool. Entries whose change list has fields go to
        /// push_ui_cellchanged with true, so Push_ui lets the option fields through.
        /// </summary>
        private async Task requestOptionArg()
        {
            if (!this.IsVisible)
            {
                return;
            }

            if (Securities == null || !Securities.Any())
                return;

            var showFields = Fields;
            var requestFields = optionArgFields.Where(item => showFields.Contains(item)).ToList();
            if (requestFields == null || !requestFields.Any())
            {
                return;
            }

            var pagedata = new SensitiveParameterReplyData(await NewProtocol.DataCenter.RequestOptionArg(Securities, requestFields), Securities, requestFields);

            var ChangedList = new List<CellChangeData>();

            foreach (var security_data in (Dictionary<Security, Dictionary<Field, object>>)pagedata.data)
            {
                if (Securities.Contains(security_data.Key))
                {
                    // For these markets a realtime request for ListFields is made first. Its reply
                    // object is not kept here, and upperlim and lowerlim are then read from
                    // DataPool.
                    if (security_data.Key.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
                    {
                        new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security_data.Key }, ListFields), ListFields);
                    }

                    var upperlim = DataPool.GetDoubleValue(security_data.Key, QuoteFields.upperlim);
                    var lowerlim = DataPool.GetDoubleValue(security_data.Key, QuoteFields.lowerlim);
                    var match_change_data = cache.update_single_security_push_data(security_data.Key, security_data.Value, upperlim, lowerlim, true);
                    if (match_change_data.fields.Count > 0)
                    {
                        ChangedList.Add(match_change_data);
                    }

                }

            }


            if (ChangedList.Count > 0)
            {
                this.Dispatcher.Invoke(this.push_ui_cellchanged, ChangedList, true);
            }
        }

        /// <summary>
        /// Starts update_local_field_single_security_data with false and discards the returned
        /// task, so this caller does not wait for it.
        /// </summary>
        void update_single_security_data(Security replied_security, Dictionary<Weldalio.Core.Field, object> fields_data)
        {
            _ = update_local_field_single_security_data(replied_security, fields_data, false);
        }

        /// <summary>
        /// Uses a linear IndexOf over Securities, matching by Security equality. Returns -1 when
        /// Securities is null or the security is absent, which makes Push_ui stop.
        /// </summary>
        private int find_security_index(Security code)
        {
            if (Securities != null)
            {
                return (Securities as List<Security>).IndexOf(code);
            }
            else
            {
                return -1;
            }
        }

    }

}
