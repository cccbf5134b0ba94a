using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.SnapFlux;

namespace Weldalio.Core
{
    /// <summary>
    /// 通讯接口扩展，提供多种方式的数据请求，使用方式与interface file中的接口一致。
    /// </summary>
    public static partial class DataCenterExtension {
        /// <summary>
        /// Request security data through the V3 interface.
        /// </summary>
        /// <param name="t_dataCenter">this</param>
        /// <param name="a_extra">Value appended to the extra part of the command.</param>
        /// <param name="a_item">Value appended to the item part of the command.</param>
        /// <param name="a_requester">Requester name.</param>
        /// <param name="a_requestTime">Request time.</param>
        /// <returns></returns>
        public static async Task<Weldalio.Core.Protocols.DataResponseV3> RequestSecurityDataV3(this DataCenter t_dataCenter,
            string a_extra,
            string a_item,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            // Default to the local time at the call, so each trace records when the request was
            // built unless the caller passes an earlier start time.
            a_requestTime = a_requestTime ?? DateTime.Now;
            var _header = StringTable.CachedString1109();
            var _item = StringTable.GetString438() + a_item;
            var _first = StringTable.CachedString1110();
            var _extra = StringTable.CachedString1111() + a_extra;
            var _second = StringTable.CachedString1112();
            var _third = StringTable.CachedString1113();
            var _fourth = StringTable.CachedString1114();
            var _fifth = StringTable.CachedString1115();

            // The parts are joined in this fixed order, and the item and extra values sit in the
            // second and fourth places of the command. Reordering this array changes the command
            // string sent to the data center.
            var _details = JoinWithSeparator(new string[] { _header, _item, _first, _extra, _second, _third, _fourth, _fifth });
            // The trace is built from the final command string, so it always matches what is
            // actually sent.
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);
            return await t_dataCenter.RequestDataV3Async(_details, _traceInfo);
        }

        /// <summary>
        /// Request market data through the V2 interface.
        /// </summary>
        /// <param name="t_dataCenter">this</param>
        /// <param name="a_market">Interested Market.</param>
        /// <param name="a_limit">Maximum amount of results.</param>
        /// <param name="a_requester">Requester name.</param>
        /// <param name="a_requestTime">Request time.</param>
        /// <returns></returns>
        public static async Task<Weldalio.Core.Protocols.DataResponseV2> RequestMarketDataV2(this DataCenter t_dataCenter,
            Market a_market,
            int a_limit,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            // A null or bad market returns an empty response at once. Nothing is sent and no trace
            // is registered, so callers must handle an empty response as well as a failed one.
            if (Market.IsNullOrBad(a_market)) {
                return new Weldalio.Core.Protocols.DataResponseV2();
            }
            a_requestTime = a_requestTime ?? DateTime.Now;
            var _subCode = StringTable.CachedString1116();
            // The single market is wrapped in an array only to reuse the collection join. With one
            // element no separator appears, so the value is just the market's string form.
            var _market = JoinPair(StringTable.Text81(), string.Join(MiscConst.CollectionSeparator, new object[] { a_market }));
            var _limit = string.Format(StringTable.CachedString1117(), a_limit);

            // This command uses JoinAll, not JoinWithSeparator like the V3 requests.
            var _details = JoinAll(new string[] { _subCode, _market, _limit });
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);
            return await t_dataCenter.RequestDataV2Async(_details, _traceInfo);
        }

        /// <summary>
        /// Request market data through the V3 interface.
        /// </summary>
        /// <param name="t_dataCenter">this</param>
        /// <param name="a_market">Interested Market.</param>
        /// <param name="a_limit">Maximum amount of results.</param>
        /// <param name="a_cursor">Position to continue from, may be null.</param>
        /// <param name="a_codes">Codes of interested securities, may be null.</param>
        /// <param name="a_blockIds">Interested block ids, may be null.</param>
        /// <param name="a_requester">Requester name.</param>
        /// <param name="a_requestTime">Request time.</param>
        /// <returns></returns>
        public static async Task<Weldalio.Core.Protocols.DataResponseV3> RequestMarketDataV3(this DataCenter t_dataCenter,
            Market a_market,
            int a_limit,
            long? a_cursor,
            IEnumerable<Code> a_codes,
            List<string> a_blockIds,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            // Same early exit as the V2 market request: a null or bad market sends nothing and
            // returns an empty response.
            if (Market.IsNullOrBad(a_market)) {
                return new Weldalio.Core.Protocols.DataResponseV3();
            }
            a_requestTime = a_requestTime ?? DateTime.Now;
            // Every call takes a fresh instance id from InstanceIDProvider. Two otherwise
            // identical requests therefore produce different command strings.
            int _instanceId = InstanceIDProvider.GetNext();
            var _instance = string.Format(StringTable.GetString447(), _instanceId);
            var _subCode = StringTable.CachedString1118();
            var _scope = StringTable.CachedString1119();
            // The market is written by Info.OldID, not by its own string form as in the V2
            // request. The codes part below uses the same OldID, so both must change together.
            var _market = string.Format(StringTable.GetString437(), a_market.Info.OldID);
            // A null code sequence leaves this part null. An empty sequence still produces a codes
            // part with an empty list.
            var _codes = a_codes == null ? null : string.Format(StringTable.GetString449(), a_market.Info.OldID, JoinEnumerable(a_codes.Select(_code => _code.ToString())));
            var _limit = string.Format(StringTable.CachedString1117(), a_limit);
            // The cursor part exists only when a value is given, so the first page is requested by
            // passing null.
            var _cursor = !a_cursor.HasValue ? null : string.Format(StringTable.CachedString1120(), a_cursor);
            var _blockIds = a_blockIds == null ? null : JoinMarkedList(StringTable.GetString439(), a_blockIds, MiscConst.CollectionSeparator);

            // Codes, cursor and block ids may be null here. They are handed to JoinWithSeparator
            // as they are, so that method must accept null entries.
            var _details = JoinWithSeparator(new string[] { _instance, _subCode, _scope, _market, _codes, _limit, _cursor, _blockIds });
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);
            return await t_dataCenter.RequestDataV3Async(_details, _traceInfo);
        }

        /// <summary>
        /// Request collection data to get securities filter by given index range, without exclude settings.
        /// </summary>
        /// <param name="t_dataCenter">this</param>
        /// <param name="t_dataSource">The Instance be trying to request.</param>
        /// <param name="a_begin">Beginning index in all securities sorted by the field.</param>
        /// <param name="a_count">Amount from beginning.</param>
        /// <param name="a_field">The field used to sort.</param>
        /// <param name="a_order">Order of the sorted result.</param>
        /// <param name="a_requester">Requester name.</param>
        /// <param name="a_requestTime">Request time.</param>
        /// <returns></returns>
        public static async Task<Weldalio.Core.Protocols.DataResponseV2> RequestSortedSecuritiesV2(this DataCenter t_dataCenter,
            int t_dataSource,
            int a_begin,
            int a_count,
            Weldalio.Core.QuoteField a_field,
            SortOrder a_order,
            string a_requester = null,
            DateTime? a_requestTime = null) {
            a_requestTime = a_requestTime ?? DateTime.Now;
            var _subCode = NetProtocolConstV2.QuoteSortedCollection_SubCode;
            // The data source number is formatted with a fixed culture, so the digits do not
            // depend on the machine's locale.
            var _dataSource = StringTable.GetString783() + t_dataSource.ToString(MiscConst.CultureCodeCHS);
            var _mode = StringTable.GetString784();
            var _begin = $"<begin:{a_begin}>";
            var _count = $"<count:{a_count}>";
            var _fieldCode = $"<field:{a_field.FieldID}>";
            var _order = "<order:" + (a_order == SortOrder.Ascending ? NetProtocolConstV2.Sort_Order_Ascending : NetProtocolConstV2.Sort_Order_Descending) + ">";
            var _details = string.Empty;

            // Fields in NczjFields also get the merge-into pair, placed right after the order
            // part. All other fields send the command without it.
            if (NczjFields.IndexOf(a_field) >= 0) {
                var _mergeInto = JoinPair(NetProtocolConstV2.QuoteCollectionMerge_MergeInto, NetProtocolConstV2.QuoteCollectionMergeIntoDelimiter);
                _details = JoinAll(new string[] {
                    _subCode, _dataSource, _mode, _begin, _count, _fieldCode, _order, _mergeInto });
            }
            else {
                _details = JoinAll(new string[] {
                    _subCode, _dataSource, _mode, _begin, _count, _fieldCode, _order });
            }
            var _traceInfo = CreateHqStatisticTraceInfo(_details, a_requester, a_requestTime, TraceExtension.REGISTER);
            return await t_dataCenter.RequestDataV2Async(_details, _traceInfo);
        }
    }
}
