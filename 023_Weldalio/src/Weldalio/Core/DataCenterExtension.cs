/*
 * Extension methods on DataCenter that send asynchronous quote requests: market stock lists,
 * large-order and tick trade history, trend, transaction detail, info files, and block and
 * industry lookups. Most methods pass their arguments to a matching ...TaskV2 method on
 * DataCenter. When that awaited result is null, they return a new empty DataResponseV2 instead, so
 * callers get an object rather than null. The trade-history wrappers build a FilterOption sorted
 * by ot_time in descending order and limited to the requested count. They choose the field list by
 * checking whether GetActualSecurityV2 maps the security to UsaTAS, and they replace an empty
 * pageId with the method's own name. The only shared state is the read-only IndustryFields list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        private const int DefaultPageSize = 20;

        /// <summary>
        /// Fixed field list that the large-order history overloads send in place of the caller's
        /// fields when the mapped security matches UsaTAS. The same list instance is passed on
        /// every such call; it is not copied.
        /// </summary>
        private static readonly List<QuoteField> IndustryFields = new List<QuoteField> {
            QuoteField.ot_id,
            QuoteField.ot_time,
            QuoteField.ot_price,
            QuoteField.ot_volume,
            QuoteField.ot_amount,
            QuoteField.ot_direct,
            QuoteField.ot_type,
        };

        /// <summary>
        /// Remaps some US listings onto their Bats market and keeps the code. NYSE and AMEX go to
        /// UsaBatsNyse; NasdaqS and NasdaqQ go to UsaBatsNsdq. For example, a UsaNyse security with
        /// code X becomes new Security(UsaBatsNyse, X). The trade-history and trend methods below
        /// call this before they test the market.
        /// </summary>
        public static Security GetActualSecurityV2(Security sourceSecurity)
        {
            // Starting from the input means any market outside the four remapped ones returns the
            // very same Security reference, not a copy.
            Security newSecurity = sourceSecurity;
            if (sourceSecurity.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
            {
                newSecurity = new Security(Markets.UsaBatsNyse, sourceSecurity.Code);
            }
            else if (sourceSecurity.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
            {
                newSecurity = new Security(Markets.UsaBatsNsdq, sourceSecurity.Code);
            }

            return newSecurity;
        }
        /// <summary>
        /// 获得市场下所有股票
        /// </summary>
        /// <param name="market">市场</param>
        public static async Task<StockNameData[]> RequestMarketStockNames(this DataCenter data_center, Market market, string real = "", string history = "", string baseStr = "",
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Collects the results; on the failure path it is returned still empty.
            var list = new List<StockNameData>();
            var data_response = await data_center.RequestMarketStockNamesAsync(market, real, history, baseStr, pageId, businessSendTime);
            // A null response or any error code other than Success gives an empty array, so
            // callers cannot tell a failure from a market with no stocks.
            if (data_response is null || data_response.error_code != ErrorCode.Success)
                return list.ToArray();
            var dates = data_response.request_time.DataArray.Items;
            // The row count comes from the request_time array only. The codes and names arrays are
            // read at the same index i, so the loop relies on all three arrays lining up item by
            // item.
            var count = data_response.request_time.DataArray.Items.Count();
            var codes = data_response.stock_codes.DataArray.Items;
            var names = data_response.stock_names.DataArray.Items;
            for (var i = 0; i < count; i++)
            {
                // Each time item is cast straight to DateTime, so the items in the request_time
                // array are expected to hold DateTime values.
                var stockNameData = new StockNameData { stock_code = codes[i], stock_name = names[i], Time = (DateTime)dates[i] };
                list.Add(stockNameData);
            }
            return list.ToArray();
        }
        /// <summary>
        /// 买卖盘队列，[TerminalOnly]
        /// </summary>
        public static async Task<DataResponseV2> RequestBidAsk500Rank(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
        {
            // Requests the latest 500 rows, newest first, using the current local time as the end
            // time and only the price field. The 500-row limit reaches the server only through the
            // serialized filter.
            FilterOption option = new FilterOption();

            option.SortField = (UInt32)QuoteField.ot_time;
            option.Count = 500;
            option.SortOrder = SortOrder.Desc;

            return await data_center.RequestTradeHistoryV2(security,
                DateTime.Now,
                QuoteField.price.ToSingleCollection(),
                filter: FilterOption.Serialize(option), pageId: pageId, businessSendTime: businessSendTime);
        }

        /// <summary>
        /// 请求买卖盘大单历史
        /// </summary>
        /// <param name="endtime">结束时间，格式为20180808</param>
        /// <param name="count">条数</param>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security, DateTime endtime, int count,
            [NotNull]ICollection<QuoteField> fields, string date = null, bool is_detail = false, string filter = null, string pageId = "", DateTime? businessSendTime = null)
        {
            // The filter asks for count rows sorted by ot_time, newest first. This overload always
            // sends this serialized option and does not use the filter argument. The int overload
            // below uses a non-null caller filter instead.
            FilterOption option = new FilterOption();

            option.SortField = (UInt32)QuoteField.ot_time;
            option.Count = count;
            option.SortOrder = SortOrder.Desc;

            List<QuoteField> real_fields;
            // The test runs on the remapped security, so NYSE, AMEX and Nasdaq listings are
            // compared as their Bats equivalents. If it matches UsaTAS, the caller's fields are
            // dropped and IndustryFields is sent.
            if (GetActualSecurityV2(security).IsEqualWithTarget(Markets.UsaTAS))
            {
                // 美国大单包含datetime格式的数据，需要加到请求中
                real_fields = IndustryFields;
            }
            else
            {
                // 其他市场大单包含的datetime以UINT64的格式包含在了fields里面
                real_fields = fields.ToList();
            }

            // The count is not passed as a separate argument here; it travels only inside the
            // serialized filter. An empty pageId becomes "RequestTradeHistoryV2", while null or
            // any other value passes through unchanged.
            return await data_center.RequestTradeHistoryV2(security, endtime, real_fields, date: date, is_detail: is_detail,
                filter: FilterOption.Serialize(option), pageId: pageId == "" ? "RequestTradeHistoryV2" : pageId, businessSendTime: businessSendTime);
        }
        /// <summary>
        /// 请求买卖盘大单历史
        /// </summary>
        /// <param name="endtime">结束时间，格式为20180808</param>
        /// <param name="count">条数</param>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security, int endtime, int count,
            [NotNull]ICollection<QuoteField> fields, string date = null, bool is_detail = false, string filter = null, string pageId = "", DateTime? businessSendTime = null)
        {
            // Same sort and count setup as the DateTime overload. In this overload the option is
            // only a fallback, used when no filter string is supplied.
            FilterOption option = new FilterOption();

            option.SortField = (UInt32)QuoteField.ot_time;
            option.Count = count;
            option.SortOrder = SortOrder.Desc;

            List<QuoteField> real_fields;
            // The field choice is identical to the DateTime overload: IndustryFields when the
            // remapped security matches UsaTAS, otherwise a copy of the caller's fields.
            if (GetActualSecurityV2(security).IsEqualWithTarget(Markets.UsaTAS))
            {
                // 美国大单包含datetime格式的数据，需要加到请求中
                real_fields = IndustryFields;
            }
            else
            {
                // 其他市场大单包含的datetime以UINT64的格式包含在了fields里面
                real_fields = fields.ToList();
            }

            // filter ?? Serialize(option) means an empty, non-null filter string is still sent as
            // given. Only null falls back to the time-sorted option with count.
            return await data_center.RequestTradeHistoryV2(security, endtime, real_fields, date: date, is_detail: is_detail,
                filter: filter ?? FilterOption.Serialize(option), pageId: pageId == "" ? "RequestTradeHistoryV2" : pageId, businessSendTime: businessSendTime);
        }

        /// <summary>
        /// 请求成交历史（TAS历史Tick数据）
        /// </summary>
        /// <param name="endtime">结束时间，格式为20180808</param>
        /// <param name="count">条数</param>
        /// <param name="fields">需要请求的字段</param>
        /// <param name="is_detail">是否需要明细。TAS的是明细数据，为true，TAB为false</param>
        public static async Task<DataResponseV2> RequestTASTradeHistoryV2(this DataCenter data_center, Security security,
            DateTime endtime, int count, [NotNull]ICollection<QuoteField> fields, string date = null, bool is_detail = false, string pageId = "", DateTime? businessSendTime = null)
        {
            // Only the exact empty string is replaced by "RequestTASTradeHistoryV2"; null is
            // passed on as null.
            var pageIdTemp = pageId == "" ? "RequestTASTradeHistoryV2" : pageId;
            List<QuoteField> real_fields;
            // For UsaTAS securities a fresh 15-field list is built on every call, and the caller's
            // fields are ignored. For all other markets, a copy of the caller's fields is used.
            if (GetActualSecurityV2(security).IsEqualWithTarget(Markets.UsaTAS))
            {
                // 美国TAS包含datetime格式的数据，需要加到请求中
                real_fields = new List<QuoteField> {
                    QuoteField.datetime,
                    QuoteField.price,
                    QuoteField.volume,
                    QuoteField.transaction_type,
                    QuoteField.exchange_code,
                    QuoteField.amount,
                    QuoteField.tra_id,
                    QuoteField.average_price,
                    QuoteField.business_flag,
                    QuoteField.business_sign,
                    QuoteField.DealReason,
                    QuoteField.TradeExchangePriceChangeType,
                    QuoteField.FiveExchangePriceChangeType,
                    QuoteField.ClosePriceExchangeTradePriceChangeType,
                    QuoteField.ClosePriceFiveExchangePriceChangeType,
                };
            }
            else
            {
                // 其他市场大单包含的datetime以UINT64的格式包含在了fields里面
                real_fields = fields.ToList();
            }

            // The count and the chosen field list are passed on with the DateTime end time. The
            // is_detail flag is forwarded unchanged, so the caller selects TAS detail (true) or
            // TAB (false).
            return await data_center.RequestTradeHistoryV2(security, endtime, count, real_fields, date: date, is_detail: is_detail, pageId: pageIdTemp, businessSendTime: businessSendTime);
        }

        /// <summary>
        /// 请求成交历史（TAS历史Tick数据）
        /// </summary>
        /// <param name="endtime">结束时间，格式为算法为：((hour * 100 + minute) * 100 + second) * 1000 + millsecond。记录当日小时时间</param>
        /// <param name="count">条数</param>
        /// <param name="fields">需要请求的字段</param>
        /// <param name="is_detail">是否需要明细。TAS的是明细数据，为true，TAB为false</param>
        public static async Task<DataResponseV2> RequestTASTradeHistoryV2(this DataCenter data_center, Security security,
            int endtime, int count, [NotNull]ICollection<QuoteField> fields, string date = null, bool is_detail = false, string pageId = "", DateTime? businessSendTime = null)
        {
            // The int end time packs the time of day. For example, 09:30:15.250 gives ((9 * 100 +
            // 30) * 100 + 15) * 1000 + 250 = 93015250.
            var pageIdTemp = pageId == "" ? "RequestTASTradeHistoryV2" : pageId;
            List<QuoteField> real_fields;
            // The field choice matches the DateTime TAS overload: 15 fixed fields for UsaTAS,
            // otherwise a copy of the caller's fields.
            if (GetActualSecurityV2(security).IsEqualWithTarget(Markets.UsaTAS))
            {
                // 美国TAS包含datetime格式的数据，需要加到请求中
                real_fields = new List<QuoteField> {
                    QuoteField.datetime,
                    QuoteField.price,
                    QuoteField.volume,
                    QuoteField.transaction_type,
                    QuoteField.exchange_code,
                    QuoteField.amount,
                    QuoteField.tra_id,
                    QuoteField.average_price,
                    QuoteField.business_flag,
                    QuoteField.business_sign,
                   QuoteField.DealReason,
                    QuoteField.TradeExchangePriceChangeType,
                    QuoteField.FiveExchangePriceChangeType,
                    QuoteField.ClosePriceExchangeTradePriceChangeType,
                    QuoteField.ClosePriceFiveExchangePriceChangeType,
                };
            }
            else
            {
                // 其他市场大单包含的datetime以UINT64的格式包含在了fields里面
                real_fields = fields.ToList();
            }

            // The int end time, count and chosen fields are forwarded. businessSendTime is passed
            // as null here whatever value the caller gave.
            return await data_center.RequestTradeHistoryV2(security, endtime, count, real_fields, date: date, is_detail: is_detail, pageId: pageIdTemp, businessSendTime: null);
        }

        /// <summary>
        /// 获取走势数据
        /// </summary>
        public static async Task<DataResponseV2> RequestTrendV2(this DataCenter data_center, int reuqest_id, Security security, string date,
            [NotNull]IEnumerable<QuoteField> fields, bool IsAutoAddBaseId = true, string pageId = "", DateTime? businessSendTime = null)
        {
            // The caller supplies the request id directly. The fields are copied with ToList
            // before sending, and a null result becomes an empty response.
            return (await data_center.RequestTrendTaskV2(reuqest_id, security, date, fields.ToList(), IsAutoAddBaseId, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 获取多个证券的走势数据
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestTrendV2(this DataCenter data_center, Security security, string date,
            [NotNull]IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
        {
            // The request id is 2 when the remapped security's market equals UsaTAB, and 1
            // otherwise. A security already in UsaTAB is not one of the four remapped markets, so
            // it keeps its market and gets 2.
            var requset_id = GetActualSecurityV2(security).Market == Markets.UsaTAB ? 2 : 1;
            // The single response is wrapped in a one-element array, so the sequence always holds
            // exactly one item and never null. IsAutoAddBaseId is always true on this path.
            return new[] { (await data_center.RequestTrendTaskV2(requset_id, security, date, fields.ToList(), true, pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2() };
        }
        ///<summary>
        ///获取实时交易数据
        ///</summary>
        ///<param name="security">证券详情[Security](xref:Weldalio.Core.Security)</param>
        ///<param name="fields">字段</param>
        ///<param name="start_time">开始日期</param>
        ///<param name="end_time">结束日期</param>
        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security, [NotNull]IEnumerable<QuoteField> fields, DateTime start_time, DateTime end_time, string pageId = "", DateTime? businessSendTime = null)
        {
            // Both DateTime bounds are converted to Unix milliseconds before the call. For
            // example, 1970-01-01 00:00:01 UTC gives 1000.
            return (await data_center.RequestTransactionDetailTaskV2(security, fields.ToList(), (UInt64)start_time.ToUnixTimeMilliseconds(), (UInt64)end_time.ToUnixTimeMilliseconds(), pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <param name="end_time">指"分笔"的结束时间。数字</param>
        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security, [NotNull]IEnumerable<QuoteField> fields, Int32 Count, DateTime end_time, string pageId = "", DateTime? businessSendTime = null)
        {
            // The count fills the slot that the start time uses in the other overloads, and the
            // end time is still converted to Unix milliseconds. Convert.ToUInt64 throws
            // OverflowException for a negative Count.
            return (await data_center.RequestTransactionDetailTaskV2(security, fields.ToList(), Convert.ToUInt64(Count), (UInt64)end_time.ToUnixTimeMilliseconds(), pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// ☆获取实时交易数据
        /// </summary>
        /// <param name="security">证券[Security](xref:Weldalio.Core.Security)</param>
        /// <param name="fields">字段</param>
        /// <param name="start_time">开始日期</param>
        /// <param name="end_time">结束日期</param>
        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security,
            [NotNull]IEnumerable<QuoteField> fields, long start_time, long end_time, string pageId = "", DateTime? businessSendTime = null)
        {
            // The long bounds are cast straight to UInt64 with no conversion, so the caller must
            // already supply them in the units the task method expects.
            return (await data_center.RequestTransactionDetailTaskV2(security, fields.ToList(), (UInt64)start_time, (UInt64)end_time, pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 正股关联证券
        /// </summary>
        /// <param name="sort_begin">排序起始位置</param>
        /// <param name="sort_count">数量</param>
        public static async Task<DataResponseV2> RequestRelatedSecuritiesV2(this DataCenter data_center, Security security,
            int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
        {
            // The sort field travels as the numeric value of its QuoteField enum member.
            // sort_begin and sort_count pick the window of the sorted result.
            return (await data_center.RequestRelatedSecuritiesTaskV2(security, sort_begin, sort_count, (UInt32)sort_field, sort_order, pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// Base64信息文件下载
        /// </summary>
        public static async Task<DataResponseV2> RequestInfoServerFileBase64V2(this DataCenter data_center, string base64_path, string pageId = "", DateTime? businessSendTime = null)
        {
            // Plain pass-through. Only a null task result is replaced, with an empty response.
            return (await data_center.RequestInfoFileBase64TaskV2(base64_path, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 基于dll路径的Base64信息文件下载
        /// </summary>
        public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, string path, string pageId = "", DateTime? businessSendTime = null)
        {
            // Takes a path, unlike the file_id overload below; both return an empty response when
            // the task result is null.
            return (await data_center.RequestInfoFileTaskV2(path, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 关联正股
        /// </summary>
        public static async Task<DataResponseV2> RequestStockLinkV2(this DataCenter data_center, string pageId = "", DateTime? businessSendTime = null)
        {
            // Takes no security argument; only the page id and send time are forwarded.
            return (await data_center.RequestStockLinkTaskV2(pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 市场维护检查
        /// </summary>
        /// <param name="timeIndex">请求方首次调用本接口时，传入一个字符串。比如日期或者空字符串；下次调用需要传入上次调用的响应值timeIndex。服务端将根据这个timeIndex判断是否执行维护任务。</param>
        public static async Task<DataResponseV2> RequestMarketCheck(this DataCenter data_center, string market, string timeIndex, string pageId = "", DateTime? businessSendTime = null)
        {
            // The market is a string here, unlike the Market type used by the other methods.
            // timeIndex is forwarded unchanged, and the caller keeps the value from the response
            // for the next call.
            return (await data_center.RequestMarketCheckTaskV2(market, timeIndex, pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 基于file_id的Base64信息文件下载
        /// </summary>
        public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, UInt32 file_id, string pageId = "", DateTime? businessSendTime = null)
        {
            // Chosen over the path overload when a UInt32 file id is given; a null task result
            // again becomes an empty response.
            return (await data_center.RequestInfoFileTaskV2(file_id, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 最新的时间信息
        /// </summary>
        public static async Task<DataResponseV2> RequestTodayTimeInfoV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
        {
            // Sends only the security and tracking arguments; a null result becomes an empty
            // response.
            return (await data_center.RequestTodayTimeInfoTaskV2(security, pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 盘中交易数据（美股才有）
        /// </summary>
        public static async Task<DataResponseV2> RequestUSABeforeOrAfterV2(this DataCenter data_center, Security security, string start, string end, [NotNull]IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
        {
            // The start and end strings are forwarded unparsed. The fields are copied with ToList
            // before the call.
            return (await data_center.RequestUSABeforeOrAfterTaskV2(security, start, end, fields.ToList(), pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 行情的ini配置文件
        /// </summary>
        /// <param name="versionFlag">行情数据的ini版本文件，用于配置地址</param>
        public static async Task<DataResponseV2> RequestMarketIniFileV2(this DataCenter data_center, Market market, Int32 versionFlag = 0, string pageId = "", DateTime? businessSendTime = null)
        {
            // versionFlag defaults to 0 and is forwarded unchanged together with the market.
            return (await data_center.RequestMarketIniFileTaskV2(market, versionFlag, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 二扩
        /// </summary>
        public static async Task<DataResponseV2> RequestDetailsIndustry(this DataCenter dataCenter, Security security,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Uses the parameter name dataCenter instead of data_center, but follows the same
            // pass-through pattern with the null-to-empty fallback.
            return (await dataCenter.RequestDetailsIndustryTaskV2(security, pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 请求股票的行业名称
        /// </summary>
        public static async Task<DataResponseV2> RequestIndustryNameV2(this DataCenter data_center, [NotNull]IEnumerable<Security> securities,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // The securities sequence is passed as given, not copied, unlike the field lists
            // above.
            return (await data_center.RequestIndustryNameTaskV2(securities, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// ☆请求行业名称,用于新闻等对行业名称的批量转换
        /// </summary>
        public static async Task<DataResponseV2> RequestBelongIndustryNameV2(this DataCenter data_center, [NotNull]IEnumerable<Security> securities,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Same shape as RequestIndustryNameV2 but calls the belong-industry task.
            return (await data_center.RequestBelongIndustryNameTaskV2(securities, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// ☆请求期权期货关联证券
        /// </summary>
        public static async Task<DataResponseV2> RequestFutureLinkedSecuritiesV2(this DataCenter data_center, [NotNull]IEnumerable<Security> securities,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // The securities sequence is forwarded as given, and a null result becomes an empty
            // response.
            return (await data_center.RequestFutureLinkedSecuritiesTaskV2(securities, pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 获取证券所在的板块名称
        /// </summary>
        public static async Task<DataResponseV2> RequestSecurityBlockNamesV2(this DataCenter data_center, Security security,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Takes a single security; only a null task result is replaced, with an empty
            // response.
            return (await data_center.RequestSecurityBlockNamesTaskV2(security, pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 二扩，期权期货相关的新闻内容
        /// </summary>
        public static async Task<DataResponseV2> RequestFutureStockRelativeContentV2(this DataCenter data_center,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Takes no security or filter; only the page id and send time are forwarded.
            return (await data_center.RequestFutureStockRelativeContentTaskV2(pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 获取相关证券,支持沪港深
        /// </summary>
        public static async Task<DataResponseV2> RequestAHRelativeSecurityV2(this DataCenter data_center, Security security,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Takes a single security, which is forwarded unchanged to the task method.
            return (await data_center.RequestAHRelativeSecurityTaskV2(security, pageId, businessSendTime)) ?? new DataResponseV2();
        }

        /// <summary>
        /// 获取板块信息
        /// </summary>
        public static async Task<DataResponseV2> RequestBlockContentV2(this DataCenter data_center, UInt32 block_id, string pageId = "", DateTime? businessSendTime = null)
        {
            // The block id is a UInt32 here, while the sorted-securities overload below takes an
            // Int32 block id.
            return (await data_center.RequestBlockContentTaskV2(block_id, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 根据块名称获取块ID
        /// </summary>
        public static async Task<DataResponseV2> RequestBlockIDV2(this DataCenter data_center, string block_name,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // Looks a block up by name; the name string is forwarded unchanged.
            return (await data_center.RequestBlockIDTaskV2(block_name, pageId, businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// 请求板块下已排序的证券列表
        /// </summary>
        public static async Task<DataResponseV2> RequestIndustrySortedSecuritiesV2(this DataCenter data_center, Int32 block_id,
            [NotNull] SortArgs args, string pageId = "", DateTime? businessSendTime = null)
        {
            // The sort arguments are forwarded unchanged together with the Int32 block id.
            return (await data_center.RequestIndustrySortedSecuritiesTaskV2(block_id, args, pageId: pageId, businessSendTime: businessSendTime)) ?? new DataResponseV2();
        }
        /// <summary>
        /// ☆异步发送"请求板块下已排序的证券列表"请求
        /// </summary>
        public static async Task<DataResponseV2> RequestIndustrySortedSecuritiesV2(this DataCenter data_center, [NotNull] IEnumerable<Security> securities,
            SortArgs args, string pageId = "", DateTime? businessSendTime = null)
        {
            // This overload sorts an explicit set of securities instead of a block's members. The
            // sequence is forwarded without copying, and a null result becomes an empty response.
            return (await data_center.RequestIndustrySortedSecuritiesTaskV2(securities, args, pageId, businessSendTime)) ?? new DataResponseV2();
        }
    }
}
