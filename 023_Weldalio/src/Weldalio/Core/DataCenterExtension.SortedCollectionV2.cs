/*
 * Builds V2 request strings for sorted security collections and for series data, then sends each
 * through DataCenter.RequestDataV2Async. The SortArgs overload picks one of three paths from the
 * sort field: a wencai collection request, an industry-sorted request, or the explicit-argument
 * overload below. Each request assembles tagged segments, joins them with JoinAll, and wraps the
 * result in trace info built with TraceExtension.REGISTER. The request time is filled with
 * DateTime.Now before the request is built, so the trace info always has a time even when the
 * caller passes none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.SnapFlux;

namespace Weldalio.Core
{
    /// <summary>
    /// 通讯接口扩展，提供多种方式的数据请求，使用方式与interface file中的接口一致。
    /// </summary>
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// V2接口：按排序参数请求证券集。问财字段、行业字段与普通行情字段分别走不同的请求。
        /// </summary>
        /// <param name="a_dataSource">查询的目标行情源</param>
        /// <param name="a_sortArgs">排序参数</param>
        /// <param name="a_requester">请求发起方</param>
        /// <param name="a_requestTime">请求开始时间</param>
        /// <returns>请求数据任务</returns>
        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter a_dataCenter,
            int a_dataSource,
            SortArgs a_sortArgs,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            // Defaulted here so that all three delegated calls receive the same timestamp instead
            // of taking their own.
            a_requestTime = a_requestTime ?? DateTime.Now;
            // IwencaiField is tested first, so a wencai field goes to the wencai request even if
            // it would also match the checks below.
            if (a_sortArgs.sort_by is IwencaiField _wencaiField) {
                return await a_dataCenter.RequestWencaiCollectionV2(
                    a_dataSource, a_sortArgs.begin, a_sortArgs.count, _wencaiField, a_sortArgs.order, a_requester, a_requestTime);
            }
            else if (a_sortArgs.sort_by.Equals(QuoteFields.industry)) {
                // The industry field is matched by Equals against QuoteFields.industry and is
                // given the whole SortArgs rather than its unpacked values.
                return await a_dataCenter.RequestIndustrySortedSecuritiesV2(a_dataSource, a_sortArgs, a_requester, a_requestTime);
            }
            else {
                // This argument list matches the explicit overload below, so this is not a
                // recursive call; the field is passed with an as-cast, and the overload then reads
                // FieldID from it.
                return await a_dataCenter.RequestSortedCollectionV2(
                    a_dataSource, a_sortArgs.begin, a_sortArgs.count, a_sortArgs.sort_by as QuoteField, a_sortArgs.order, a_sortArgs.excludeOption, a_sortArgs.excludeCodes, a_sortArgs.excludeBlockIds, a_requester, a_requestTime);
            }
        }

        /// <summary>
        /// V2接口：请求某行情源中序号在a_begin至a_begin+a_count之间的所有证券（即Index），按列a_field排序.
        /// </summary>
        /// <param name="a_dataSource">查询的目标行情源</param>
        /// <param name="a_begin">从指定位置开始向后搜索</param>
        /// <param name="a_count">搜索的个数</param>
        /// <param name="a_field">进行搜索的字段名</param>
        /// <param name="a_order">查询的顺序</param>
        /// <param name="a_excludeOption">排除选项</param>
        /// <param name="a_excludeCodes">指定排除在搜索之外的证券(可以为null)</param>
        /// <param name="a_excludeBlockIds">排除板块的选项</param>
        /// <returns>请求数据任务</returns>
        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter a_dataCenter,
            int a_dataSource,
            int a_begin,
            int a_count,
            QuoteField a_field,
            SortOrder a_order,
            ExcludeOption a_excludeOption = ExcludeOption.None,
            IEnumerable<string> a_excludeCodes = null,
            ExcludeBlockIds a_excludeBlockIds = ExcludeBlockIds.None,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            a_requestTime = a_requestTime ?? DateTime.Now;

            var _subCode = NetProtocolConstV2.QuoteSortedCollection_SubCode;
            var _dataSource = StringTable.GetString783() + a_dataSource.ToString(NetProtocolConst.CultureCodeCHS);
            var _mode = StringTable.GetString784();
            var _begin = $"<begin:{a_begin}>";
            var _count = $"<count:{a_count}>";
            var _fieldCode = $"<field:{a_field.FieldID}>";
            // Only Ascending gives the ascending constant; any other SortOrder value is sent as
            // descending.
            var _order = "<order:" + (a_order.Equals(SortOrder.Ascending) ? NetProtocolConstV2.Sort_Order_Ascending : NetProtocolConstV2.Sort_Order_Descending) + ">";
            // ExcludeOption.None gives an empty value after the tag; any other option is written
            // with its invariant-culture string.
            var _excludeOption = "<exclude:" + (a_excludeOption.Equals(ExcludeOption.None) ? string.Empty : a_excludeOption.ToString(NetProtocolConstV2.Culture_Invariant));
            // A null sequence gives an empty value; for example codes A and B become A, the
            // collection delimiter, then B.
            var _excludeCodes = "<excludecodes:" + (a_excludeCodes == null ? string.Empty : string.Join(NetProtocolConstV2.Colection_Separator_Delimiter, a_excludeCodes));
            // The option's invariant-culture text has every Exclude_BlockIds_Delimiter occurrence
            // removed before it is sent.
            var _excludeBlockIds = "<excludeblocks:" + (a_excludeBlockIds.Equals(ExcludeBlockIds.None) ? string.Empty : a_excludeBlockIds.ToString(NetProtocolConstV2.Culture_Invariant).Replace(NetProtocolConstV2.Exclude_BlockIds_Delimiter, string.Empty));
            string _details = string.Empty;

            // Fields listed in NczjFields get one more merge-into segment, placed after the order
            // segment and before the three exclude segments.
            if (DataCenterExtension.NczjFields.IndexOf(a_field) >= 0) {
                var _mergeInto = JoinPair(NetProtocolConstV2.QuoteCollectionMerge_MergeInto, NetProtocolConstV2.QuoteCollectionMergeIntoDelimiter);

                _details = JoinAll(new string[] {
                         _subCode, _dataSource, _mode, _begin, _count, _fieldCode, _order, _mergeInto, _excludeOption, _excludeCodes, _excludeBlockIds });
            }
            else {
                _details = JoinAll(new string[] {
                         _subCode, _dataSource, _mode, _begin, _count, _fieldCode, _order, _excludeOption, _excludeCodes, _excludeBlockIds });
            }

            // The trace info takes the finished details string, so it has to be built after the
            // branch above.
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);

            return await a_dataCenter.RequestDataV2Async(_details, _traceInfo);
        }

        /// <summary>
        /// V2接口：请求序列数据
        /// </summary>
        /// <param name="a_dataCenter">通讯层implement</param>
        /// <param name="a_security">感兴趣的证券</param>
        /// <param name="a_infoType">序列类型</param>
        /// <param name="a_from">序列开始时间，为DateTime.MinValue时不指定</param>
        /// <param name="a_dataSource">数据源标记，按序列类型重新确定</param>
        /// <param name="a_requester">请求发起方</param>
        /// <param name="a_requestTime">请求开始时间</param>
        /// <returns>请求数据任务</returns>
        public static async Task<DataResponseV2> RequestSeriesV2(this DataCenter a_dataCenter,
                                                            Security a_security,
                                                            InfoType a_infoType,
                                                            DateTime a_from,
                                                            int a_dataSource,
                                                            string a_requester = null,
                                                            DateTime? a_requestTime = null) {
            // Defaulted before the security check, although a bad security returns without using
            // it.
            a_requestTime = a_requestTime ?? DateTime.Now;

            if (Security.IsNullOrBad(a_security)) {
                // A null or bad security yields an empty response, and no request is sent.
                return new DataResponseV2();
            }

            // The caller's data source is always overwritten. It becomes 1 for jalsavan_tape_reading,
            // market_trend_reading and into_kxyd, and 0 for every other info type.
            a_dataSource = (a_infoType == InfoType.jalsavan_tape_reading || a_infoType == InfoType.market_trend_reading || a_infoType == InfoType.into_kxyd) ? 1 : 0;

            var _subCode = NetProtocolConstV2.Series_SubCode;
            // The market segment uses the security's Market, formatted with the same template that
            // other requests in this class use for a market ID.
            var _market = string.Format(StringTable.GetString437(), a_security.Market);
            var _code = string.Format(StringTable.GetString793(), a_security.Code);
            // The info type is sent as its integer enum value.
            var _infoType = $"<infotype:{(int)a_infoType}>";
            // This cached segment is kept when a_from is DateTime.MinValue, meaning no start time
            // is given.
            var _from = StringTable.CachedString1106();
            if (a_from != DateTime.MinValue) {
                // Any other start time is converted to a Unix timestamp by WeldalioHelper.
                _from = $"<from:{WeldalioHelper.DateTimeToUnixTimeStamp(a_from)}>";
            }
            // This uses the overwritten data source, so a value of 0 or 1 comes from the info
            // type, never from the caller.
            var _dataSource = $"<datasource:{a_dataSource}>";

            // The segments are joined in a fixed order: sub code, market, code, info type, from,
            // and data source.
            var _details = JoinAll(new string[] { _subCode, _market, _code, _infoType, _from, _dataSource });
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);
            return await a_dataCenter.RequestDataV2Async(_details, _traceInfo);
        }
    }
}
