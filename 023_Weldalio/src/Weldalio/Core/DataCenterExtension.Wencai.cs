/*
 * Extension methods on DataCenter that turn Wencai queries (securities with fields, a free-text
 * stock query, or a research-report lookup) into service requests and await the data center's V2
 * or V3 async request calls. The overloads that take a list of securities group them by market,
 * start one per-market request for each group and combine the results with Task.WhenAll. Each
 * request also passes a statistics value from DataCenterExtension.A, built from the service name,
 * usetype and a request time that falls back to DateTime.Now when start is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Newtonsoft.Json;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<IwencaiField> fields, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            // Splits each IwencaiField into three sequences that stay aligned by position; for
            // example, one field {field "a", type "t", name "n"} becomes ["a"], ["t"], ["n"].
            var result = await dc.RequestWencaiRealtime(securities, fields.Select(itm => itm.field), fields.Select(itm => itm.type), fields.Select(itm => itm.name), usetype, datacenterRequestTime);
            return result;
        }

        public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<string> fields, IEnumerable<string> types, IEnumerable<string> csvnames, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            // GroupBy keeps keys in order of first appearance and Task.WhenAll keeps task order,
            // so securities from markets X, Y, X give two concurrent requests whose results come
            // back as [X, Y].
            var codes = securities.GroupBy(item => item.Market);
            var requestlist = new List<Task<DataResponseV2>>();
            foreach (var item in codes)
            {
                requestlist.Add(dc.RequestWencaiRealtime(item.Key, item.Select(security => security.Code), fields, types, csvnames, usetype, datacenterRequestTime));
            }
            // The requests run concurrently, and any one that fails faults the combined task.
            var result = await Task.WhenAll(requestlist);
            return result;

        }

        public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(this DataCenter dc, IEnumerable<Security> securities, SortArgs sortArgs, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            var fields = new List<IwencaiField>();
            // The sort field becomes the only requested field, so the result holds just the values
            // needed to order the securities.
            fields.Add(sortArgs.sort_by as IwencaiField);
            var result = await dc.RequestWencaiRealtime(securities, fields, usetype, datacenterRequestTime);
            return result;
        }

        public static async Task<IEnumerable<DataResponseV3>> RequestWencaiRealtimeV3(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<string> fieldLists, IEnumerable<int> candleType, IEnumerable<string> outputLists, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            // Same per-market fan-out as the V2 overload, with one DataResponseV3 for each
            // distinct market.
            var codes = securities.GroupBy(item => item.Market);
            var requestlist = new List<Task<DataResponseV3>>();
            foreach (var item in codes)
            {
                requestlist.Add(dc.RequestWencaiRealtimeV3(item.Key, item.Select(security => security.Code), fieldLists, candleType, outputLists, usetype, datacenterRequestTime));
            }
            var result = await Task.WhenAll(requestlist);
            return result;
        }

        public static async Task<DataResponseV3> RequestWencaiRealtimeV3(this DataCenter dc, Market market, IEnumerable<Code> codes, IEnumerable<string> fieldLists, IEnumerable<int> candleType, IEnumerable<string> outputLists, string usetype, DateTime? start)
        {
            // A bad market or an empty code list skips the network call and returns an empty
            // response, so the fan-out still yields one entry for that market.
            if (Market.IsNullOrBad(market) || !codes.Any())
            {
                return new DataResponseV3();
            }
            var datacenterRequestTime = start ?? DateTime.Now;
            var serviceKey = StringTable.CachedString1148();
            var request = new WencaiRealtimeInfo(market.ToString(), codes.Select(item => item.ToString()).ToArray(), fieldLists.ToArray(), candleType.ToArray(), outputLists.ToArray());
            // The body is assembled by concatenation: market, then codes, fields, candle types and
            // outputs, each list joined with the same separator between fixed table strings.
            string RequestBodyString = StringTable.CachedString1149() + request.market + StringTable.CachedString1150() + string.Join(StringTable.Text345(), request.codelist.Select(item => item)) + StringTable.CachedString1151() + string.Join(StringTable.Text345(), fieldLists.Select(item => item)) + StringTable.CachedString1152() + string.Join(StringTable.Text345(), candleType) + StringTable.CachedString1153() + string.Join(StringTable.Text345(), outputLists.Select(item => item)) + StringTable.CachedString1154();

            var servicename = DataCenterExtension.JoinAll(new[] { serviceKey });
            var stat = DataCenterExtension.A(servicename, usetype, datacenterRequestTime, StringTable.Text64());
            var responseValue = await dc.RequestDataV3Async(servicename, RequestBodyString, stat);
            // The request is attached to the response so a caller can tell which market and codes
            // each combined result belongs to.
            responseValue.requestInfo = request;
            return responseValue;
        }

        public static async Task<DataResponseV2> RequestWencaiStocksV2(this DataCenter dc, string query, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            // Without an explicit market list, the query runs against a fixed set of four markets.
            return await dc.RequestWencaiStocksV2(query, new Market[] { Markets.USHA, Markets.USZA, Markets.USHT, Markets.QuitArrange }, usetype, datacenterRequestTime);
        }

        public static async Task<DataResponseV2> RequestWencaiStocksV2(this DataCenter dc, string query, IEnumerable<Market> markets, string usetype, DateTime? start)
        {
            var datacenterRequestTime = start ?? DateTime.Now;
            var basePath = StringTable.CachedString1155();
            // The markets are joined with the Text345 separator and paired with the Text81 key, so
            // two markets give one pair whose value is "M1" + separator + "M2".
            var marketsPath = DataCenterExtension.JoinPair(StringTable.Text81(), string.Join(StringTable.Text345(), markets));
            // The query text is appended as given; nothing here escapes or encodes it.
            var queryPath = StringTable.CachedString1143() + query;
            var servicename = DataCenterExtension.JoinAll(new[] { basePath, marketsPath, queryPath });
            var stat = DataCenterExtension.A(servicename, usetype, datacenterRequestTime, StringTable.Text64());
            return await dc.RequestDataV2Async(servicename, stat);
        }
        
        public static async Task<DataResponseV3> RequestWencaiResearchReport(this DataCenter dc, Security security, long date, string usetype, DateTime? start)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV3();
            }
            var datacenterRequestTime = start ?? DateTime.Now;
            var servicename = StringTable.CachedString1156();
            // The market goes in as its Info.OldID rather than its string form, as used by the
            // realtime requests.
            var marketjson = string.Format(StringTable.GetString437(), security.Market.Info.OldID);
            var codejson = string.Format(StringTable.GetString793(), security.Code);
            var datejson = StringTable.CachedString1157() + date.ToString();
            var outputlistjson = StringTable.CachedString1158();
            // Unlike the realtime V3 call, the whole request text serves as the service name and
            // uses the single-argument RequestDataV3Async overload, so no separate body is sent.
            var RequestBodyString = DataCenterExtension.JoinWithSeparator(new[] { servicename, marketjson, codejson, datejson, outputlistjson });

            // The statistics value is keyed on the full request string, so each security and date
            // gets its own entry.
            var stat = DataCenterExtension.A(RequestBodyString, usetype, datacenterRequestTime, StringTable.Text64());
            var responseValue = await dc.RequestDataV3Async(RequestBodyString, stat);
            return responseValue;
        }
    }
}
