/*
 * Builds and sends market-data requests and push subscriptions as extension methods on DataCenter.
 * Request methods fill an UltiDataSession with tagged entries (securities, fields, time bounds,
 * extra parameters), pair it with an UltiDataHead carrying a business id and identifiers, and pass
 * both to RequestDataV1Async. Subscription methods group securities by market and write the market
 * and its codes into a CodeSubscriptionRequest. They then join its payload parts after a generated
 * name into one pipe-separated body, which goes to SubscribeDataV1Async with the head under a
 * fixed key. Static lists and maps hold field groups, request ids and per-type source values for
 * the rest of the partial class.
 */
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Infrastructure.HttpClients;
using Weldalio.Measurablity;
using Weldalio.New.Internals;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Fixed field groups kept as static lists. The references are readonly, but the list
        /// contents can still be changed by any code that reaches them.
        /// </summary>
        private static readonly List<QuoteField> BlockAccerFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.BLOCK_ACCER,
        };

        private static readonly List<QuoteField> ZhangDiFuFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.ZHANGDIFU_5D,
            Weldalio.Core.QuoteFields.ZHANGDIFU_10D,
            Weldalio.Core.QuoteFields.ZHANGDIFU_20D
        };

        private static readonly List<QuoteField> IndustryFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.industry,
        };

        private static readonly List<QuoteField> PositionFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.pre_posistion,
            Weldalio.Core.QuoteFields.position_increase_daily,
        };

        private static readonly List<QuoteField> CdrFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.CDR_YJL,
        };

        /// <summary>
        /// Unlike the other field groups, this one is internal, so other types in the assembly can
        /// read it.
        /// </summary>
        internal static readonly List<QuoteField> NczjFields = new System.Collections.Generic.List<QuoteField>
        {
            Weldalio.Core.QuoteFields.NCZJ,
        };

        /// <summary>
        /// Request id groups. These fields are not readonly, so the list references themselves can
        /// be replaced at run time.
        /// </summary>
        private static List<int> DefaultRequestIds = new System.Collections.Generic.List<System.Int32>
        {
            200, 201, 202,
        };

        private static List<int> FirstModeRequestIds = new System.Collections.Generic.List<System.Int32>
        {
            210, 211, 212, 213,
        };

        private static List<int> SecondModeRequestIds = new System.Collections.Generic.List<System.Int32>
        {
            207 , 208 , 208
        };

        /// <summary>
        /// Starts as null, so any reader of this cache must handle the unset case.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private static InfoTree CachedInfoTree = null;

        /// <summary>
        /// Maps an info type to its source value. Several types share one value (six map to "12"),
        /// so a source value cannot be turned back into a single type.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly Dictionary<InfoType, string> InfoTypeSources = new System.Collections.Generic.Dictionary<InfoType, System.String>
        {
            { InfoType.sh_to_hk_news, "7" },
            { InfoType.hk_news, "20" },
            { InfoType.hk_pan_info, "7" },
            { InfoType.foreign_exchange_news, "12" },
            { InfoType.foreign_exchange_fx, "12" },
            { InfoType.foreign_exchange_cj, "12" },
            { InfoType.golabl_market, "12" },
            { InfoType.golabl_finance, "12" },
            { InfoType.golabl_economic_data, "12" },
            { InfoType.multiply_futures, "0" },
            { InfoType.guzhuan_news, "18" },
            { InfoType.guzhuan_news2, "18" },
        };

        /// <summary>
        /// A single static HttpClient instance for the whole class, reused across calls instead of
        /// being created per request.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private static HttpClient SharedHttpClient = new System.Net.Http.HttpClient();

        /// <summary>
        /// Converts the session with MY() and sends it under the A_BIZ_REQ_GET_RISK business id,
        /// with a head built from a fresh realtime id, q1() and F.m.
        /// </summary>
        internal static Task<DataResponseV1> RequestSessionDataV1Async(this DataCenter data_center, DataSessionV1 session,
            DateTime? businessSendTime = null, string traceId = "")
        {

            UltiDataSession v = session.MY();
            UltiDataHead head = new UltiDataHead(
                data_center.SendRealtimeUTID(),
                (short)EBusinessID.A_BIZ_REQ_GET_RISK,
                DataCenter.q1(),
                F.m);

            return data_center.RequestDataV1Async(v, head);
        }

        /// <summary>
        /// Passes an empty security list, so the request is scoped by the markets and fields only.
        /// </summary>
        public static Task<DataResponseV1> RequestStockNameInitV1Async(this DataCenter data_center,
            IEnumerable<Market> markets, IEnumerable<QuoteField> fields,
            DateTime? businessSendTime = null, string traceId = "")
        {
            return data_center.RequestStockNameV1Async(markets, new List<Security> { }, fields, businessSendTime);
        }

        /// <summary>
        /// Wraps the single market in a one-element list and forwards to the multi-market overload.
        /// </summary>
        public static Task<DataResponseV1> RequestStockNameV1Async(this DataCenter data_center,
            Market market, IEnumerable<Security> codeList, IEnumerable<QuoteField> fields,
             DateTime? businessSendTime = null, string traceId = "")
        {
            return data_center.RequestStockNameV1Async(new List<Market>() { market }, codeList, fields, businessSendTime);
        }

        /// <summary>
        /// A null or bad security yields an empty DataPushJob rather than an exception, so callers
        /// get a job object either way.
        /// </summary>
        internal static DataPushJob SubscribeQuoteFieldsV1(this DataCenter data_center, Security security, ICollection<QuoteField> fields)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }
            DataCenterExtension.CodeSubscriptionRequest params_info = new DataCenterExtension.CodeSubscriptionRequest
            {
                Action = CodeSubscriptionRequest.SubscriptionAction.CodeList
            };
            return data_center.SubscribeByMarketV1(security.Market, new List<Security>() { security }, fields, params_info);
        }

        /// <summary>
        /// groupId travels in the request Flags and ends up in the subscription head.
        /// </summary>
        public static DataPushJob SubscribeTradeHistoryV1(this DataCenter data_center, Security security, ICollection<QuoteField> fields, ushort groupId = 0)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }
            DataCenterExtension.CodeSubscriptionRequest params_info = new DataCenterExtension.CodeSubscriptionRequest
            {
                Action = CodeSubscriptionRequest.SubscriptionAction.CodeList,
            };
            // SubscribeByMarketV1 copies Flags into the head's third argument, and
            // BuildPayloadParts ORs it with zero, which keeps it unchanged. For example, groupId 3
            // reaches the head as 3.
            params_info.Flags = groupId;
            return data_center.SubscribeByMarketV1(security.Market, new List<Security>() { security }, fields, params_info);
        }

        internal static DataPushJob SubscribeSecurityFieldsV1(this DataCenter data_center, Security security, ICollection<QuoteField> fields)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }
            DataCenterExtension.CodeSubscriptionRequest params_info = new DataCenterExtension.CodeSubscriptionRequest
            {
                Action = CodeSubscriptionRequest.SubscriptionAction.CodeList
            };
            return data_center.SubscribeByMarketV1(security.Market, new List<Security>() { security }, fields, params_info);
        }

        /// <summary>
        /// Returns an empty list for null or empty input. Otherwise it returns one job per distinct
        /// market among the securities.
        /// </summary>
        internal static List<DataPushJob> SubscribeSecuritiesV1(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> fields,bool addfullcode = false)
        {
            // Count() walks the whole sequence, so a lazy sequence is enumerated again later when
            // grouped.
            if (securities == null || securities.Count() <= 0)
            {
                return new List<DataPushJob>();
            }

            // Works on a copy, so the caller's field sequence is not modified. full_code is
            // appended only when absent: [price] becomes [price, full_code], while [full_code,
            // price] stays the same.
            List<QuoteField> realQuoteFields = fields.ToList();
            if (realQuoteFields.IndexOf(QuoteFields.full_code) < 0)
                realQuoteFields.Add(QuoteFields.full_code);

            // Adds calculator ids derived from the securities and fields, then those derived from
            // the fields alone. Any duplicates this creates are dropped by Distinct when each
            // market is subscribed.
            List<QuoteField> calculatorIdList = global::Weldalio.Core.DataCenterExtension.ResetSpeicalClaculatorIdsV1(securities, realQuoteFields);
            calculatorIdList.AddRange(global::Weldalio.Core.DataCenterExtension.ResetClaculatorIdsV1(realQuoteFields, true));

            realQuoteFields.AddRange(calculatorIdList);
            var base_index = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);

            // Groups securities by market so that each subscription payload names a single market.
            Dictionary<Market, List<Security>> marketListDic = JoinEnumerable(securities);

            List<DataPushJob> list = new List<DataPushJob>();

            // One request object is shared by every market. SubscribeByMarketV1 overwrites Extra
            // on each call, so each payload carries only that market's codes.
            DataCenterExtension.CodeSubscriptionRequest params_info = new DataCenterExtension.CodeSubscriptionRequest
            {
                Action = CodeSubscriptionRequest.SubscriptionAction.CodeList
            };
            foreach (KeyValuePair<Market, List<Security>> obj in marketListDic)
            {
                list.Add(data_center.SubscribeByMarketV1(obj.Key, obj.Value, realQuoteFields.Distinct<QuoteField>(), params_info));
            }
            return list;

        }

        /// <summary>
        /// Returns an empty job for null or empty securities. Otherwise it sends one subscription
        /// whose body and head share the same generated index.
        /// </summary>
        internal static DataPushJob SubscribeByMarketV1(this DataCenter data_center, Market market, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, DataCenterExtension.CodeSubscriptionRequest params_info)
        {
            if (securities == null || securities.Count<Security>() <= 0)
            {
                return new DataPushJob();
            }
            // The cast binds before the shift: GetNext() is narrowed to short, widened back to int
            // and shifted 16 bits. For example, 3 becomes 196608 before UTID_REALID is applied.
            var base_index = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);
            // The index is formatted into the name that forms the first segment of the body.
            string n = string.Format(StringTable.GetString447(), base_index);
            IEnumerable<Code> codes = securities.Select(sec => sec.Code);
            // Extra takes the form market|code,code|. For example, market id 1 with codes A and B
            // gives "1|A,B|".
            params_info.Extra = $"{market.OldIdOrNewMarket}|" + string.Join<Code>(",", codes) + "|";
            List<string> list = new List<string>()
            {
                n
            };
            // The body is the name followed by the request's payload parts, all joined with "|".
            // Parts that are empty or unset are skipped by BuildPayloadParts.
            string payload_body = string.Join("|", list.Concat(params_info.BuildPayloadParts()));
            // The head reuses the same index as its id, so the pushed data can be tied back to the
            // name in the body.
            UltiDataHead head = new UltiDataHead((uint)base_index, 2, params_info.Flags,
                8192U, 0U);
            // The head is passed in the options dictionary under this exact key rather than as a
            // separate argument.
            return data_center.SubscribeDataV1Async(payload_body, new Dictionary<string, object>
            {
                {
                    "dsm-jss-request-head", head
                }
            });
        }

        public static Task<DataResponseV1> RequestCandleV1(
            this DataCenter data_center, Security security, IEnumerable<QuoteField> fields,
            Period period, long start_time, long end_time, RightArgs rights_args,
            string pageId = "", DateTime? businessSendTime = null)
        {
            // The security entry is stamped with start_time, and the requested bounds are added as
            // separate entries after the period id.
            UltiDataSession session = new UltiDataSession();
            session.AddDate(UltiDataFormat.Security.SQUEEZE_FORMAT, time: start_time, securitys: new List<Security>() { security });
            session.AddDate(UltiDataFormat.DataTag.CANDLE_FIELDS, fields);
            session.AddDate(UltiDataFormat.Candle.PERIOD, period.Id());
            session.AddDate(UltiDataFormat.Candle.REQUEST_START, start_time);
            session.AddDate(UltiDataFormat.Candle.REQUEST_END, end_time);
            session.AddDate(UltiDataFormat.Candle.RIGHTS_ARGS, rights_args.ToString());

            UltiDataHead head ;
            if (start_time > end_time)
            {
                head = new UltiDataHead(data_center.SendRealtimeUTID(), (short)EBusinessID.A_BIZ_REQ_HISTORY_CANDLE_EXTEND, DataCenter.q1(), 8192U);
            }
            else
            {
                head = new UltiDataHead(data_center.SendRealtimeUTID(), (short)EBusinessID.A_BIZ_REQ_HISTORY_CANDLE_EXTEND, DataCenter.q1(), 8192U);
            }

            // The head's timestamp is overridden only when a send time is supplied; otherwise it
            // keeps the value set by the constructor.
            if (businessSendTime.HasValue)
                head.TimeStamp = businessSendTime.Value;

            return data_center.RequestDataV1Async(session, head);

        }

        public static Task<DataResponseV1> RequestTrendV1(
            this DataCenter data_center, Security security, IEnumerable<QuoteField> fields,
            IBaseTimeRange timeRange, bool IsAutoAddBaseId = true,
            string pageId = "", DateTime? businessSendTime = null)
        {
            UltiDataSession session = new UltiDataSession();
            // The security entry is stamped with the range's begin time.
            session.AddDate(UltiDataFormat.Security.SQUEEZE_FORMAT, time: timeRange.BeginTime, securitys: new List<Security>() { security });
            session.AddDate(UltiDataFormat.DataTag.CANDLE_FIELDS, fields.ToList());
            // Every key/value pair the time range reports becomes its own session entry, keyed by
            // the key's string form. This lets each range type decide which bounds are sent.
            timeRange.GetValueList().ForEach(pair => session.AddDate(pair.Key.ToString(), pair.Value));

            // Uses the Create factory with the trend business id, q1() and a fresh UTID.
            UltiDataHead head = UltiDataHead.Create(EBusinessID.B_1880_REQUEST_TREND, DataCenter.q1(), DataCenter.UTID());
            if (businessSendTime.HasValue)
                head.TimeStamp = businessSendTime.Value;

            return data_center.RequestDataV1Async(session, head);
        }

        public static Task<DataResponseV1> RequestTransactionDetailV1(
            this DataCenter data_center, Security security, ICollection<QuoteField> fields,
            long beginTime, long endtime, string date, ushort period)
        {
            UltiDataSession v = new UltiDataSession();
            // The security is written in the CODE_NAME layout using the StringTable.EJ format. The
            // time bounds, date and period follow with an empty format.
            v.AddDate(UltiDataFormat.Security.CODE_NAME, new List<Security>() { security }, StringTable.EJ);
            v.AddDate(UltiDataFormat.DataTag.FIELDS, fields.ToList());
            v.AddDate(UltiDataFormat.DataTag.BEGIN_TIME, beginTime, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.END_TIME, endtime, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.REQ_DATE, date, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.PERIOD, period, string.Empty);

            // The same entries as the trade-history request, sent under the snapshot business id.
            UltiDataHead head = UltiDataHead.Create(EBusinessID.B_1880_REQUEST_SNAPSHOOT, DataCenter.q1(), DataCenter.UTID());
            return data_center.RequestDataV1Async(v, head);
        }

        public static Task<DataResponseV1> RequestTradeHistoryV1(
            this DataCenter data_center, Security security, ICollection<QuoteField> fields,
            long beginTime, long endtime, string date, ushort period)
        {
            UltiDataSession v = new UltiDataSession(new Dictionary<string, object>());
            // The same entry layout as the transaction-detail request, except that the security
            // uses the literal "squeeze" format.
            v.AddDate(UltiDataFormat.Security.CODE_NAME, new List<Security>() { security }, "squeeze");
            v.AddDate(UltiDataFormat.DataTag.FIELDS, fields.ToList());
            v.AddDate(UltiDataFormat.DataTag.BEGIN_TIME, beginTime, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.END_TIME, endtime, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.REQ_DATE, date, string.Empty);
            v.AddDate(UltiDataFormat.DataTag.PERIOD, period, string.Empty);

            UltiDataHead head = UltiDataHead.Create(EBusinessID.B_1880_REQUEST_TRADE_HISTORY, DataCenter.q1(),
                DataCenter.UTID());
            return data_center.RequestDataV1Async(v, head);
        }

        /// <summary>
        /// Sends a realtime request whose extra query parameters are flattened into one
        /// comma-separated DATA_TAG entry, with 256 in the head.
        /// </summary>
        internal static Task<DataResponseV1> RequestWithParamsV1Async(this DataCenter data_center, Security security, ICollection<QuoteField> fields,
           global::DataProtocolHandlers.BookQuery data_tag, string pageId = "", DateTime? businessSendTime = null)
        {
            UltiDataSession v = new UltiDataSession();
            v.AddDate(UltiDataFormat.Security.CODE_NAME, new List<Security>() { security });
            v.AddDate(UltiDataFormat.DataTag.FIELDS, fields);
            v.AddDate(UltiDataFormat.DataTag.DATA_TAG, string.Join(",", data_tag.BuildParameters()));
            UltiDataHead head = new UltiDataHead(data_center.SendRealtimeUTID(),
                (short)EBusinessID.B_1880_REQUEST_REETIME_Ex, DataCenter.q1(), 256);
            if (businessSendTime.HasValue)
            {
                head.TimeStamp = businessSendTime.Value;
            }
            return data_center.RequestDataV1Async(v, head);
        }

        /// <summary>
        /// Describes one subscription change: which action applies, optional request id and codes,
        /// and the market/code text in Extra. Flags flows into the subscription head.
        /// </summary>
        internal class CodeSubscriptionRequest
        {
            public enum SubscriptionAction
            {
                CodeList,
                AddCode,
                DelCode
            }

            public const string CodeListKey = "CodeList";

            public const string AddCodeKey = "AddCode";

            public const string DelCodeKey = "DelCode";

            public string Codes { get; set; } = string.Empty;

            /// <summary>
            /// -1 means unset. Only a value above zero is written into the payload.
            /// </summary>
            public int RequestId { get; set; } = -1;

            /// <summary>
            /// The default value is sent unless BuildActionPayload or a caller replaces it.
            /// </summary>
            public ushort Flags { get; set; } = 256;

            public SubscriptionAction Action { get; set; } = SubscriptionAction.CodeList;

            public string Extra { get; set; }

            /// <summary>
            /// Each action yields the same Extra pair and differs only in the Flags it leaves
            /// behind: CodeList sets 0, AddCode 512 and DelCode 768. An unmatched action returns an
            /// empty string and sets Flags to 256.
            /// </summary>
            public string BuildActionPayload()
            {
                string result = string.Empty;
                ushort num = 256;
                switch (this.Action)
                {
                    case SubscriptionAction.CodeList:
                        num = 0;
                        result = DataCenterExtension.JoinPair(StringTable.GetString589(), this.Extra);
                        break;
                    case SubscriptionAction.AddCode:
                        num = 512;
                        result = DataCenterExtension.JoinPair(StringTable.GetString589(), this.Extra);
                        break;
                    case SubscriptionAction.DelCode:
                        num = 768;
                        result = DataCenterExtension.JoinPair(StringTable.GetString589(), this.Extra);
                        break;
                }
                this.Flags = num;
                return result;
            }

            /// <summary>
            /// Parts come out in a fixed order (request id, codes, extra), each one only when set.
            /// For example, RequestId 5 with empty Codes and Extra "1|A|" gives two parts.
            /// </summary>
            public List<string> BuildPayloadParts()
            {
                List<string> list = new List<string>();
                if (this.RequestId > 0)
                {
                    string item = DataCenterExtension.JoinPair(StringTable.CachedString1000(), this.RequestId.ToString());
                    list.Add(item);
                }
                if (!string.IsNullOrEmpty(this.Codes))
                {
                    string item = DataCenterExtension.JoinPair(StringTable.CachedString1001(), this.Codes);
                    list.Add(item);
                }
                if (!string.IsNullOrEmpty(this.Extra))
                {
                    string item = DataCenterExtension.JoinPair(StringTable.GetString589(), this.Extra);
                    this.Flags = (ushort)(0U | this.Flags);
                    list.Add(item);
                }
                return list;
            }
        }

        /// <summary>
        /// Shared static buffers and counters for the partial class.
        /// </summary>
        private static StringBuilder PendingLog = new System.Text.StringBuilder();

        private static Dictionary<int, string> ErrorMessages = new System.Collections.Generic.Dictionary<int, string>();

        /// <summary>
        /// SyncLock and ResultLock are separate lock objects, so holding one does not block code
        /// that takes the other.
        /// </summary>
        private static object SyncLock = new object();

        private static int ActiveCount = 0;

        private static StringBuilder ResultBuilder = new System.Text.StringBuilder();

        private static List<string> ResultLines = new System.Collections.Generic.List<System.String>();

        private static object ResultLock = new object();
    }
}
