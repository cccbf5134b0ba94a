/*
 * Shows option securities in a paint grid, with an optional mode where option-strategy rows are
 * composite securities whose values are computed from the member securities listed in
 * SecurityGroupDic. Setting DisplayedSecurities stops pushes, hands the new order to the data
 * provider and starts an initial request; subscriptions and a 10-second timer then keep quote
 * fields and option sensitivity fields current. In group mode, the initial request, push replies
 * and timer refreshes all fetch member data, write it into the shared field cache, and let
 * CaculateGroupSecurityData derive each strategy row from that cache before grid cells change.
 * Without group mode most work goes to the base grid, and the timer adds only the sensitivity
 * fields. CheckCastSecurity forwards the selected security to linked widgets.
 */
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class OptionPageSecurityGridWidget : SecurityPaintGridBaseWidget, ISecurityOptionInterface, IOptionStrategyGroupable, ISecurityDataCacheGettable
    {
        private readonly string _name = "期权";
        /// <summary>
        /// Shared with the grid panel in the constructor; SetSecuritiesType later gives it the
        /// per-security option types the panel paints with.
        /// </summary>
        private OptionDataProvider _optionDataProvider = new OptionDataProvider();

        private List<Security> _displayedSecurities = new List<Security>();

        /// <summary>
        /// Started by DoSubscribe and stopped by PushStop and Dispose; a System.Timers.Timer raises
        /// Elapsed on a thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer _requestOptionArgTimer;

        private double _latestPrice;

        private double _rowHeight;

        private double _historyClose;

        /// <summary>
        /// Keys are strategy securities shown as rows; values are their member securities. Requests
        /// and subscriptions use the values, and push replies search them in reverse to find which
        /// rows a member affects.
        /// </summary>
        public Dictionary<Security, List<Security>> SecurityGroupDic { get; set; } = new Dictionary<Security, List<Security>>();

        /// <summary>
        /// 最新价格
        /// </summary>
        public double LatestPrice
        {
            get { return _latestPrice; }
            set { _latestPrice = value; }
        }

        public double RowHeight
        {
            get { return this._rowHeight; }
            set
            {
                this._rowHeight = value;
                // Keeps the data provider's row height in step with the widget's.
                _dataProvider.RowHeight = value;
            }
        }

        /// <summary>
        /// 是否买卖操作
        /// </summary>
        public bool IsGridSecurityTradeEnable { get; set; }

        public override List<Security> DisplayedSecurities
        {
            get
            {
                return _displayedSecurities;
            }
            set
            {
                // Pushes are stopped before the list changes, so no push is handled against the
                // old list. A null list is stored but nothing is requested, and a requested
                // cancellation also skips the request.
                PushStop();
                _displayedSecurities = value;
                if (value == null)
                    return;
                if (_requestCancellationToken.IsCancellationRequested)
                    return;
                // Order and StepCount must be set before the request so returned rows land in the
                // new order.
                _dataProvider.DisplayedDataOrder = DisplayedSecurities;
                _dataProvider.StepCount = DisplayedSecurities.Count;
                // Started without awaiting, so the setter returns before any data arrives.
                RequestDisplayedDataAsync(value, RequestFields);
            }
        }

        /// <summary>
        /// Exposes the base grid's per-security field cache, which group calculations both read and
        /// write.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> SecurityFieldDataCache
        {
            get { return _securityFieldDataCache; }
        }

        public bool IsOptionStrategyGroupEnable { get; set; } = false;

        /// <summary>
        /// constructor
        /// </summary>
        public OptionPageSecurityGridWidget() : base()
        {
            this._dataGridPanel.OptionDataProvider = this._optionDataProvider;

            //init requeset option arg timer
            _requestOptionArgTimer = new System.Timers.Timer();
            // 10000 ms, so sensitivity fields refresh every 10 seconds once DoSubscribe starts the
            // timer.
            _requestOptionArgTimer.Interval = 10000;
            _requestOptionArgTimer.Elapsed += RequestOptionArgTimer_Elapsed;

            //排序读取字典的字段要赋值
            this.DisplayName = this._name;
        }

        public void SetSecuritiesType(Dictionary<Security, OptionType> securityTypeDic)
        {
            _optionDataProvider.SecurityTypeDic = securityTypeDic;
            // The next paint must redraw the background because the type mapping it uses has
            // changed.
            _isNeedReDrawBackground = true;
        }

        /// <summary>
        /// 批量订阅
        /// </summary>
        /// <param name="securities"></param>
        protected override void DoSubscribe(IEnumerable<Security> securities = null)
        {
            // Without group mode the base subscribes with its own list, ignoring the securities
            // argument. In group mode only the members of displayed strategy rows are subscribed;
            // other displayed securities are not added, and a member shared by two strategies is
            // subscribed once through the HashSet.
            if (!this.IsOptionStrategyGroupEnable)
            {
                base.DoSubscribe();
                _requestOptionArgTimer?.Start();
                return;
            }
            HashSet<Security> securityHashSet = new HashSet<Security>();
            foreach (var security in DisplayedSecurities)
            {
                if (security.Market == Markets.OptionStrategy
                    && SecurityGroupDic.TryGetValue(security, out var securityList))
                {
                    foreach (var p in securityList)
                    {
                        securityHashSet.Add(p);
                    }
                }
            }
            base.DoSubscribe(securityHashSet);
            //如果是期权需要定时接受期权Arg类型的数据
            _requestOptionArgTimer?.Start();
        }

        /// <summary>
        /// In group mode each pushed member updates the cache, every strategy containing it is
        /// recomputed from the cache, and the grid is replotted at most once per reply, only when
        /// some cell actually changed.
        /// </summary>
        protected override void DoSubScribeReply(Core.Protocols.DataPushJob pushJob, DataResponse rspV2)
        {
            try
            {
                if (!IsOptionStrategyGroupEnable)
                {
                    base.DoSubScribeReply(pushJob, rspV2);
                    return;
                }

                bool isNeedRedraw = false;
                //计算上涨金额和涨跌幅时需要前收盘价做以下计算
                List<QuoteField> resultFields = new List<QuoteField>(_subScribeFields);
                // Rise amount is computed from the previous close, so prev_close must be kept when
                // the reply is parsed.
                if (resultFields.Contains(QuoteFields.rise_amount))
                    resultFields.Add(QuoteFields.prev_close);
                var result = new GenericSubscribePushData(rspV2 as DataResponseV2, resultFields);
                foreach (var data in result.data)
                {
                    // The full_code entry of each pushed row holds the Security itself.
                    Security security = (Security)data[QuoteFields.full_code];
                    UpdateSecurityDataCache(security, data);

                    //期权组合类型更新
                    var securityList = SecurityGroupDic
                        .Where(kvp => kvp.Value.Contains(security))
                        .Select(kvp => kvp.Key)
                        .ToList(); //订阅的证券集合

                    // Only the fields present in this push are recomputed; note that
                    // CaculateGroupSecurityData reorders this list in place.
                    Dictionary<Security, Dictionary<Field, object>> dataDic
                        = CaculateGroupSecurityData(securityList, _securityFieldDataCache, data.Keys.Select(field => (QuoteField)field).ToList());

                    foreach (Security displaySecurity in securityList)
                    {
                        var updateResult = UpdateGridCellData(displaySecurity, dataDic[displaySecurity]);
                        if (updateResult)
                        {
                            isNeedRedraw = updateResult;
                        }
                    }
                }
                if (isNeedRedraw)
                {
                    ReplotDataGrid(true);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so this method never throws to its
                // caller.
                APMLogger.AddQuoteExceptionAndLocal(ex, "DoSubScribeReply.SecurityGridWidget");
            }
        }

        public override void PushStop()
        {
            // The timer is stopped first so no sensitivity refresh fires while pushes are being
            // stopped.
            _requestOptionArgTimer?.Stop();
            base.PushStop();
        }
        public override void Dispose()
        {
            base.Dispose();
            if (_requestOptionArgTimer != null)
            {
                // Detaching the handler keeps an already queued Elapsed from reaching this
                // disposed widget's handler list later.
                _requestOptionArgTimer.Stop();
                _requestOptionArgTimer.Elapsed -= this.RequestOptionArgTimer_Elapsed;
            }
        }
        protected override void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
        {
            // Best bid and ask cells use the cell's own brush key as background; other fields
            // leave the key as the caller set it.
            if (field.Equals(QuoteFields.ask_price_1) || field.Equals(QuoteFields.bid_price_1))
            {
                backGroundColorKey = cellData.BackgroundBrushKey;
            }
        }

        private void RequestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Tells the base grid to rebuild its request list before the sensitivity request runs;
            // the request is not awaited.
            _isNeedCalcRequestList = true;
            RequestOptionSenseFields();
        }

        protected override void UpdateLayoutRows()
        {
            // Layout is skipped while hidden, unloaded, or under 10 pixels in either dimension;
            // the scrollbar range follows the full local list, not just the visible rows.
            if (!IsVisible || !IsLoaded || ActualHeight < 10 || ActualWidth < 10)
                return;
            this.SetScrollbarMaxValue(this.LocalSecurities.Count, false);
            base.UpdateLayoutRows();
        }

        protected override void GetSecurities(SecuritiesRequestSource source)
        {
            // The source is ignored; rows always come from LocalSecurities.
            this.SetDisplayedSecurities();
        }

        protected override List<QuoteField> GetNeedRequestFields(List<Field> reqFields)
        {
            List<QuoteField> needRequestFields = base.GetNeedRequestFields(reqFields);
            // Strategy rise percentage is computed locally, so it needs rise amount plus the base
            // price for the current rise mode. Example: [rise_percentage] in PreSettlement mode
            // becomes [rise_percentage, rise_amount, pre_settlement], then unsupported fields are
            // removed, including any just added.
            if (this.IsOptionStrategyGroupEnable && needRequestFields.Contains(QuoteFields.rise_percentage))
            {
                if (!needRequestFields.Contains(QuoteFields.rise_amount))
                {
                    needRequestFields.Add(QuoteFields.rise_amount);
                }

                //本地计算的涨跌幅根据RiseType不同，算法不同
                if (!needRequestFields.Contains(QuoteFields.prev_close) &&
                    RiseType.ShowRiseType == RiseType.RiseFallModeType.PreClose)
                {
                    needRequestFields.Add(QuoteFields.prev_close);
                }
                if (!needRequestFields.Contains(QuoteFields.pre_settlement) &&
                    RiseType.ShowRiseType == RiseType.RiseFallModeType.PreSettlement)
                {
                    needRequestFields.Add(QuoteFields.pre_settlement);
                }
                if (!needRequestFields.Contains(QuoteFields.open) &&
                    RiseType.ShowRiseType == RiseType.RiseFallModeType.OpenPrice)
                {
                    needRequestFields.Add(QuoteFields.open);
                }
                needRequestFields.RemoveAll(item => OptionStrategySecurityHelper.NotSupportFields.Contains(item));
            }
            return needRequestFields;
        }

        protected override async Task RequestDisplayedDataAsync(List<Security> securitesForRequest, List<Field> reqFields, bool needRedrawFixedData = true)
        {
            // Without group mode sensitivity fields are fetched first and the base request
            // follows; needRedrawFixedData is not passed on, so the base uses its default.
            if (!IsOptionStrategyGroupEnable)
            {
                await RequestOptionSenseFields();
                await base.RequestDisplayedDataAsync(securitesForRequest, reqFields);
                return;
            }

            //获取期权组合的自选股成分股列表
            HashSet<Security> needRequestSecurityList = new HashSet<Security>();
            foreach (KeyValuePair<Security, List<Security>> keyValuePair in SecurityGroupDic)
            {
                var combineSecurityList = keyValuePair.Value;
                foreach (var security in combineSecurityList)
                {
                    needRequestSecurityList.Add(security);
                }
            }

            List<Field> fieldToRequest = reqFields.ToList();
            var needRequestFields = GetNeedRequestFields(fieldToRequest);
            //普通Request
            RealtimeReplyData genericResult = await GetRealtimeReplyDataAsync(needRequestSecurityList, needRequestFields);
            var realDataDic = genericResult.data;
            UpdateSecurityDataCache(realDataDic);

            //更新表格
            Dictionary<Security, Dictionary<Field, object>> dataDic = CaculateGroupSecurityData(DisplayedSecurities, realDataDic, needRequestFields);
            List<QuoteField> optionReqFields = reqFields.Where(field => OptionCommon.OptionExtDataTypeFields.Contains((QuoteField)field))
                .Select(field => (QuoteField)field)
                .ToList();

            Dictionary<Security, Dictionary<Field, object>> optionDataDic = new Dictionary<Security, Dictionary<Field, object>>();

            // A second request is made only when some requested field belongs to the option
            // extended types.
            if (optionReqFields != null && optionReqFields.Count > 0)
            {
                SensitiveParameterReplyData senseResult = new SensitiveParameterReplyData(await OptionCommon.RequestOptionArgFieldsAsync(needRequestSecurityList, optionReqFields),
                            needRequestSecurityList, optionReqFields);

                var optionSenseRealDataDic = senseResult.data;
                UpdateSecurityDataCache(optionSenseRealDataDic);
                optionDataDic = CaculateGroupSecurityData(DisplayedSecurities, optionSenseRealDataDic, optionReqFields);
            }

            // Both maps hold, per row, the dictionary found in _securityFieldDataCache, so
            // choosing the sensitivity map still carries the realtime values written by the first
            // calculation.
            UpdateSecurityGrid(optionDataDic.Count > 0 ? optionDataDic : dataDic, needRedrawFixedData);
        }


        /// <summary>
        /// Returns entries only for rows that are keys of SecurityGroupDic, and an empty map when
        /// no fields are given. Each entry is that row's cache dictionary, created if absent,
        /// filled by the strategy helper.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> CaculateGroupSecurityData(List<Security> securityList,
            Dictionary<Security, Dictionary<Field, object>> data, List<QuoteField> fields)
        {
            Dictionary<Security, Dictionary<Field, object>> ret = new Dictionary<Security, Dictionary<Field, object>>();
            if (fields == null || !fields.Any())
            {
                return ret;
            }

            //因为IdxCs和IdxOs的计算依赖IdxC和IdxO, 需要把IdxCs和IdxOs放后面
            if (fields.Contains(QuoteFields.rise_amount))
            {
                // Moves the caller's list in place. Example: [rise_percentage, open, rise_amount]
                // becomes [rise_percentage, open, rise_amount] after the first move and [open,
                // rise_amount, rise_percentage] after the second.
                fields.Remove(QuoteFields.rise_amount);
                fields.Add(QuoteFields.rise_amount);
            }
            if (fields.Contains(QuoteFields.rise_percentage))
            {
                fields.Remove(QuoteFields.rise_percentage);
                fields.Add(QuoteFields.rise_percentage);
            }

            //组装沪深股票到正确的字段
            foreach (Security security in securityList)
            {
                if (SecurityGroupDic.ContainsKey(security))
                {
                    // A missing cache entry is created so every group row gets a dictionary in the
                    // result and in the cache.
                    if (!_securityFieldDataCache.TryGetValue(security, out var fieldDic))
                    {
                        fieldDic = new Dictionary<Field, object>();
                        _securityFieldDataCache[security] = fieldDic;
                    }
                    ret[security] = fieldDic;

                    List<string> clearCodeList = new List<string>();
                    // The code is split into comma pieces and each piece by colons; only pieces
                    // with exactly three parts add their third part, so "a:b:c,d:e" yields ["c"].
                    foreach (string codeAndId in security.Code.ToString().Split(','))
                    {
                        string[] codeParts = codeAndId.Split(':');
                        if (codeParts.Length == 3)
                        {
                            clearCodeList.Add(codeParts[2]);
                        }
                    }
                    // Writes the computed strategy values into fieldDic, which is passed by
                    // reference.
                    OptionStrategySecurityHelper.CaculateListGroupSecurityData(SecurityGroupDic[security], clearCodeList, fields, data, ref fieldDic);
                }
            }
            return ret;
        }

        private void SetDisplayedSecurities()
        {
            if (LocalSecurities != null)
            {
                // Row count is set before assignment because the DisplayedSecurities setter starts
                // the request immediately.
                _dataProvider.RowCount = this.LocalSecurities.Count;
                this.DisplayedSecurities = LocalSecurities;
            }
        }

        /// <summary>
        /// Returns null when there are no fields or rows or the widget is hidden. Sensitivity
        /// fields are excluded because the timer fetches them, only QuoteField entries remain, and
        /// pre_settlement is always added.
        /// </summary>
        protected override List<QuoteField> GetPushFields()
        {
            List<Field> appliedFields = _requestFields;

            if (appliedFields.Count <= 0 || DisplayedSecurities.Count <= 0 || !IsVisible)
                return null;

            appliedFields = appliedFields.Where(x => !OptionCommon.OptionRequestFields.Contains(x)).ToList();

            List<QuoteField> quoteFields = new List<QuoteField>();
            foreach (var field in appliedFields)
            {
                //Field字段强制转为QuoteField类型, 给pb推送用
                if (field is QuoteField)
                {
                    quoteFields.Add(field as QuoteField);
                }
            }

            if (!quoteFields.Contains(QuoteFields.pre_settlement))
            {
                quoteFields.Add(QuoteFields.pre_settlement);
            }
            return quoteFields;
        }

        private async Task RequestOptionSenseFields()
        {
            try
            {
                // Returns quietly when hidden or when there are no rows or fields; the timer calls
                // it again later.
                if (!IsVisible || DisplayedSecurities == null || DisplayedSecurities.Count == 0 || RequestFields.Count == 0)
                {
                    return;
                }

                List<Field> showFields = RequestFields;
                //设置相关性指标的字段到行情接口的字段和参数的匹配关系
                List<QuoteField> requestFields = OptionCommon.OptionRequestFields.Where(item => showFields.Contains(item)).ToList();
                if (requestFields == null || requestFields.Count == 0)
                {
                    return;
                }
                //普通Request
                HashSet<Security> requestSecurityList = new HashSet<Security>();
                // Single mode requests displayed rows, skipping bad and unsupported ones; group
                // mode requests every member of every group.
                if (!IsOptionStrategyGroupEnable)
                {
                    foreach (var security in DisplayedSecurities)
                    {
                        if (Security.IsNullOrBad(security))
                            continue;

                        if (security.isUnsurpport)
                            continue;

                        requestSecurityList.Add(security);
                    }
                }
                else
                {
                    foreach (KeyValuePair<Security, List<Security>> keyValuePair in SecurityGroupDic)
                    {
                        var combineSecurityList = keyValuePair.Value;
                        foreach (var security in combineSecurityList)
                        {
                            requestSecurityList.Add(security);
                        }
                    }
                }

                if (requestSecurityList.Count == 0)
                {
                    return;
                }

                SensitiveParameterReplyData result = new SensitiveParameterReplyData(await OptionCommon.RequestOptionArgFieldsAsync(requestSecurityList, requestFields),
                            requestSecurityList, requestFields);

                if (!IsOptionStrategyGroupEnable)
                {
                    // Single mode adds each security's values row by row and returns without a
                    // replot.
                    foreach (var data in result.data)
                    {
                        AddSingleSecurityData(data.Key, data.Value);
                    }
                    return;
                }
                // Member values are cached before the strategy rows are recomputed from them, then
                // the grid is replotted once.
                UpdateSecurityDataCache(result.data);
                foreach (KeyValuePair<Security, Dictionary<Field, object>> keyValuePair in
                    CaculateGroupSecurityData(DisplayedSecurities, result.data, requestFields))
                {
                    AddSingleSecurityData(keyValuePair.Key, keyValuePair.Value);
                }
                ReplotDataGrid(false);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, which keeps a failing timer tick from throwing
                // on the timer thread.
                APMLogger.AddQuoteExceptionAndLocal(ex, "requestOptionArg.OptionPageSecurityGridWidget");
            }
        }

        //跨组件联动
        public async override void CheckCastSecurity(Security security)
        {
            // Nothing is cast when the group is cross-module or absent, or when no valid first
            // security is selected, even though the parameter is what gets forwarded.
            if (this.CastGroupType == WidgetGroupType.CrossModule || CastGroup == WidgetGroups.NoGroup || (Security.IsNullOrBad(_selectedFirstSecurity))) return;

            if (WidgetExtension.GetOwnerWindow(this) != null)
            {
                // Records the selected security under the owner window's ID.
                Helpers.DicSecurity[WidgetExtension.GetOwnerWindow(this).ID] = _selectedFirstSecurity;
            }
            IEnumerable<ISecuritySettable> ss = Helpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject);
            foreach (ISecuritySettable security_settable in ss)
            {
                if (security_settable is IGroupable)
                {
                    IGroupable groupable = security_settable as IGroupable;

                    if (groupable.CastGroup == CastGroup && groupable != this)
                    {
                        // Same-group chart widgets get the security converted with true and then
                        // skip the later checks for this child; other same-group widgets get it
                        // unchanged.
                        if (security_settable is Weldalio.DataVisualization.Interface.IRefactoryChartGroup)
                        {
                            Security normalSecurity = await OptionCommon.ConvertToNormalSecurity(security, true);
                            security_settable.Security = normalSecurity;
                            continue;
                        }
                        else
                        {
                            security_settable.Security = security;
                        }
                    }
                    // Ungrouped widgets get an option's target security only when it differs from
                    // their current one, and a strategy's converted security with false.
                    if (groupable.CastGroup == WidgetGroups.NoGroup && groupable != this)
                    {
                        if (!Security.IsNullOrBad(security) && security.Market.IsOption())
                        {
                            Security targetSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                            if (!Security.IsNullOrBad(targetSecurity) && (security_settable.Security == null || !security_settable.Security.Equals(targetSecurity)))
                            {
                                security_settable.Security = targetSecurity;
                            }
                        }
                        if (!Security.IsNullOrBad(security) && security.Market == Markets.OptionStrategy)
                        {
                            security_settable.Security = await OptionCommon.ConvertToNormalSecurity(security, false);
                        }
                    }
                    // Grid widgets in one of this widget's cast groups get the security only when
                    // it differs, avoiding a needless reload.
                    if (CastGroups != null && CastGroups.IndexOf(groupable.CastGroup) >= 0 && security_settable is SecurityGridWidget)
                    {
                        if (security_settable.Security == null || !security_settable.Security.Equals(security))
                        {
                            security_settable.Security = security;
                        }
                    }
                }
            }
        }
    }
}
