/*
 * Builds request messages for a DataCenter and sends them through its V1, V2 or V3 request calls,
 * returning the typed response. Each method fills a missing start or from time with DateTime.Now
 * and assembles the request from StringTable segments and formatted values. Several methods return
 * an empty response of the matching version without sending when the market or security fails its
 * IsNullOrBad check. Most methods also wrap the request in trace info from CreateTraceInfo. The V1
 * snapshot methods draw a fresh id and place it in both the message text and an UltiDataHead, and
 * GetTASTradeHistoryAsync turns a date into a timestamp before handing off to
 * RequestTASTradeHistoryV2.
 */
using App.Text;
using DataProtocolHandlers;
using Weldalio;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Sends one fixed cached request string; caller and start change only the trace info,
        /// never the request itself.
        /// </summary>
        public static async Task<DataResponseV2> RequestFixedDataV2Async(this DataCenter center, string caller = null, DateTime? start = null)
        {
            if (start == null)
                start = DateTime.Now;

            var request = StringTable.CachedString1129();
            var relay = CreateTraceInfo(request, caller, start, StringTable.Text64());
            return await center.RequestDataV2Async(request, relay);
        }

        /// <summary>
        /// requests specified snapshot(s) of latest quotes from market streamer
        /// </summary>
        /// <param name="center"></param>
        /// <param name="markets">markets from which quotes are come</param>
        /// <param name="fields">fields of requiring</param>
        /// <param name="from">time which as from time to request quotes</param>
        /// <param name="caller">account no or device id of request owner</param>
        /// <returns></returns>
        public static async Task<DataResponseV1> GetLatestSnapshotAsync(this DataCenter center, IEnumerable<Market> markets, IEnumerable<QuoteField> fields,
            DateTime? from = null, string caller = null)
        {
            if (from == null)
                from = DateTime.Now;

            // The cast to short comes before the shift, so the provider value's low 16 bits move
            // into the upper half and the low 16 bits are zero, e.g. 3 becomes 196608; a value
            // that wraps to a negative short gives a negative result.
            var id = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);
            // The same id is used here and, cast to uint, in the head below, so the message text
            // and the head carry matching ids.
            var sid = string.Format(StringTable.GetString447(), id);
            // Each requested field is mapped to its formatted id, and the results are joined into
            // one fields segment.
            var qf = FormatJoined(StringTable.GetString692(), fields.Select(SelectorCache.Instance.FormattedFieldId), StringTable.Text345());
            var option = JoinPair(StringTable.GetString688(), StringTable.Text62());
            // Every market contributes its id with suffix to a single markets segment.
            var num = FormatJoined(StringTable.GetString589(), markets.Select(SelectorCache.Instance.MarketIdWithSuffix), StringTable.GetString587());

            // The four segments are joined in this fixed order: id, fields, option, markets.
            var message = string.Join(StringTable.Text51(), sid, qf, option, num);
            var head = new UltiDataHead((uint)id, 9, 256, 0u, 0);
            // The from time, defaulted above, becomes the start time recorded in the trace info.
            var relay = CreateTraceInfo(message, StringTable.Text64(), from, StringTable.Text64());
            return await center.RequestDataV1Async(message, head, relay);
        }

        /// <summary>
        /// requests specified snapshot(s) of latest quotes of securities in a market from market streamer
        /// </summary>
        /// <param name="center"></param>
        /// <param name="market">market from which quotes are come</param>
        /// <param name="securities">securities of requiring</param>
        /// <param name="fields">fields of requiring</param>
        /// <param name="from">time which as from time to request quotes</param>
        /// <param name="caller">account no or device id of request owner</param>
        /// <returns></returns>
        public static async Task<DataResponseV1> GetLatestSnapshotAsync(this DataCenter center, Market market, IEnumerable<Security> securities, IEnumerable<QuoteField> fields,
            DateTime? from = null, string caller = null)
        {
            if (from == null)
                from = DateTime.Now;

            var id = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);
            var sid = string.Format(StringTable.GetString447(), id);
            // Unlike the multi-market overload, this uses the alternate field id format.
            var qf = FormatJoined(StringTable.GetString692(), fields.Select(SelectorCache.Instance.FormattedFieldIdAlt), StringTable.Text345());
            var option = JoinPair(StringTable.GetString688(), StringTable.Text62());
            // All security codes are joined into one list and placed after the market's id between
            // two fixed strings; an empty securities sequence leaves just the market id and the
            // wrapping text.
            var codes = JoinPair(StringTable.GetString589(), market.OldIdOrNewMarket + StringTable.GetString463()
                + string.Join<Code>(StringTable.Text345(), securities.Select(s => s.Code)) + StringTable.CachedString1130());

            var message = string.Join(StringTable.Text51(), sid, qf, option, codes);
            var head = new UltiDataHead((uint)id, 9, 256, 0u, 0);
            var relay = CreateTraceInfo(message, StringTable.Text64(), from, StringTable.Text64());
            return await center.RequestDataV1Async(message, head, relay);
        }

        public static async Task<DataResponseV3> GetSecurityInfoAsync(this DataCenter center, Market market, IEnumerable<Code> codes, int seq, string caller = null, DateTime? start = null)
        {
            // A null or bad market ends the call with an empty V3 response, before start is
            // defaulted and before anything is sent.
            if (Market.IsNullOrBad(market))
                return new DataResponseV3();
            if (start == null)
                start = DateTime.Now;
            var sid = StringTable.CachedString1131();
            var qf = string.Format(StringTable.GetString437(), market.Info.OldID);
            // Codes are joined as given, so the same market id appears in both this segment and
            // the one above.
            var qa = string.Format(StringTable.GetString449(), market.Info.OldID, string.Join<Code>(StringTable.Text345(), codes.Select(c => c)));
            var tk = StringTable.CachedString1132();
            var qn = string.Format(StringTable.GetString450(), seq);
            var qts = StringTable.CachedString1115();
            // Six segments in a fixed order; seq lands in the fifth.
            var request = JoinWithSeparator(new[] { sid, qf, qa, tk, qn, qts });

            var relay = CreateTraceInfo(request, caller, start, StringTable.Text64());
            return await center.RequestDataV3Async(request, relay);
        }

        /// <summary>
        /// requests history trade information from width api
        /// </summary>
        /// <param name="center"></param>
        /// <param name="security"></param>
        /// <param name="tradedDate"></param>
        /// <param name="seq"></param>
        /// <param name="fields"></param>
        /// <param name="dateType"></param>
        /// <param name="includeKLine"></param>
        /// <param name="caller"></param>
        /// <param name="start"></param>
        public static async Task<DataResponseV2> GetTASTradeHistoryAsync(this DataCenter center, Security security, DateTime tradedDate, int seq,
            ICollection<QuoteField> fields = null, string dateType = null, bool includeKLine = false, string caller = null, DateTime? start = null)
        {
            // Start is defaulted before the security check here, the reverse of
            // GetSecurityInfoAsync.
            if (start == null)
                start = DateTime.Now;
            if (Security.IsNullOrBad(security))
                return new DataResponseV2();
            var timestamp = 0L;
            int timeZone = PublicDictionary.instance.get_time_zone(security);
            bool dst = PublicDictionary.instance.get_time_daylights(security);
            // DateTime.MinValue means no date, leaving timestamp at 0; any other date is converted
            // using the security's time zone and daylight flag.
            if (!tradedDate.Equals(DateTime.MinValue))
                timestamp = WeldalioHelper.ToTimeStamp(tradedDate, timeZone, dst);

            // The long timestamp is narrowed to int for the call below.
            return await center.RequestTASTradeHistoryV2(security, (int)timestamp, seq, fields, dateType, includeKLine, caller, start);
        }

        /// <summary>
        /// requests history trade information from width api
        /// </summary>
        /// <param name="center"></param>
        /// <param name="security"></param>
        /// <param name="timestamp"></param>
        /// <param name="seq"></param>
        /// <param name="fields"></param>
        /// <param name="dKLineType"></param>
        /// <param name="includeKLine"></param>
        /// <param name="caller"></param>
        /// <param name="start"></param>
        public static async Task<DataResponseV2> RequestTASTradeHistoryV2(this DataCenter center, Security security, int timestamp, int seq, ICollection<QuoteField> fields = null,
            string dKLineType = null, bool includeKLine = false, string caller = null, DateTime? start = null)
        {
            if (start == null)
                start = DateTime.Now;
            if (Security.IsNullOrBad(security))
                return new DataResponseV2();
            var tk = StringTable.CachedString1133();
            // The sequence is negated before formatting, so seq 20 is sent as -20.
            var rs = string.Format(StringTable.CachedString1096(), -seq);
            var ss = string.Format(StringTable.CachedString1134(), timestamp);
            var ct = string.Format(StringTable.GetString437(), security.Market);
            var id = string.Format(StringTable.GetString793(), security.Code);
            // fields defaults to null. With no fields the segment stays an empty string in the
            // joined request.
            var fs = fields == null ? string.Empty : FormatJoined(StringTable.GetString439(), fields.Select(SelectorCache.Instance.FieldIdLabel), StringTable.Text345());
            // The kline type segment stays empty unless dKLineType has text, in which case it is a
            // fixed prefix followed by that text.
            var TAS_KLINETYPE_EX = string.Empty;
            if (!string.IsNullOrEmpty(dKLineType))
            {
                TAS_KLINETYPE_EX = StringTable.CachedString1135() + dKLineType;
            }
            // Built in both cases but only placed in the request when includeKLine is true, so it
            // appears only with the value 1.
            var TAS_COMEFROM = string.Format(StringTable.CachedString1136(), includeKLine ? 1 : 0);
            string request = string.Empty;
            // Both branches use the same segment order; the only difference is the come-from
            // segment inserted before the fields segment.
            if (includeKLine)
            {
                request = JoinAll(new[] { tk, ct, id, rs, ss, TAS_KLINETYPE_EX, TAS_COMEFROM, fs });
            }
            else
            {
                request = JoinAll(new[] { tk, ct, id, rs, ss, TAS_KLINETYPE_EX, fs });
            }
            var relay = CreateTraceInfo(request, caller, start, StringTable.Text64());
            return await center.RequestDataV2Async(request, relay);
        }

        /// <summary>
        /// Sends a three-segment request for one security: a fixed head, the market, then the code.
        /// </summary>
        public static async Task<DataResponseV2> RequestSecurityDataV2Async(this DataCenter center, Security security, string caller = null, DateTime? start = null)
        {
            if (start == null)
                start = DateTime.Now;
            // A null or bad security returns an empty V2 response without sending.
            if (Security.IsNullOrBad(security))
                return new DataResponseV2();
            var head = StringTable.CachedString1137();
            var ct = string.Format(StringTable.GetString437(), security.Market);
            var id = string.Format(StringTable.GetString793(), security.Code);
            var request = JoinAll(new[] { head, ct, id });
            var relay = CreateTraceInfo(request, caller, start, StringTable.Text64());
            return await center.RequestDataV2Async(request, relay);
        }

        /// <summary>
        /// requests snapshot of quotes from market streamer directly
        /// </summary>
        /// <param name="center"></param>
        /// <param name="security">target security for request</param>
        /// <param name="fields">fields of requiring</param>
        /// <param name="timestamp"></param>
        /// <param name="deadline"></param>
        /// <param name="caller">account no or device id of request owner</param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static async Task<DataResponseV1> RequestLatestSnapshotAsync(this DataCenter center, Security security, ICollection<QuoteField> fields, long timestamp, long deadline,
            string caller = null, ushort channel = 0)
        {
            // A null or bad security returns an empty V1 response before fields is touched.
            if (Security.IsNullOrBad(security))
                return new DataResponseV1();
            // The caller's collection is changed in place to include date_time, so a read-only
            // collection, such as an array, would throw here.
            if (!fields.Contains(QuoteFields.date_time))
                fields.Add(QuoteFields.date_time);
            // Channel, timestamp, deadline and caller travel in the query options rather than in a
            // built message string.
            var option = new BookQuery();
            option.SetChannel(channel);
            option.SetTimestamp(timestamp);
            option.SetDeadline(deadline);
            option.SetAccount(caller);
            option.SetOffset(-1);
            // The request itself is assembled and sent by RequestWithParamsV1Async from the
            // security, the fields and these options.
            return await RequestWithParamsV1Async(center, security, fields, option, StringTable.Text64(), null);
        }
    }
}
