/*
 * Fetches quote values for the grid's securities and visible columns, turns them into cell models,
 * and then keeps those cells current from a push subscription. A request runs from
 * RequestDisplayedDataAsync through StartRequestDsiplayDataAsync and GetNeedRequestFields, which
 * trim the field list, to RequestQuoteRealtimeAsync. Its reply goes through UpdateSecurityGrid and
 * AddSingleSecurityData into UpdateCellData, and is also merged into _securityFieldDataCache.
 * UpdateSecurityGrid ends by calling DoSubscribe, so pushes start only after a first reply, and
 * DoSubscribe calls PushStop before adding new jobs. Push replies reach DoSubScribeReply and
 * UpdateGridCellData, which refresh only cells already created in _dataProvider.AllDisplayedData;
 * failures and timeouts schedule a retry through DoRequestAgain.
 */
using System;
using System.Linq;
using System.Windows;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.QuoteReplay;
using Weldalio.Util;
using Weldalio.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Generic = System.Collections.Generic;
using Concurrent = System.Collections.Concurrent;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public partial class SecurityPaintGridBaseWidget
    {
        /// <summary>
        /// Returns at once when the widget is hidden or either list is null or empty. If any
        /// security is an option, a China future or a China stock, it sets _isSecurityPriceLimit.
        /// With the rise/down flag option on, it also adds upperlim and lowerlim to the caller's
        /// own list, so UpdateCellData can draw limit lines under the latest price. An exception is
        /// logged and a retry is scheduled; nothing is rethrown.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task RequestDisplayedDataAsync(Generic.List<Security> securitesForRequest, Generic.List<Field> reqFields, bool needRedrawFixedData = true)
        {
            try
            {
                if (!this.IsVisible || securitesForRequest == null || securitesForRequest.Count == 0 || reqFields == null || reqFields.Count == 0)
                {
                    return;
                }

                // OnSystemSettingsChanged reads the flag set here: a change to the rise/down flag
                // setting restarts the data feed only when the last request held such a security.
                if (securitesForRequest.Any(a => a.Market.IsOption() || a.Market.IsChinaFutures() || a.Market.IsChinaStock()))
                {
                    if (Helpers.IsRiseDownFlagShow)
                    {
                        if (!reqFields.Contains(QuoteFields.upperlim))
                        {
                            reqFields.Add(QuoteFields.upperlim);
                        }
                        if (!reqFields.Contains(QuoteFields.lowerlim))
                        {
                            reqFields.Add(QuoteFields.lowerlim);
                        }
                    }

                    this._isSecurityPriceLimit = true;
                }
                else
                {
                    this._isSecurityPriceLimit = false;
                }

                // Most callers discard this task with "_ =", so the catch below is the only place
                // where its failures show up.
                await StartRequestDsiplayDataAsync(securitesForRequest, reqFields, needRedrawFixedData).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.RequestDisplayedDataAsync",
                    "SecurityPaintWidget.RequestDisplayedDataAsync error:" + e.ToString());
                // DoRequestAgain starts an 8-second one-shot timer only when none is pending, so
                // repeated failures do not stack retries.
                DoRequestAgain();
            }
        }

        /// <summary>
        /// 获取需要请求的列头对应的字段，区分行情与历史数据请求
        /// </summary>
        protected virtual Generic.List<QuoteField> GetNeedRequestFields(Generic.List<Field> reqFields)
        {
            // Removes fields from reqFields in place, which changes the caller's list. It then
            // returns the QuoteField entries that are not bad and whose FieldID is not in
            // UnSurportIds. A null or empty input gives an empty list, not null. For example,
            // [latest, industry] becomes [latest], provided latest is neither bad nor unsupported.
            Generic.List<QuoteField> realtimeReqFields = new Generic.List<QuoteField>();

            if (reqFields?.Count > 0)
            {
                // 期权报价特殊字段处理涨跌限制行情请求
                var optionFields = reqFields.Where(item => OptionCommon.OptionRequestFields.Contains(item));
                if (optionFields != null)
                {
                    // Every field listed in OptionCommon.OptionRequestFields is removed from the
                    // request list.
                    reqFields.RemoveAll((item) => optionFields.Contains(item));
                }

                //当前版本No Use Field，不加入请求列头
                //谨慎地加入或移除字段，防止版面报价数据未收到行情数据而其他功能可能使用相关的数据
                var fieldIndustry = reqFields.Find(item => item.Equals(QuoteFields.industry));
                if (fieldIndustry != null)
                {
                    reqFields.Remove(fieldIndustry);
                }
                var fieldbigbuy1 = reqFields.Find(item => item.Equals(QuoteFields.BIGBUY1));
                if (fieldbigbuy1 != null)
                {
                    reqFields.Remove(fieldbigbuy1);
                }
                var fieldRiseLimitState = reqFields.Find(item => item.Equals(QuoteFields.RiseLimitState));
                if (fieldRiseLimitState != null)
                {
                    reqFields.Remove(fieldRiseLimitState);
                }
                var fieldRiseLimitType = reqFields.Find(item => item.Equals(QuoteFields.RiseLimitType));
                if (fieldRiseLimitType != null)
                {
                    reqFields.Remove(fieldRiseLimitType);
                }

                // Keeps only QuoteField instances that are not marked bad and are missing from
                // UnSurportIds (IndexOf below 0 means not found); other Field types are never
                // requested live.
                realtimeReqFields = reqFields.Where(item => item is QuoteField && !item.IsBad && list_head_scheme_manager.UnSurportIds.IndexOf(item.FieldID) < 0).Select(item => item as QuoteField).ToList();
            }
            return realtimeReqFields;
        }

        private async System.Threading.Tasks.Task StartRequestDsiplayDataAsync(Generic.List<Security> securitesForRequest, Generic.List<Field> reqFields, bool needRedrawFixedData)
        {
            // Work goes on only when at least one field survives trimming; otherwise nothing is
            // requested, redrawn or subscribed.
            Generic.List<QuoteField> realtimeReqFields = this.GetNeedRequestFields(reqFields);
            if (realtimeReqFields?.Count > 0)
            {
                Generic.List<Security> securitiesForRealtimeRequest = new Generic.List<Security>();
                // Bad and unsupported securities are left out of the network request, but
                // DisplayedSecurities itself is not changed, so their rows keep their positions.
                foreach (var security in securitesForRequest)
                {
                    if (!Security.IsNullOrBad(security) && !security.isUnsurpport)
                    {
                        securitiesForRealtimeRequest.Add(security);
                    }
                }
                // When every security was filtered out, the grid is redrawn with what it already
                // holds, and no request or subscription follows.
                if (securitiesForRealtimeRequest.Count == 0)
                {
                    this.ReplotDataGrid(true);
                    return;
                }
                // While this window is in quote replay, only code and name are requested live, so
                // no numeric column is fetched from the realtime feed.
                if (QuoteReplayManager.GetCurrentWindowReplayStatus(this._ownWindowId))
                {
                    realtimeReqFields = new Generic.List<QuoteField>() { QuoteFields.full_code, QuoteFields.security_name };
                }

                await this.RequestQuoteRealtimeAsync(securitiesForRealtimeRequest, realtimeReqFields, needRedrawFixedData).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// ClearBindingEvent 
        /// </summary>
        /// <param name="displayData">绑定查找静态数据的字典表</param>
        private void ClearBindingEvent(Concurrent.ConcurrentDictionary<Security, Concurrent.ConcurrentDictionary<uint, CellDataModel>> displayData)
        {
            // remove bindning event of backgournd refresh time
            if (_dataProvider.ColumnDefinitions.ContainsKey(QuoteFields.latest))
            {
                // Each latest-price cell adds a handler to _backgroundTimerEvent; removing them
                // before the displayed list changes stops the 500 ms refresh timer from polling
                // cells of securities that are leaving the grid.
                foreach (var item in displayData)
                {
                    if (item.Value != null)
                    {
                        // A security without a latest cell is skipped; the outer check means
                        // nothing is done at all when no latest column is defined.
                        if (item.Value.TryGetValue(QuoteFields.latest.FieldID, out CellDataModel value))
                            _backgroundTimerEvent -= value.SecurityPaintGirdWidget_BackgroundTimerEvent;
                    }
                }
            }
        }


        private async System.Threading.Tasks.Task RequestQuoteRealtimeAsync(Generic.IEnumerable<Security> securities, Generic.List<QuoteField> quoteFields, bool needRedrawFixedData)
        {
            // The reply's data is cast to a security to field-value dictionary; the cells are
            // filled first and the cache second, both from the same object.
            RealtimeReplyData realtimeData = await this.GetRealtimeReplyDataAsync(securities, quoteFields);

            this.UpdateSecurityGrid((Generic.Dictionary<Security, Generic.Dictionary<Field, object>>)realtimeData.data, needRedrawFixedData);
            this.UpdateSecurityDataCache((Generic.Dictionary<Security, Generic.Dictionary<Field, object>>)realtimeData.data);
        }

        /// <summary>
        /// Fills cells security by security, tells registered functions that the data cache is
        /// ready, redraws, then subscribes for pushes.
        /// </summary>
        protected virtual void UpdateSecurityGrid(Generic.Dictionary<Security, Generic.Dictionary<Field, object>> data, bool needRedrawFixedData)
        {
            foreach (var securityData in data)
            {
                this.AddSingleSecurityData(securityData.Key, securityData.Value);
            }
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_RequestDataCacheCompleted, null);
            ReplotDataGrid(needRedrawFixedData);
            // Set to 0 after the first reply, so later GetSecurities calls raise their request at
            // once instead of after the initial 200 ms delay.
            _delayTimeSpan = 0;
            // Do subscribe after reqeust first time
            DoSubscribe();
        }

        /// <summary>
        /// Merges a whole reply, one security at a time, through the single-security overload.
        /// </summary>
        protected void UpdateSecurityDataCache(Generic.Dictionary<Security, Generic.Dictionary<Field, object>> data)
        {
            foreach (var securityData in data)
            {
                Security security = securityData.Key;
                Generic.Dictionary<Field, object> dataDic = securityData.Value;
                this.UpdateSecurityDataCache(security, dataDic);
            }
        }

        /// <summary>
        /// For a security already cached, each incoming field is overwritten or added and older
        /// fields stay. For a new security, the passed dictionary object itself is stored, so later
        /// merges write into that same object.
        /// </summary>
        protected void UpdateSecurityDataCache(Security security, Generic.Dictionary<Field, object> dataDic)
        {
            if (this._securityFieldDataCache.TryGetValue(security, out Generic.Dictionary<Field, object> fieldData))
            {
                foreach (var fieldDataItem in dataDic)
                {
                    fieldData[fieldDataItem.Key] = fieldDataItem.Value;
                }
            }
            else
            {
                this._securityFieldDataCache[security] = dataDic;
            }
        }

        /// <summary>
        /// Sends the realtime request and wraps the result together with the securities and fields
        /// it asked for.
        /// </summary>
        protected async System.Threading.Tasks.Task<RealtimeReplyData> GetRealtimeReplyDataAsync(Generic.IEnumerable<Security> securities, Generic.List<QuoteField> quoteFields)
        {
            // request data v2 
            var result = await NewProtocol.DataCenter.RequestRealtimeV2(securities, quoteFields).ConfigureAwait(false);
            // A timeout is logged and a retry is scheduled, but the result is still wrapped and
            // returned, so callers process whatever it holds.
            if (result.IsTimeOutResponse())
            {
                LogHelper.Quote.LogError("SecurityPaintBaseGridWidget RequestRealtimeV2 Delay Timeout Response!");
                DoRequestAgain();
            }
            return new RealtimeReplyData(result, securities, quoteFields);
        }

        /// <summary>
        /// Creates or reuses the cell models of one security and fills them through UpdateCellData,
        /// whose change flag is not used here because UpdateSecurityGrid redraws after the loop
        /// anyway. Bad or unsupported securities are ignored. Only fields with a column definition
        /// get a cell; helper fields without a column, such as upperlim, are still read by
        /// UpdateCellData through fieldsData but are not stored.
        /// </summary>
        protected virtual void AddSingleSecurityData(Security repliedSecurity, Generic.Dictionary<Field, object> fieldsData)
        {
            if (!Security.IsNullOrBad(repliedSecurity) && !repliedSecurity.isUnsurpport)
            {
                // 从数据缓存中查找报价数据存储容器
                if (!_dataProvider.AllDisplayedData.TryGetValue(repliedSecurity, out Concurrent.ConcurrentDictionary<uint, CellDataModel> securityItems))
                {
                    // The first reply for a security creates its container, keyed by FieldID, and
                    // registers it in the provider.
                    securityItems = new Concurrent.ConcurrentDictionary<uint, CellDataModel>();
                    _dataProvider.AllDisplayedData[repliedSecurity] = securityItems;
                }

                // 遍历所有报价数据进行存储
                foreach (var itemData in fieldsData)
                {
                    if (_dataProvider.ColumnDefinitions.TryGetValue(itemData.Key, out RelatedQuotationDefinition definition))
                    {
                        var field = itemData.Key;

                        // Cells are reused across replies, so state such as sticky data,
                        // SourceData or the last background key carries over until the next update
                        // overwrites it.
                        if (!securityItems.TryGetValue(field.FieldID, out CellDataModel cellData))
                        {
                            cellData = new CellDataModel(field, repliedSecurity);
                            securityItems[field.FieldID] = cellData;
                        }

                        // see maintained list
                        if (field.FieldID == QuoteFields.latest.FieldID)
                        {
                            // Keeps exactly one handler per cell; ClearBindingEvent removes it
                            // when the list changes.
                            _backgroundTimerEvent -= cellData.SecurityPaintGirdWidget_BackgroundTimerEvent;
                            _backgroundTimerEvent += cellData.SecurityPaintGirdWidget_BackgroundTimerEvent;
                        }
                        //format and color conversion

                        UpdateCellData(repliedSecurity, cellData, field, fieldsData, definition);
                    }
                }
            }
        }

        /// <summary>
        /// Subclass hook that can change the background key of a cell. It runs after UpdateCellData
        /// has decided whether the cell changed, so a key changed here does not count toward that
        /// result.
        /// </summary>
        protected virtual void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
        {
        }

        /// <summary>
        /// Computes display text, foreground key and background key for one cell, and returns true
        /// when any of the three differs from what the cell held. fieldsData is the whole reply for
        /// the security, so the converters and branches can read sibling fields such as
        /// original_code, upperlim or lowerlim. A non-empty foregroundBruskKey replaces the
        /// computed foreground key when it is stored, but the change test compares the computed
        /// key.
        /// </summary>
        protected bool UpdateCellData(Security repliedSecurity, CellDataModel cellData, Field field, Generic.Dictionary<Field, object> fieldsData, RelatedQuotationDefinition def, string? foregroundBruskKey = null)
        {
            bool updated = false;
            string colorBruskKey, content;
            string backGroundColorKey = string.Empty;
            // Code text defaults to the security's Code. OTC funds use the option display code.
            // Option and arbitrage markets use original_code from the reply, and options fall back
            // to the display code when that is empty; an arbitrage security without original_code
            // gets a null or empty text.
            if (field.Equals(QuoteFields.full_code))
            {
                string securityCode = repliedSecurity.Code.ToString();
                // ETF in pro otc code is id
                if (SecurityExtension.IsOtcFund(repliedSecurity))
                {
                    securityCode = CodeDBManager.GetOptionDisplayCode(repliedSecurity);
                }
                //期权，编码对应关系没有同步过来，编码显示OTC编码
                if (repliedSecurity.Market.IsOption() || repliedSecurity.Market.IsArbitrageMarket())
                {
                    fieldsData.TryGetValue(QuoteFields.original_code, out object _value);

                    securityCode = _value?.ValueAsString();
                    if (string.IsNullOrEmpty(securityCode) && repliedSecurity.Market.IsOption())
                    {
                        securityCode = CodeDBManager.GetOptionDisplayCode(repliedSecurity);
                    }
                }
                content = securityCode;
                colorBruskKey = Helpers.GetSecurityCodeBrushColorKey(repliedSecurity);
                cellData.CellFormat = CellValueFormat.Normal;
            }
            else if (field.Equals(QuoteFields.security_name))
            {
                // The name colour comes from the column's colour rule unless that rule is
                // G_Color_DirectionSecurityTypeSensitive, which uses security_color_converter
                // instead; an empty result falls back to the default name colour.
                if (def.m_color != FieldValueColor.G_Color_DirectionSecurityTypeSensitive)
                {
                    colorBruskKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsData, def.m_color);
                }
                else
                {
                    // color word for option counter securities
                    colorBruskKey = security_color_converter.GetSecurityColorKey(repliedSecurity);
                }
                if (string.IsNullOrEmpty(colorBruskKey))
                {
                    colorBruskKey = Helpers.GetSecurityNameBrushColorKey(repliedSecurity);
                }
                content = FieldTextConverter.Convert(repliedSecurity, field, fieldsData, def.m_format);
                // 如果当前市场为差值组合市场，显示自定义合约名称
                if (repliedSecurity.Market.IsDiyArbitrageMarket())
                {
                    // For a custom arbitrage market, the converted name is replaced by the
                    // contract's own Name.
                    content = DiyArbitrageContractManager.TryGetDiyArbitrageContract(repliedSecurity).Name;
                }
                if (MainContractClass.Getinstance().IsMainContract(repliedSecurity))
                {
                    cellData.IsMainContractor = true;
                }

                else
                {
                    cellData.IsMainContractor = false;
                }
                // A non-negative result is shown plus one, e.g. 0 gives "1" and 4 gives "5"; a
                // negative result leaves CheckNumber empty.
                int curnum = Weldalio.Sdk.SelfStockManager.instance.get_number_check(repliedSecurity.ToString());
                cellData.CheckNumber = curnum >= 0 ? (curnum + 1).ToString() : string.Empty;
                // update sticky note notification
                if (StickyHelper.IsWriteContent(Helpers.GetCurUserName(), repliedSecurity))
                {
                    // When the current user has a note for this security, its date, title, content
                    // and record count are copied into the cell.
                    var itemStiky = StickyHelper.GetSecurityContents(Helpers.GetCurUserName(), repliedSecurity);
                    cellData.StickyDatetime = itemStiky.DateTime;
                    cellData.StickyTitle = itemStiky.Title;
                    cellData.StickyContent = itemStiky.Content;
                    cellData.StickyCount = StickyHelper.TryGetRecordCount(repliedSecurity);
                }
                else
                {
                    // Without a note, every sticky field is reset: StickyCount becomes -1 and the
                    // marker rectangle becomes empty.
                    cellData.StickyCount = -1;
                    cellData.StickyDatetime = string.Empty;
                    cellData.StickyTitle = string.Empty;
                    cellData.StickyContent = string.Empty;
                    cellData.MarkerRect = new System.Windows.Rect(0, 0, 0, 0);
                }

                cellData.CellFormat = CellValueFormat.Normal;
            }
            else if (field.Equals(QuoteFields.latest))
            {
                // The previous text is read before it is replaced, so old and new prices can be
                // compared as numbers.
                string newValue = FieldTextConverter.Convert(repliedSecurity, field, fieldsData, def.m_format);
                colorBruskKey = Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsData, def.m_color);
                var oriValue = cellData.DisplayText;

                //背景色闪烁判断依据为：当股票、指数、基金、期权、期货等的【最新价】前与后相比有价格变化时，闪烁(上涨闪红，下跌闪绿，平不处理)，来自行情网页

                // high light when latest changed
                bool isDouble = double.TryParse(newValue, out double newD);
                // The flash colour needs both texts to parse as doubles that differ by more than
                // 0.00001. For example, 10.00 to 10.01 gives Red3, 10.00 to 9.99 gives Green3, and
                // 10.00 to 10.000001 clears it. If either text is not numeric, the key stays empty
                // and SourceData is not touched.
                if (isDouble && double.TryParse(oriValue, out double oriD))
                {
                    if (newD > oriD + 0.00001 || newD < oriD - 0.00001)
                    {
                        if (newD > oriD)
                        {
                            backGroundColorKey = BrushKeys.Red3;
                        }
                        else
                        {
                            backGroundColorKey = BrushKeys.Green3;
                        }
                    }
                    else //无变化不做限制, 为了闪烁
                    {
                        backGroundColorKey = string.Empty;
                    }
                    cellData.SourceData = newD;
                }
                //填充涨跌停细线(选项控制开启/关闭)
                if (Helpers.IsRiseDownFlagShow && (isDouble))
                {
                    // The underline needs the option on and a numeric new price; the limits come
                    // from the same reply, which is why RequestDisplayedDataAsync may add upperlim
                    // and lowerlim to the request.
                    var upperLim = Helpers.getValue(fieldsData, QuoteFields.upperlim);
                    var lowerLim = Helpers.getValue(fieldsData, QuoteFields.lowerlim);
                    cellData.IsUnderLine = Helpers.IsLimitUpOrLimitDown(newD, upperLim, lowerLim);
                }
                else
                    cellData.IsUnderLine = false;


                // The cell's background timer restarts on every latest update, whether or not the
                // price moved.
                cellData.ResetBackgroundTimer();
                content = newValue;
                cellData.CellFormat = CellValueFormat.LatestPrice;
            }
            else if (field.Equals(QuoteFields.ArbitrageExp))
            {
                // ArbitrageExp text comes from the custom arbitrage manager; CellFormat is not set
                // in this branch, so it keeps its previous value.
                content = DiyArbitrageContractManager.TryGetInFixShowTip(repliedSecurity);
                colorBruskKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsData, def.m_color);
            }
            else
            {
                // Any other field gets its text and colour from the column's format and colour
                // rules.
                content = FieldTextConverter.Convert(repliedSecurity, field, fieldsData, def.m_format);

                colorBruskKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsData, def.m_color);

                // A missing or DBNull value sets CellFormat to Normal. A bad, "--" or empty value
                // also sets Normal, as do the branch, date and time formats. Any other value is
                // stored as a double in SourceData, and CellFormat is left as it was.
                if (fieldsData.TryGetValue(field, out object source) && source != System.DBNull.Value)
                {
                    if (source.IsBad() || source.ValueAsString() == "--" || source.ValueAsString() == "")
                    {
                        cellData.CellFormat = CellValueFormat.Normal;
                    }
                    else if (def.m_format == FieldValueFormat.Branch ||
                        def.m_format == FieldValueFormat.YYYYMMDD ||
                        def.m_format == FieldValueFormat.HHMMSS ||
                        def.m_format == FieldValueFormat.HHMMSSEF)
                    {
                        cellData.CellFormat = CellValueFormat.Normal;
                    }
                    else
                    {
                        double value = source.ValueAsDouble();
                        cellData.SourceData = value;
                    }
                }
                else
                {
                    //可能出现没有数据的情况（原因：当前字段列头没有中间件没有对应提供字段，被回收）
                    cellData.CellFormat = CellValueFormat.Normal;
                }
            }

            // Checks text first, then foreground, then background, and stops at the first
            // difference; this runs before AdjustCellData.
            if (content != cellData.DisplayText)
            {
                updated = true;
            }
            if (!updated && !colorBruskKey.Equals(cellData.ForegroundBrushKey))
            {
                updated = true;
            }
            if (!updated && !backGroundColorKey.Equals(cellData.BackgroundBrushKey))
            {
                updated = true;
            }
            // hook to customized coloring logic
            this.AdjustCellData(cellData, field, ref backGroundColorKey);

            // The values are written back even when nothing changed.
            cellData.DisplayText = content;
            cellData.ForegroundBrushKey = string.IsNullOrEmpty(foregroundBruskKey) ? colorBruskKey : foregroundBruskKey;
            cellData.BackgroundBrushKey = backGroundColorKey;
            return updated;
        }

        /// <summary>
        /// Drops every cell model and the selection; _securityFieldDataCache is not cleared here.
        /// </summary>
        protected virtual void EmptyGridData()
        {
            _dataProvider.AllDisplayedData.Clear();
            _dataProvider.SelectedSecurities.Clear();
            _dataGridPanel.SetSelectedRowIndex(-1, false);
        }
        /// <summary>
        /// Stop Push Request
        /// make sure call when nex data come
        /// </summary>
        public virtual void PushStop()
        {
            // Returns early only when the job list is null. Under _pushStopLocker,
            // DoSubScribeReply is unhooked from every job before the jobs are stopped and cleared,
            // so a job that fires during shutdown no longer reaches the grid. The 500 ms flash
            // timer is stopped last.
            if (_pushJobs == null)
                return;
            lock (_pushStopLocker)
            {
                foreach (DataPushJob item in _pushJobs)
                {
                    if (item != null)
                    {
                        item.Pushed -= this.DoSubScribeReply;
                    }
                }
            }
            _pushJobs?.Stop();
            _pushJobs?.Clear();
            _backgroundRefreshTimer.Stop();
        }
        /// <summary>
        /// Handles one push delivery. Each record carries its security under full_code; the values
        /// go into the cache and into any existing cells, and the grid is redrawn once if any cell
        /// changed.
        /// </summary>
        protected virtual void DoSubScribeReply(DataPushJob pushJob, DataResponse rspV2)
        {
            try
            {
                bool updated = false;
                // _subScribeFields is the field list saved by DoSubscribe for the active jobs,
                // used here to decode the push.
                var prt = new Api.Quotes.GenericSubscribePushData(rspV2 as DataResponseV2, _subScribeFields);
                foreach (var itemRec in (Generic.List<Generic.Dictionary<Field, object>>)prt.data)
                {
                    var repliedSecurity = (Security)itemRec[QuoteFields.full_code];
                    this.UpdateSecurityDataCache(repliedSecurity, itemRec);
                    updated |= this.UpdateGridCellData(repliedSecurity, itemRec);
                }

                if (updated)
                {
                    ReplotDataGrid(true);
                }
                // When the sort field is code, original code or the zero field, the push alone
                // keeps the list current, except on board_type_SR_IO_contract. For any other sort,
                // and on that board, a re-request is scheduled 8 s later; while one is pending,
                // DoRequestAgain does nothing, so a stream of pushes does not keep restarting it.
                if (_dataProvider.SortField.Equals(QuoteFields.full_code) || _dataProvider.SortField.Equals(QuoteFields.original_code) || _dataProvider.SortField.Equals(QuoteFields.zero))
                {
                    if (MBoardType != board_type.board_type_SR_IO_contract)
                    {
                        return;
                    }
                }
                //不在推送表上的合约信息、市盈率、市净率之类的重要信息重发请求(使用重发机制直接接收超时响应再次请求)
                DoRequestAgain();
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed; no retry is scheduled on this path.
                APMLogger.AddQuoteExceptionAndLocal(exception, "DoSubScribeReply.SecurityGridWidget", "");
            }
        }
        /// <summary>
        /// Updates only cells that already exist for the security; a field without a cell or
        /// without a column definition is skipped. Returns true if any UpdateCellData call reported
        /// a change.
        /// </summary>
        protected virtual bool UpdateGridCellData(Security security, Generic.Dictionary<Field, object> securityData)
        {
            bool updated = false;
            foreach (var item in securityData)
            {
                bool hasData = false;
                CellDataModel? cellData = null;

                if (_dataProvider.AllDisplayedData.TryGetValue(security, out Concurrent.ConcurrentDictionary<uint, CellDataModel>? securityItems))
                {
                    if (securityItems.TryGetValue(item.Key.FieldID, out cellData))
                        hasData = true;
                }

                if (hasData && cellData != null)
                {
                    bool? updatedResult = null;
                    if (_dataProvider.ColumnDefinitions.TryGetValue(item.Key, out RelatedQuotationDefinition def))
                    {
                        updatedResult = UpdateCellData(security, cellData, item.Key, securityData, def);
                    }

                    if (updatedResult == true)
                    {
                        updated = true;
                    }
                }
            }
            return updated;
        }
        /// <summary>
        /// Replaces the push subscription, with PushStop first so jobs for the old list stop
        /// delivering. Nothing is subscribed during replay for this window, when GetPushFields
        /// returns null, or while hidden. Without an argument, every displayed security that is not
        /// bad is subscribed. The flash timer starts only when a subscription is made.
        /// </summary>
        protected virtual void DoSubscribe(Generic.IEnumerable<Security>? securities = null)
        {
            // just pushed left shcout work
            PushStop();
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(this._ownWindowId))
            {
                return;
            }
            Generic.List<QuoteField> quoteFields = this.GetPushFields();

            if (quoteFields != null && this.IsVisible)
            {
                // Saved before subscribing so DoSubScribeReply can decode pushes with the same
                // field list.
                _subScribeFields = quoteFields;
                _pushJobs.AddRange(NewProtocol.DataCenter.SubscribeRealtimeV2(securities ?? this.DisplayedSecurities.Where(item => !Security.IsNullOrBad(item)), quoteFields));
                foreach (DataPushJob item in _pushJobs)
                {
                    item.Pushed += DoSubScribeReply;
                }

                _backgroundRefreshTimer.Start();
            }
        }

        /// <summary>
        /// Returns the QuoteField entries of RequestFields, or null rather than an empty list when
        /// there are no fields, no displayed securities, or the widget is hidden. Reading
        /// RequestFields can recompute the visible columns.
        /// </summary>
        protected virtual Generic.List<QuoteField> GetPushFields()
        {
            Generic.List<Field> fields = this.RequestFields;
            if (fields.Count > 0 && DisplayedSecurities.Count > 0 && this.IsVisible)
            {
                Generic.List<QuoteField> quoteFields = new Generic.List<QuoteField>();
                foreach (var field in fields)
                {
                    if (field is QuoteField)
                    {
                        quoteFields.Add(field as QuoteField);
                    }
                }
                return quoteFields;
            }

            return null;
        }
        /// <summary>
        /// 报价回放，在数据接收完成后更改策略，避免接收到的有效数据被覆盖
        /// </summary>
        /// <param name="replayBehavior"></param>
        private void HandleQuoteReplayBehaviorEvent(int replayBehavior)
        {
            // Only the values 1, 5 and 3 lead to any action; any other value is ignored. Both
            // branches are queued on the application dispatcher with BeginInvoke, so this handler
            // returns before the work runs.
            if (replayBehavior == 1
                || replayBehavior == 5)
            {
                ///对应的Widget退出回放或者处于播放状态时，将无效值显示，停止订阅行情，重新开始请求行情
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    SetBadValueDisplay();
                    StartDataFeed();
                });
            }
            else if (replayBehavior == 3)
            {
                ///处于暂停状态时，请求静态数据
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    //处于暂停状态时，请求静态数据，进度条归零
                    StartDataFeed();
                });
            }
        }
        /// <summary>
        /// 退出报价回放时将所有非合约代码的数值字段赋值为无效值
        /// </summary>
        private void SetBadValueDisplay()
        {
            // One dictionary maps every requested field except code and name to null. It is
            // applied to every local security, so those cells go through the normal conversion
            // path with no value. Only fields that have a column definition change, as
            // AddSingleSecurityData requires.
            Generic.Dictionary<Field, object> data = new Generic.Dictionary<Field, object>();
            foreach (var item in this.RequestFields)
            {
                if (!item.Equals(QuoteFields.full_code) && !item.Equals(QuoteFields.security_name))
                {
                    data[item] = null;
                }
            }
            foreach (var item in this.LocalSecurities)
            {
                this.AddSingleSecurityData(item, data);
            }
        }
    }
}
