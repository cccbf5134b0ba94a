/*
 * Works out which securities fill the grid's visible page and writes their field values into
 * data_table cells. The lists come from several places: positions, limit-up sorting, related
 * securities, a remote query service, or a ZRZT status filter. They are sorted locally or through
 * the data center, and most paths end in handle_security_list_request, which sets the header,
 * count text and scrollbar before handing the page to done_realy_data. Paging is shared state:
 * visible_begin is the first visible row, and sort_field and sort_order_type choose the order.
 * Each cell is found by matching a reply field against the Field stored in a column header's Tag
 * in _column_index, and the CellData is built with that column's format and color. Fields for
 * which IsBelongsToTelsaTix is true are fetched on a separate web path: their cells are cleared
 * and then rewritten.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Context;
using Microsoft.Scripting;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Plugin;
using Weldalio.Core.Protocols;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;

using Weldalio.UI;
using Weldalio.Context.Interface.MCP;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using SortArgs = Weldalio.Core.SortArgs;

using FieldValueColor = Weldalio.Table.BaseModel.FieldValueColor;
using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        /// <summary>
        /// Selects function-specific behaviour. When it equals _market_heat_index,
        /// handle_security_list_request also refreshes rise percentages and checks hot security
        /// names.
        /// </summary>
        public weldalio_function weldalio_func { get; set; }
        /// <summary>
        /// Shows one page starting at visible_begin. For example, with visible_begin 40, 50
        /// securities and 20 visible rows, Min(50 - 40, 20) = 10, so rows 40 to 49 are passed to
        /// done_realy_data. Always returns true once the page has been handed over.
        /// </summary>
        async public Task<bool> SecuritiesSortByFieldV3(List<Security> securities, int visible_row_count)
        {
            // When the limit-up sort yields nothing, the rows come from the caller's order. Both
            // branches size the scrollbar and clamp the page by the input list's count, not by
            // limitUpSorted.Count.
            var limitUpSorted = await GetFullLimitUpSortSecurity(securities);
            if (limitUpSorted.Count != 0)
            {
                SetScrollbarMaxvalue(securities.Count);
                done_realy_data(limitUpSorted.GetRange(visible_begin, Math.Min(securities.Count - visible_begin, visible_row_count)));
            }
            else
            {
                SetScrollbarMaxvalue(securities.Count);
                done_realy_data(securities.GetRange(visible_begin, Math.Min(securities.Count - visible_begin, visible_row_count)));
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the visible rows from one realtime reply holding several securities. Row n of
        /// data_table pairs with the n-th entry of Securities, so both must list the same order.
        /// </summary>
        public void UpdateLocalDataMultiSecurityToDataTable(RealtimeReplyData realtimeReplyData)
        {
            // The cache is cleared first so that only this reply's values are merged into it for
            // the rows below.
            cache.Clear();
            // Invoke runs synchronously on the UI thread, so the table is fully rewritten before
            // this method returns.
            Dispatcher.Invoke(() =>
            {
                this.empty_security_grid();
                var row_index = 0;
                foreach (var security in this.Securities)
                {
                    // Returning from the lambda stops the whole loop when there are more
                    // securities than table rows, so the extra securities are ignored.
                    if (row_index >= this.data_table.Rows.Count) return;
                    DataRow data_row = this.data_table.Rows[row_index];

                    data_row.BeginEdit();
                    
                    // Column 0 holds the 1-based position in the full list. For example,
                    // visible_begin 40 and row_index 0 give "41". The cell is only replaced when
                    // its text or brush differs.
                    if (this.is_has_index)        // add index with header
                    {
                        if (data_row[0] != null && data_row[0] is CellData)
                        {
                            if (!(data_row[0] as CellData).IsValueNoChanged((this.visible_begin + 1 + row_index).ToString(), BrushKeys.C2))
                                data_row[0] = new CellData((this.visible_begin + 1 + row_index).ToString(), BrushKeys.C2);
                        }
                        else data_row[0] = new CellData((this.visible_begin + 1 + row_index).ToString(), BrushKeys.C2);
                    }
                    // Every security in Securities must be a key in the reply's dictionary,
                    // because the dictionary indexer throws for a missing key.
                    cache.update_single_security_data(security, ((Dictionary<Security, Dictionary<Field, object>>)realtimeReplyData.data)[security]);


                    UpdateLocalDataSingleSecurityToDataTable(security, ((Dictionary<Security, Dictionary<Field,object>>)realtimeReplyData.data)[security], row_index);
                    // After the direct cell writes, the cache also applies its merged data to the
                    // row, with the current field list passed as both field arguments.
                    cache.UpdateTableRow(security, data_row, data_table.Fields.ToList(), data_table.Fields.ToList(), false);
                    data_row.EndEdit();
                    row_index += 1;
                }
            });
        }

        /// <summary>
        /// Writes one security's reply fields into the given row. Each field is matched to a column
        /// by comparing it with the Field in each column header's Tag using Equals.
        /// </summary>
        public void UpdateLocalDataSingleSecurityToDataTable(Security replied_security, Dictionary<Field, object> fields_data, int rowIndex)
        {
            var data_row = this.data_table.Rows[rowIndex];

            data_row.BeginEdit();
            foreach(var item in fields_data)
            {
                Field _field = item.Key;
                var col_index = -1;
                foreach(var index_and_column in this._column_index)
                {
                    var field = (index_and_column.Value.Header as DataGridColumnHeader).Tag as Field;
                    if (field.Equals(_field))
                    {
                        col_index = index_and_column.Key;
                        // Keeps the column's own Field instance, so conversion below uses the
                        // header's field object rather than the reply key.
                        _field = field;
                        break;
                    }
                }
                if (col_index >= 0)
                {
                    // The column definition falls back to head_list[0] when the column index lies
                    // beyond head_list.
                    var column_def = head_list[0];
                    if (col_index <= head_list.Length - 1) column_def = this.head_list[col_index];
                    // Values whose text is empty are skipped, so the cell keeps whatever it held
                    // before. The column bound check keeps the write inside the row's actual
                    // width.
                    if (!String.IsNullOrEmpty(item.Value.ToString()) && col_index < data_row.Table.Columns.Count)
                    {
                        var cell_data = new CellData(
                            FieldTextConverter.Convert(replied_security, _field, fields_data, column_def.Format), 
                            FieldColorKeyCoverter.Convert(replied_security, _field, fields_data, column_def.Color)
                        );
                        cell_data.security = replied_security;
                        if (_field.Equals(QuoteFields.latest))
                        {
                            // The latest-price cell is underlined only in the limit-up, even-board
                            // and limit-down blocks.
                            cell_data.isUnderline = (this._block.Equals(Blocks.limitup_limit_up) || this._block.Equals(Blocks.limitup_even_board) || this._block.Equals(Blocks.limitup_limit_down));
                        }
                        cell_data.background_key = FieldTextConverter.IsChangeBackGroud(replied_security, _field, fields_data, column_def.Color);
                        data_row[col_index] = cell_data;
                    }
                }
            }
            data_row.EndEdit();
        }

        /// <summary>
        /// Fills the grid from the user's positions. The scrollbar spans the whole position list,
        /// and an empty page stops the feed and clears the rows.
        /// </summary>
        private async Task GetPositionData(SortArgs grid_sort_args, short visible_row_count)
        {
            var my_securites = await PositionManager.ToSecurities();
            
            SetScrollbarMaxvalue(my_securites.Count);
                
            // When visible_begin is at or past the end of the list, nothing can be shown, so the
            // securities and the grid are emptied.
            if (my_securites.Count - this.visible_begin <= 0)
            {
                StopDataFeed();
                Securities = new List<Security>();
                this.empty_security_grid();
            }
            else
            {
                
                try
                {
                    // With no sort field, positions are paged in their own order. Max(0, …) keeps
                    // the GetRange count from going negative.
                    if (this.sort_field == QuoteFields.zero)
                    {
                            done_realy_data(my_securites.GetRange(visible_begin, Math.Max(0, Math.Min(my_securites.Count - visible_begin, visible_row_count))));
                            return;
                    }
                    // These three sort fields are ordered through HandleLocalSort instead of
                    // SortHelper. The field is matched by FieldID for the first two and by Equals
                    // for RiseLimitType.
                    if (this.sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || this.sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || this.sort_field.Equals(QuoteFields.RiseLimitType))
                    {
                        var needReset = await HandleLocalSort((short)(visible_row_count), grid_sort_args, false);
                        if (!needReset)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // All other sort fields sort the full position list, and the result goes
                        // through the common list handler for header, scrollbar and paging.
                        this.handle_security_list_request(await SortHelper.SecuriteisSortedAsync(my_securites, grid_sort_args, false));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are recorded with visible_begin, the position count and the row
                    // count, and the grid is left as it was.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "done_realy_data for position", $"{visible_begin} {my_securites.Count} {visible_row_count}"), ex);
                }
                

            }
        }

        //无需排序的直接请求web，节约后台资源
        private async Task GetWebDataNoSort()
        {
            //如果包含二方平台数据，就发送web请求
            if (Fields.Any(it => it.IsBelongsToTelsaTix()) && Securities.Count > 0 && !sort_field.IsBelongsToTelsaTix())
            {
                // Only the web-platform fields are requested, for every security now in
                // Securities. When the sort field is itself a web field, GetWebDataBySort handles
                // the request instead.
                var keyValuePairs = await cache.GetWebData(Securities, Fields.Where(@field => @field.IsBelongsToTelsaTix()).ToList());
                UpdateWebFieldSingleSecurityData(keyValuePairs);
            }
        }

        //需要web排序的情况下需要GetTotal获取最新的总数
        private async Task<bool> GetWebDataBySort(IEnumerable<Security> securities, SortArgs grid_sort_args, int visible_row_count, int visible_begin)
        {
            //如果排序字段是二方平台数据且包含二方平台数据，需要将列头缓存到cache，发送web请求
            if (sort_field.IsBelongsToTelsaTix())
            {
                // Bad or null securities are removed first, so the total count and the scrollbar
                // reflect only usable codes.
                securities = securities.Where(code => !Security.IsNullOrBad(code)).ToList();
                // The web side sorts and pages using sort_by, order, the visible row count and
                // visible_begin. The keys of the returned dictionary become the displayed
                // securities.
                var keyValuePairs = await cache.GetWebSortedData(securities, Fields.Where(@field => @field.IsBelongsToTelsaTix()).ToList(), grid_sort_args.sort_by, grid_sort_args.order, visible_row_count, visible_begin);
                this.SetScrollbarMaxvalue(securities.Count());
                handle_security_list_request(new SortedResult()
                {
                    Securities = keyValuePairs.Keys.ToList(),
                    TotalCount = securities.Count()
                });
                UpdateWebFieldSingleSecurityData(keyValuePairs);
                // Returning true tells the caller the list was already handled. False means the
                // sort field is not a web field and another path must load the list.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears every web-platform column in every row. Without this, a security missing from a
        /// new web reply would keep the previous value.
        /// </summary>
        void EmptyWebPlatFieldCell()
        {
            foreach(DataRow data in data_table.Rows)
            {
                data.BeginEdit();
                foreach(var index_and_column in this._column_index)
                {
                    if (((index_and_column.Value.Header as DataGridColumnHeader).Tag as Field).IsBelongsToTelsaTix())
                    {
                        data[index_and_column.Key] = null;
                    }
                }
                data.EndEdit();

            }
        }
        /// <summary>
        /// Writes web-platform field values into the rows of the securities they belong to. The web
        /// columns are emptied first, so a null or empty reply leaves those columns blank.
        /// </summary>
        void UpdateWebFieldSingleSecurityData(Dictionary<Security, Dictionary<Field, object>> keyValuePairs)
        {

            EmptyWebPlatFieldCell();
            if (keyValuePairs == null || keyValuePairs.Count == 0)
            {
                return;
            }

            //对每一个证券来说，更新每一项字段数据
            foreach (var security_index_keyPair in keyValuePairs)
            {

                Dictionary<Field, object> fields_data = security_index_keyPair.Value;
                Security replied_security = security_index_keyPair.Key;
                // The row comes from the security's current position in the grid. Securities that
                // are not shown give an out-of-range index and are skipped.
                var row_index = find_security_index(replied_security);
                if (0 <= row_index && row_index < data_table.Rows.Count)
                {
                    DataRow data_row = data_table.Rows[row_index];
                    if (data_row == null)
                    {
                        return;
                    }
                    data_row.BeginEdit();

                    foreach (var item in fields_data)
                    {
                        Field _field = item.Key;
                        //tag判断属性是否相同
                        var kvFirst = this._column_index.FirstOrDefault(pair => _field.FieldID == ((pair.Value.Header as DataGridColumnHeader).Tag as Field).FieldID);
                        //前面判断此类属性id是否相同成功 即column使用该属性 循环中赋值到表格中
                        var col_index = kvFirst.Value != null ? kvFirst.Key : -1;
                        m_conrol_columns_defs.TryGetValue(_field, out var column_def);
                        // A cell is written only when the field has both a visible column and an
                        // entry in m_conrol_columns_defs.
                        if (col_index >= 0 && column_def != null && col_index < data_row.Table.Columns.Count)
                        {
                            //判断所属列使用的属性是否是彩字段或小数
                            CellData cell_data;
                            // For fields the cache marks as double-value, the first field
                            // registered under this primary key is shown as an extra sub-cell. It
                            // uses integer format and CaiZiDuan coloring, and the main cell gets
                            // no background key.
                            if (cache.IsDoubleFieldCellData((int)_field.FieldID))
                            {
                                cell_data = new CellData(
                                FieldTextConverter.Convert(security_index_keyPair.Key, _field, fields_data, column_def.Format),
                                FieldColorKeyCoverter.Convert(security_index_keyPair.Key, _field, fields_data, column_def.Color));
                                //是就获取该属性的彩字段缓存 生成celldata
                                //如果彩字段不为空
                                var list = cache.FindFieldByPrimaryKey(_field);
                                if (list.Count > 0)
                                {
                                    var extra_col = list.First();
                                    //将celldata生成后成为原celldata的extra
                                    cell_data.extra = new CellData(
                                    FieldTextConverter.Convert(security_index_keyPair.Key, extra_col, fields_data, FieldValueFormat.Integer),
                                    FieldColorKeyCoverter.Convert(security_index_keyPair.Key, extra_col, fields_data, FieldValueColor.CaiZiDuan));
                                    //设置extra具体属性
                                    cell_data.extra.field = extra_col;
                                }
                                cell_data.field = _field;

                            }
                            else
                            {
                                cell_data = new CellData(
                                FieldTextConverter.Convert(security_index_keyPair.Key, _field, fields_data, column_def.Format),
                                FieldColorKeyCoverter.Convert(security_index_keyPair.Key, _field, fields_data, column_def.Color));
                                cell_data.background_key = FieldTextConverter.IsChangeBackGroud(security_index_keyPair.Key, _field, fields_data, column_def.Color);
                            }
                            data_row[col_index] = cell_data;
                        }
                    }

                    data_row.EndEdit();
                }

            }
            
        }

      
        /// <summary>
        /// Loads the securities related to _security, sorted by rise_percentage in the current
        /// order, then passes one slice to func. A negative rowCount means the slice runs to the
        /// end of the list.
        /// </summary>
        private async Task DoLimitUpSecurities(int startCount, int rowCount, bool needSetMaxCount, Action<List<Security>> func)
        {
            var sec = this._security;
            var req = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(sec, 0, 0, QuoteFields.rise_percentage, this.sort_order_type, "");
            // _security is captured before the await. If it changed while the request ran, the
            // stale reply is dropped and func is not called.
            if (sec.Equals(this._security))
            {
                var reply_data = new SortedCollectionReplyData(req);
                // The reply's own count is passed as the row count, so GetSortSecurity returns the
                // full sorted list before slicing.
                var securities = await this.GetSortSecurity((short)reply_data.securities.Count, reply_data);
                if (securities.Count != 0)
                {
                    if (rowCount < 0) rowCount = securities.Count;
                    if (needSetMaxCount)
                    {
                        this.SetScrollbarMaxvalue(securities.Count);
                        // When needSetMaxCount is true, the scrollbar uses the list length but the
                        // count text shows the reply's total.
                        this.replacecounttext(reply_data.total.ToString());
                    }
                    func(securities.GetRange(startCount, Math.Min(securities.Count - startCount, rowCount)));
                }
                
            }

        }

        /// <summary>
        /// Turns a free-text query into securities through a remote query service. An empty query
        /// returns an empty list without any request.
        /// </summary>
        private async Task<List<Security>> HandleSecuritiesFromWencaiAsync(string IwencaiParse)
        {
            if (string.IsNullOrEmpty(IwencaiParse))
            {
                return new List<Security>();
            }
            // The query text is URL-encoded into the query string. At most 600 results are
            // requested.
            string response = await Globals.HttpGetStringAsync("http://zx.stockquery.example/i/index/index/app/19/?num=600&query=" + Uri.EscapeDataString(IwencaiParse) + "&stock_suffix=number");
            // Only JSON parsing and reading the result sit inside the try. A failure of the HTTP
            // call itself propagates to the caller.
            try
            {
                Newtonsoft.Json.Linq.JObject jsonData = Newtonsoft.Json.Linq.JObject.Parse(response);
                Newtonsoft.Json.Linq.JToken result = jsonData["result"];
                // Any errorcode other than "0" is treated as no result.
                if (jsonData["errorcode"].ToString() != "0")
                {
                    return new List<Security>();
                }

                Newtonsoft.Json.Linq.JToken jlToken = result["data"];

                List<Security> parsedSecurities = new List<Security>();
                foreach (var code in jlToken.Children())
                {
                    // Each entry is expected to be "code.marketId". Entries without a dot are
                    // skipped, and the part after the dot is mapped to a market through
                    // Market.ParseFromOldID.
                    var arr = code.ToString().Split('.');
                    if (arr.Length < 2)
                    {
                        continue;
                    }
                    var market = Core.Market.ParseFromOldID(arr[1]);
                    Core.Security parsedSecurity = new Security(market.ToString(), arr[0]);
                    parsedSecurities.Add(parsedSecurity);
                }
                return parsedSecurities.Count == 0 ? new List<Security>() : parsedSecurities;
            }
            catch (Exception ex)
            {
                // Parse errors are logged to APM, and the method then returns an empty list.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "HandleSecuritiesFromWencaiAsync", "问财解析错误"), ex);
                
            }
            
            return new List<Security>();
        }
        async private void DealNewThree(string sign)// 0 - 发行  1 -做市  3-协退
        {
            // Takes up to 100 securities of the block sorted ascending by ZRZT and up to 100
            // sorted descending. If either request comes back empty, nothing further happens.
            SortArgs increasing_args = new SortArgs(0, 100, SortOrder.Increasing, QuoteFields.ZRZT, ExcludeOption.None, null);
            var increasing_req = await NewProtocol.DataCenter.RequestSortedCollectionV2(this._block.id, increasing_args, "");
            var increasing_reply = new SortedCollectionReplyData(increasing_req, increasing_args);
            if (increasing_reply.securities.Count == 0) return;

            SortArgs decreasing_args = new SortArgs(0, 100, SortOrder.Decreasing, QuoteFields.ZRZT, ExcludeOption.None, null);
            var decreasing_req = await NewProtocol.DataCenter.RequestSortedCollectionV2(this._block.id, decreasing_args, "");
            var decreasing_reply = new SortedCollectionReplyData(decreasing_req, decreasing_args);
            if (decreasing_reply.securities.Count == 0) return;

            increasing_reply.securities.AddRange(decreasing_reply.securities);
            
            // The combined list is requested again for ZRZT alone. Only securities whose ZRZT text
            // equals sign are kept.
            var realtime_req = await NewProtocol.DataCenter.RequestRealtimeV2(increasing_reply.securities, new List<QuoteField>() { QuoteFields.ZRZT }, "");
            var replay = new RealtimeReplyData(realtime_req, new List<QuoteField>() { QuoteFields.ZRZT });
            DataResponseExtension.Reset(realtime_req);
            List<Security> securities = new List<Security>();
            foreach (var security_field_pair in (Dictionary<Security, Dictionary<Field, object>>)replay.data)
            {

                if (security_field_pair.Value.TryGetValue(QuoteFields.ZRZT, out object reply))
                {
                    if (reply.ValueAsString() == sign)
                    {
                        securities.Add(security_field_pair.Key);
                    }
                }
            }

            // Results are shown only when some security matched and a sort field is set. In that
            // case the matches are sorted locally with the current field and order.
            if (securities.Any() && !this.sort_field.Equals(QuoteFields.zero))
            {
                var grid_sort_args = new SortArgs(0, securities.Count, sort_order_type, sort_field, ExcludeOption.None, null);
                SortedResult reply = await SortHelper.SecuriteisSortedAsync(securities, grid_sort_args, true);
                await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args, "");
                handle_security_list_request(reply);
                // If the local sort fails or comes back empty, the unsorted matches are shown,
                // with their count as the total.
                if (reply.ErrorCode != SortedError.Success || !reply.Securities.Any())
                {
                    handle_security_list_request(new SortedResult()
                    {
                        Securities = securities,
                        TotalCount = securities.Count
                    });
                }
            }
        }
        /// <summary>
        /// Applies a sorted list to the grid: sort header, count text, scrollbar range and the
        /// visible rows.
        /// </summary>
        void handle_security_list_request(SortedResult reply_data)
        {
            if (this._block.IsSelfBlockOrStrategyBlock() || _block == Blocks.my_favourite)
            {
                if (weldalio_func == weldalio_function._market_heat_index)
                {
                    this.GetRisePercentage(true);
                }
            }

            // The empty branch needs a total of zero or less and a list count of zero or less. A
            // null Securities makes the lifted comparison false, so the else branch runs.
            if (reply_data.TotalCount <= 0 && reply_data.Securities?.Count <= 0)
            {
                //隐藏排序提示
                if (this._block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteFields.zero))
                {
                    ShowStockTag();
                    this.update_header(QuoteFields.zero, SortOrder.Decreasing);
                }
                else
                {
                    ShowStockTag();
                    this.update_header(QuoteFields.rise_percentage, SortOrder.Decreasing);
                }
                if (this._block == Blocks.industry_type || is_second_futures_stock_link)
                {
                    this.replacecounttext(reply_data.TotalCount.ToString());
                }
                // For the favourites block the visible rows are left unchanged in the empty case.
                if (this._block.Equals(Blocks.my_favourite)) return;   //自选不必再设置了

                done_realy_data(new List<Security>());
            }
            else
            {
                if (this._block == Blocks.industry_type || is_second_futures_stock_link)
                {
                    this.replacecounttext(reply_data.TotalCount.ToString());
                    if (this.weldalio_func == weldalio_function._market_heat_index)
                    {
                        this.CheckHotSecurityName();
                    }
                }
                // Lists ordered by a query-service field keep their scrollbar range unless the
                // block is MarketView_ZTGG or MarketView_ZBGG.
                if ((!(sort_field is Core.IwencaiField)) || this._block == Blocks.MarketView_ZTGG || this._block == Blocks.MarketView_ZBGG)
                { 
                    this.SetScrollbarMaxvalue(reply_data.TotalCount);
                } 
                    
                done_realy_data(reply_data.Securities.ToList());
            }
        }

        /// <summary>
        /// Restores the sorted column's header text from its field name, showing a blank when the
        /// name contains that fixed tag label. sort_column_header is cleared, so a later call does
        /// nothing until it is set again.
        /// </summary>
        private void ShowStockTag()
        {
            if (sort_column_header != null)
            {
                if (sort_column_header.Content is TextBlock)
                {
                    (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                    sort_column_header = null;
                }
            }
        }

        /// <summary>
        /// 获取代码板块的具体市场
        /// </summary>
        /// <param name="block">板块</param>
        /// <param name="market">具体市场</param>
        private void get_block_market(Block block,ref Core.Market market )
        {
            // Blocks that match none of these checks leave market unchanged, because it is passed
            // by ref. The energy block maps to the same Shanghai futures market as the Shanghai
            // futures block.
            if (block == Blocks.shang_futures)
            {
                market = Markets.ShangHaiFutures;
                return;
            }
            if (block == Blocks.da_shang_futures)
            {
                market = Markets.DaLianFutures;
                return ;
            }
            if (block == Blocks.zheng_shang_futures)
            {
                market = Markets.ZhengZhouFutures;
                return ;
            }
            if (block == Blocks.ShanghaiEngery)
            {
                market = Markets.ShangHaiFutures;
                return;
            }
            if (block == Blocks.HongKongFutures)
            {
                market = Markets.HongKongFutures;
                return;
            }
            if(block == Blocks.HongKongFuturesIndex)
            {
                market = Markets.HongKongFuturesIndex;
                return;
            }
            if (block == Blocks.HongKongFuturesInterestRate)
            {
                market = Markets.HongKongFuturesInterestRate;
                return;
            }
            if (block == Blocks.HongKongFuturesStock)
            {
                market = Markets.HongKongFuturesStock;
                return;
            }
            if (block == Blocks.HongKongFuturesOtherMarket)
            {
                market = Markets.HongKongFuturesOtherMarket;
                return;
            }
            if (block == Blocks.GuangZhouFutures)
            {
                market = Markets.GuangZhouFutures;
                return;
            }
        }
    }
}
