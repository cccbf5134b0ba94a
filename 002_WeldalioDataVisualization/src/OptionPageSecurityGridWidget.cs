/*
 * Extends the painted security grid for option quotes. With IsOptionStrategyGroupEnable off, each
 * override passes straight to the base widget. With it on, strategy rows are computed from the
 * component securities listed in SecurityGroupDic. Subscriptions, snapshot requests and
 * sensitivity requests then go to the components, and CaculateGroupSecurityData turns component
 * data into strategy field values held in _securityFieldDataCache before the affected rows are
 * replotted. CheckCastSecurity pushes the selection to other security-settable controls under the
 * enclosing module group, converting option and strategy securities for some receivers.
 */
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.Sdk.QuoteReplay;
using Weldalio.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using BrisaLio = Weldalio.Sdk.Helpers;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 期权行情页面和报价页左右联动组合（某些情况，也会当作行情列表单独使用了）
    /// </summary>
    public class OptionPageSecurityGridWidget : SecurityPaintGridBaseWidget, ISecurityOptionInterface, IOptionStrategyGroupable, ISecurityDataCacheGettable
    {
        /// <summary>
        /// Filled on first use in CheckCastSecurity, so the logical-tree search for the enclosing
        /// IModuleGroup runs only while this is null.
        /// </summary>
        private DependencyObject _parentDependencyObject;
        private readonly string _name = "期权";
        /// <summary>
        /// The same instance is handed to the grid panel in the constructor, so SetSecuritiesType
        /// changes what the panel reads without a second assignment.
        /// </summary>
        private OptionDataProvider _optionDataProvider = new OptionDataProvider();
        public double LatestPrice { get; set; }
        public bool IsGridSecurityTradeEnable { get; set; }

        /// <summary>
        /// Returns the widget's cache dictionary itself, so readers see later updates.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> SecurityFieldDataCache
        {
            get { return _securityFieldDataCache; }
        }

        public bool IsOptionStrategyGroupEnable
        {
            get;
            set;
        }
        /// <summary>
        /// Maps each strategy security to the component securities its values are computed from.
        /// Every grouped-mode path in this class reads it.
        /// </summary>
        public Dictionary<Security, List<Security>> SecurityGroupDic { get; set; } = new Dictionary<Security, List<Security>>();

        public OptionPageSecurityGridWidget()
        {
            _dataGridPanel.OptionDataProvider = _optionDataProvider;
            DisplayName = _name;
        }

        // 从外部设置期权类型
        public void SetSecuritiesType(Dictionary<Security, OptionType> securityTypeDic)
        {
            // Replaces the whole dictionary instead of merging, and keeps the caller's instance.
            _optionDataProvider.SecurityTypeDic = securityTypeDic;
        }

        protected override void DoSubscribe(IEnumerable<Security> securities = null)
        {
            // While the owning window is replaying quotes, nothing is subscribed in either mode.
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
            {
                return;
            }
            if (!IsOptionStrategyGroupEnable)
            {
                base.DoSubscribe();
                return;
            }
            // Only components of displayed OptionStrategy securities found in SecurityGroupDic are
            // gathered here. The set keeps a component shared by several strategies once.
            HashSet<Security> subscribeSecurities = new HashSet<Security>();
            foreach (Security security in DisplayedSecurities)
            {
                if (security.Market == Markets.OptionStrategy)
                {
                    if (SecurityGroupDic.TryGetValue(security, out List<Security> securities1))
                    {
                        foreach (Security security1 in securities1)
                            subscribeSecurities.Add(security1);
                        continue;
                    }
                }
            }
            base.DoSubscribe(subscribeSecurities);
        }

        /// <summary>
        /// In grouped mode each pushed component row is written to its own cache entry. Every
        /// strategy containing that component is then recomputed and written, and the display
        /// indices of changed rows are replotted in one call. Exceptions are logged and swallowed.
        /// </summary>
        protected override void DoSubScribeReply(DataPushJob pushJob, DataResponse rspV2)
        {
            try
            {
                if (!IsOptionStrategyGroupEnable)
                {
                    base.DoSubScribeReply(pushJob, rspV2);
                    return;
                }
                bool anyUpdated = false;
                // Works on a copy so adding prev_close leaves _subscribeFieldSets unchanged.
                // prev_close is added whenever rise_amount is subscribed.
                HashSet<QuoteField> t = new HashSet<QuoteField>(_subscribeFieldSets);
                if (t.Contains(QuoteFields.rise_amount) && !t.Contains(QuoteFields.prev_close))
                {
                    t.Add(QuoteFields.prev_close);
                }
                GenericSubscribePushData data = new GenericSubscribePushData(rspV2 as DataResponseV2, t);
                List<int> updatedRowIndex = new List<int>();
                foreach (var dic in (List<Dictionary<Field, object>>)data.data)
                {
                    // Each pushed row carries its security under full_code. A row without it
                    // throws, and the catch below ends processing of the whole push.
                    Security sec = (Security)dic[QuoteFields.full_code];
                    anyUpdated = UpdateSecurityFieldValue(sec, dic);
                    // 判断是否在显示当中
                    int index = _dataProvider.DisplayedDataOrder.IndexOf(sec);
                    // IndexOf gives -1 for securities outside DisplayedDataOrder, so off-screen
                    // rows are updated in the cache but not replotted.
                    if (anyUpdated && index != -1)
                    {
                        updatedRowIndex.Add(index);
                    }
                    // 组合证券计算
                    var securities = SecurityGroupDic.Where(kvp => kvp.Value.Contains(sec)).Select(kvp => kvp.Key).ToList();
                    // Only the fields present in this pushed row are recomputed. The list is never
                    // empty because the row holds full_code, so the result contains every strategy
                    // in securities.
                    var groupedSecurityDic = CaculateGroupSecurityData(securities, _securityFieldDataCache, dic.Keys.Select(field => (QuoteField)field).ToList());
                    foreach (Security security in securities)
                    {
                        // The indexer can't miss here: each strategy came from a SecurityGroupDic
                        // key and the field list is non-empty.
                        anyUpdated |= UpdateSecurityFieldValue(security, groupedSecurityDic[security]);
                        // 判断是否在显示当中
                        int groupIndex = _dataProvider.DisplayedDataOrder.IndexOf(security);
                        if (anyUpdated && groupIndex != -1)
                        {
                            updatedRowIndex.Add(groupIndex);
                        }
                    }
                }

                if (updatedRowIndex.Count > 0)
                {
                    ReplotSpecificRows(updatedRowIndex);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DoSubScribeReply.SecurityGridWidget");
            }
        }

        /// <summary>
        /// For the first bid and ask price columns, the ref key is overwritten with the cell's
        /// current BackgroundBrushKey, so these cells keep the background already on the cell.
        /// Other fields leave the key as it was.
        /// </summary>
        protected override void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
        {
            // 买卖价需要单独处理，他们的背景色和所在列一致
            if (field.Equals(QuoteFields.ask_price_1) || field.Equals(QuoteFields.bid_price_1))
            {
                backGroundColorKey = cellData.BackgroundBrushKey;
            }
        }

        /// <summary>
        /// Starts from the base list. In grouped mode, when rise_percentage is wanted, it adds
        /// rise_amount plus the one base price matching RiseType.ShowRiseType (prev_close,
        /// pre_settlement or open), then removes every field in NotSupportFields. For example,
        /// PrevSettled mode with [rise_percentage] gives [rise_percentage, rise_amount,
        /// pre_settlement] minus any unsupported entries.
        /// </summary>
        protected override List<QuoteField> GetNeedRequestFields(List<Field> reqFields)
        {
            List<QuoteField> needRqField = base.GetNeedRequestFields(reqFields);
            // 开启了组合策略并且原需求字段中有涨跌幅
            if (IsOptionStrategyGroupEnable && needRqField.Contains(QuoteFields.rise_percentage))
            {
                // 计算需要涨跌额
                if (!needRqField.Contains(QuoteFields.rise_amount))
                {
                    needRqField.Add(QuoteFields.rise_amount);
                }
                // 需要各种计算方式的字段
                if (!needRqField.Contains(QuoteFields.prev_close) && RiseType.ShowRiseType == RiseType.RiseFallModeType.PrevClosed)
                {
                    needRqField.Add(QuoteFields.prev_close);
                }
                if (!needRqField.Contains(QuoteFields.pre_settlement) && RiseType.ShowRiseType == RiseType.RiseFallModeType.PrevSettled)
                {
                    needRqField.Add(QuoteFields.pre_settlement);
                }
                if (!needRqField.Contains(QuoteFields.open) && RiseType.ShowRiseType == RiseType.RiseFallModeType.Open)
                {
                    needRqField.Add(QuoteFields.open);
                }
                needRqField.RemoveAll(item => OptionStrategySecurityHelper.NotSupportFields.Contains(item));
            }
            return needRqField;
        }

        protected override async Task RequestDisplayedDataAsync(List<Security> securitesForRequest, List<Field> reqFields)
        {
            if (!IsOptionStrategyGroupEnable)
            {
                await base.RequestDisplayedDataAsync(securitesForRequest, reqFields);
                return;
            }
            // In grouped mode the request covers the components of every strategy in
            // SecurityGroupDic rather than securitesForRequest.
            HashSet<Security> needRequestSecurities = new HashSet<Security>();
            foreach (var item in SecurityGroupDic)
            {
                foreach (Security security in item.Value)
                {
                    needRequestSecurities.Add(security);
                }
            }
            // 从状态量配置中获取需要请求的行情字段
            List<Field> requestFields = reqFields.ToList();
            List<QuoteField> needRequestFields = GetNeedRequestFields(requestFields);
            // During replay only code and name are requested, replacing the computed list.
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
            {
                needRequestFields = new List<QuoteField>() { QuoteFields.full_code, QuoteFields.security_name };
            }
            RealtimeReplyData replyData = await GetRealtimeReplyDataAsync(needRequestSecurities, needRequestFields).ConfigureAwait(false);
            // The reply is keyed by component. secDataDic holds only displayed securities that are
            // SecurityGroupDic keys, so only strategy rows are passed to the cache here.
            var secDataDic = CaculateGroupSecurityData(DisplayedSecurities, (Dictionary<Security, Dictionary<Field, object>>)replyData.data, needRequestFields);
            CacheRealtimeReplyData(secDataDic, false);

            // 从状态量配置中获取需要请求的敏感性参数字段
            List<QuoteField> senseFields = reqFields.Where(field => OptionCommon.OptionExtDataTypeFields.Contains((QuoteField)field)).Select(field => (QuoteField)field).ToList();
            // Sensitivity fields are the requested fields listed in
            // OptionCommon.OptionExtDataTypeFields. They are fetched for the same component set,
            // cached, and then grouped again by CacheOptionSenseData.
            if (senseFields != null && senseFields.Count > 0)
            {
                SensitiveParameterReplyData senseReplyData = new SensitiveParameterReplyData(
                    await OptionCommon.RequestOptionArgFieldsAsync(needRequestSecurities, senseFields),
                    needRequestSecurities, senseFields
                    );
                CacheRealtimeReplyData(senseReplyData?.data, false);
                CacheOptionSenseData(senseReplyData, senseFields);
            }
            // The event and the full replot run after both requests, whether or not any
            // sensitivity fields were requested.
            RaiseNotifyCustomizedEvent(PaintGridEventType.OptionSenseRequestSuccessEvent);
            // 因为涉及到底层请求出来的数据考虑到期权计算属性的绑定，所以为了保险考虑进行刷新绘制
            ReplotDataGrid();
            CheckSelectedSecurity();
        }

        /// <summary>
        /// 将接口数据结构映射成组合计算数据结构并集中计算（主要是为了数据结构统一且避免同一个组合子证券重复计算）
        /// </summary>
        /// <param name="securityList"></param>
        /// <param name="data"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private Dictionary<Security, Dictionary<Field, object>> CaculateGroupSecurityData(List<Security> securityList, Dictionary<Security, Dictionary<Field, object>> data, List<QuoteField> fields)
        {
            // A null or empty field list returns an empty map before anything else happens.
            // Otherwise rise_amount and rise_percentage are appended to the caller's list in
            // place, so a list passed in grows.
            Dictionary<Security, Dictionary<Field, object>> result = new Dictionary<Security, Dictionary<Field, object>>();
            if (fields == null || !fields.Any())
            {
                return result;
            }
            if (!fields.Contains(QuoteFields.rise_amount))
            {
                fields.Add(QuoteFields.rise_amount);
            }
            if (!fields.Contains(QuoteFields.rise_percentage))
            {
                fields.Add(QuoteFields.rise_percentage);
            }
            // Iterates a copy of securityList. Securities that are not SecurityGroupDic keys are
            // skipped and get no result entry.
            foreach (Security security in securityList.ToList())
            {
                if (SecurityGroupDic.ContainsKey(security))
                {
                    // The cache entry is created when absent, and the same dictionary instance is
                    // put in both the cache and the result before the helper receives it by ref.
                    if (!_securityFieldDataCache.TryGetValue(security, out Dictionary<Field, object> fieldDic))
                    {
                        fieldDic = new Dictionary<Field, object>();
                        _securityFieldDataCache[security] = fieldDic;
                    }
                    result[security] = fieldDic;
                    List<string> mainCodes = new List<string>();
                    // Splits the code on commas and keeps the third part of each piece that has
                    // exactly three colon-separated parts. For example, "a:b:X,c:d:Y" gives [X,
                    // Y], and a piece with two or four parts is ignored.
                    foreach (string str in security.Code.ToString().Split(','))
                    {
                        string[] codeStrs = str.Split(':');
                        if (codeStrs.Length == 3)
                        {
                            mainCodes.Add(codeStrs[2]);
                        }
                    }
                    OptionStrategySecurityHelper.CaculateListGroupSecurityData(SecurityGroupDic[security], mainCodes, fields, data, ref fieldDic);
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing during replay. In grouped mode the argument is replaced by the components
        /// of every strategy in SecurityGroupDic; a List is used, so a component shared by two
        /// strategies is listed twice. Errors are logged, not rethrown.
        /// </summary>
        protected override async Task RequestOptionSenseDataAsync(IEnumerable<Security> requestSecurities)
        {
            try
            {
                if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
                {
                    return;
                }
                List<Security> requestSecuritiesReal = new List<Security>(requestSecurities);
                if (IsOptionStrategyGroupEnable)
                {
                    requestSecuritiesReal.Clear();
                    foreach (var item in SecurityGroupDic)
                    {
                        foreach (Security mainSec in item.Value)
                        {
                            requestSecuritiesReal.Add(mainSec);
                        }
                    }
                }
                await base.RequestOptionSenseDataAsync(requestSecuritiesReal);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "requestOptionArg.OptionPageSecurityGridWidget");
            }
        }

        /// <summary>
        /// In grouped mode the component-keyed sensitivity reply is turned into values for
        /// displayed strategy securities. Each is written with UpdateSecurityFieldValue(...,
        /// false), and only rows that changed and are displayed are replotted.
        /// </summary>
        protected override void CacheOptionSenseData(SensitiveParameterReplyData replyData, List<QuoteField> reqFields)
        {
            if (!IsOptionStrategyGroupEnable)
            {
                base.CacheOptionSenseData(replyData, reqFields);
                return;
            }
            var groupedSecurityCache = CaculateGroupSecurityData(DisplayedSecurities, (Dictionary<Security, Dictionary<Field, object>>)replyData.data, reqFields);
            List<int> updatedRowIndex = new List<int>();
            foreach (var item in groupedSecurityCache)
            {
                bool updated = UpdateSecurityFieldValue(item.Key, item.Value, false);
                var index = _dataProvider.DisplayedDataOrder.IndexOf(item.Key);
                if (updated && index != -1)
                {
                    updatedRowIndex.Add(index);
                }
            }
            if (updatedRowIndex.Count > 0)
            {
                ReplotSpecificRows(updatedRowIndex);
            }
        }

        /// <summary>
        /// Being async void, this handles exceptions from the awaited conversions itself by logging
        /// them. It returns at once when this widget is a Sender, has no group, or has no valid
        /// first selection.
        /// </summary>
        public override async void CheckCastSecurity(Security security)
        {
            try
            {
                if (CastGroupType == WidgetGroupType.Sender || CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity)) return;
                // The selection is also recorded in BrisaLio.DicSecurity under the owning window's
                // ID.
                if (this.GetOwnerWindow() != null)
                {
                    BrisaLio.DicSecurity[this.GetOwnerWindow().ID] = _selectedFirstSecurity;
                }
                if (_parentDependencyObject == null)
                {
                    _parentDependencyObject = BrisaLio.GetNearestLogicalParentWithType<IModuleGroup>(this) as DependencyObject;
                }

                // Visits every ISecuritySettable under the module group. The first two branches
                // skip this widget itself through the groupable != this checks.
                var allSecuritySettablees = BrisaLio.FindLogicChildren<ISecuritySettable>(_parentDependencyObject);
                foreach (var securitySettable in allSecuritySettablees)
                {
                    if (securitySettable is IGroupable)
                    {
                        var groupable = securitySettable as IGroupable;
                        if (groupable.CastGroup == this.CastGroup && groupable != this)
                        {
                            // A same-group chart receiver gets ConvertToNormalSecurity(security,
                            // true) and skips the remaining checks. Other same-group receivers get
                            // the security as passed.
                            if (securitySettable is IRefactoryChartGroup)
                            {
                                Security mainSecurity = await OptionCommon.ConvertToNormalSecurity(security, true);
                                securitySettable.security = mainSecurity;
                                continue;
                            }
                            securitySettable.security = security;
                        }
                        // 左右联动组合接收到期权期现币（期权策略证券）时转换为所属期权行情证券
                        if (groupable.CastGroup == WidgetGroups.NoGroup && groupable != this)
                        {
                            // For an ungrouped receiver, an option security is mapped through
                            // GetTargetSecurityAsync and assigned only when valid and different.
                            // An OptionStrategy security is then converted and assigned without
                            // that check.
                            if (!Security.IsNullOrBad(security) && security.Market.IsOption())
                            {
                                var tmpSec1 = await OptionCommon.GetTargetSecurityAsync(security);
                                if (!Security.IsNullOrBad(tmpSec1) && (securitySettable.security == null || !securitySettable.security.Equals(tmpSec1)))
                                {
                                    securitySettable.security = tmpSec1;
                                }
                            }
                            if (!Security.IsNullOrBad(security) && security.Market == Markets.OptionStrategy)
                            {
                                securitySettable.security = await OptionCommon.ConvertToNormalSecurity(security);
                            }
                        }
                        // An ISecurityGrid whose group is listed in CastGroups also receives the
                        // security, but only when its current one differs. A null CastGroups
                        // counts as no match.
                        if ((CastGroups?.IndexOf(groupable.CastGroup) ?? -1) >= 0 && securitySettable is ISecurityGrid)
                        {
                            if (securitySettable.security == null || !securitySettable.security.Equals(security))
                            {
                                securitySettable.security = security;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Security Paint Grid CheckCastSecurity error:" + ex.ToString());
            }
        }
    }
}
