/*
 * Builds key=value query strings for a DataCenter and sends them as one-shot requests, as push
 * subscriptions, or as HTTP calls to cloud storage. Most public extension methods format an id key
 * with market, code and field ids, join the pairs with '&' through the helpers near the end, and
 * await RequestDataV2Async; the V3 methods join with line breaks or send a JSON body instead.
 * Realtime, trend and candle field lists are first split by DistributeRequestIds into groups that
 * are sent in parallel and awaited with Task.WhenAll. Before that, ResetClaculatorIds swaps
 * calculator fields for their base fields. Shared static state covers the cached info tree, two
 * lock-guarded analytics batches, and one HttpClient used by the cloud calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

using System.Xml.Linq;
using System.Xml.XPath;
using System.Net.Http;

using Weldalio.Core.Protos;

using Protocol = Weldalio.Core.Protocols;
using Weldalio.Core.Protocols;

using Google.Protobuf;

namespace Weldalio.Core
{
    /// <summary>
    /// Every member is static. The request methods extend DataCenter, but the static fields
    /// (info_tree, the two analytics batches and the cloud HttpClient) belong to the class, so
    /// calls made through any DataCenter instance in the process read and change the same state.
    /// </summary>
    public static class DataCenterExtension
    {
        /// <summary>
        /// Sends id 241 with the market and an encoded client version, then splits the reply text
        /// at NUL characters into pages. Pages 0 and 1 are not parsed. Page 2 becomes the Realtime
        /// entry, and pages 3 and 4 are parsed as History and Base only when is_all is set. The
        /// result is null for a bad response or a single page; otherwise it is a three-slot array
        /// in the order realtime, history, latest, and a slot is null when its page is missing or
        /// was skipped.
        /// </summary>
        public static async Task<StockNameData[]> RequestMarketStockNames(this DataCenter data_center, Market market,
                                                                            bool is_all = false) {
            string id_kv = "id=241";
            string market_kv = string.Format("market={0}", market);
            String stock_name_info = string.Format("stocknamever={0}",
                                            WeldalioHelper.EncodeClientVersion(";;"));
            var response = await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, stock_name_info));
            if (response.IsBad) {
                return null;
            }
            var response_str = response.AsString();
            // RemoveEmptyEntries drops the empty pieces between adjacent NULs or after a trailing
            // NUL, so the page indexes below count only non-empty segments. For example, text A,
            // NUL, NUL, B, NUL, C yields the pages A, B and C.
            var pages = response_str.Split(new[] { (char)0 }, StringSplitOptions.RemoveEmptyEntries);

            // Only exactly one page returns null. Zero or two pages fall through and return an
            // array of three nulls, because the first parse below needs at least three pages.
            if (pages.Length == 1) {
                return null;
            }
            StockNameData realtime = null, history = null, latest = null;
            if (pages.Length >= 3) {
                realtime = StockNameData.ParseFromIniString(pages[2]);
                // The tag is set after parsing and replaces whatever tag the parser gave the
                // object. A null result from ParseFromIniString would throw here rather than leave
                // the slot empty.
                realtime.DataTag = StockNameDataTag.Realtime;
            }
            if (is_all) {
                if (pages.Length >= 4) {
                    history = StockNameData.ParseFromIniString(pages[3]);
                    history.DataTag = StockNameDataTag.History;
                }
                if (pages.Length >= 5) {
                    latest = StockNameData.ParseFromIniString(pages[4]);
                    latest.DataTag = StockNameDataTag.Base;
                }
            }
            return new[] { realtime, history, latest };
        }

        /// <summary>
        /// 从服务器获得五档以外的买入卖出价
        /// </summary>
        public static async Task<DataResponseV2> RequestBidAsk500Rank(this DataCenter data_center, Security security) {
            // Id 226 with the security's market and code and no field list. The reply is returned
            // undecoded for the caller to read.
            var id_kv = "id=226";
            var market_kv = string.Format("market={0}", security.Market);
            var code_kv = string.Format("code={0}", security.Code);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv));
        }

       
        #region Trade History
        /// <summary>
        /// Trade History
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="endtime">该请求的截止时间(秒级)，tm=0表示终止时间为当前时间</param>
        /// <param name="count">距离截止时间多少秒的数据</param>
        /// <param name="fields"></param>
        /// <param name="date"></param>
        /// <param name="is_detail"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security,
                                                            DateTime endtime,
                                                            int count,
                                                            ICollection<QuoteField> fields,
                                                            string date = null,
                                                            bool is_detail = false) {
            // Zero stays as the value for an unset end time. Any other date is converted to Unix
            // seconds by DateTimeToUnixTimeStamp before the market check below.
            long timestamp = 0;
            if (!endtime.Equals(DateTime.MinValue)) {
                timestamp = endtime.DateTimeToUnixTimeStamp();
            }
            // The three foreign-exchange markets get 28800 seconds (8 hours) added to the
            // timestamp, except when the timestamp is 0. So for those markets MinValue sends end=0
            // too.
            if (timestamp != 0 && (security.Market == Markets.BasicForeignExchange
                || security.Market == Markets.ReverseForeignExchange
                || security.Market == Markets.CrossForeignExchange)) {
                timestamp = timestamp + 28800;
            }
            // The long is narrowed to int to match the int overload, which builds and sends the
            // query.
            return await data_center.RequestTradeHistoryV2(security, (int)timestamp, count, fields, date, is_detail);
        }

        /// <summary>
        /// Trade History
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="endtime">该请求的截止时间(秒级)，tm=0表示终止时间为当前时间</param>
        /// <param name="count">距离截止时间多少秒的数据</param>
        /// <param name="fields"></param>
        /// <param name="date"></param>
        /// <param name="is_detail"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security,
                                                            int endtime,
                                                            int count,
                                                            ICollection<QuoteField> fields,
                                                            string date = null,
                                                            bool is_detail = false) {
            // The query uses id 205 and counts back from end: start is minus count, so count=50
            // sends start=-50. datatype lists the numeric FieldID of every field, joined with
            // commas.
            string id_kv = "id=205";
            string start_kv = string.Format("start={0}", -count);
            string end_kv = string.Format("end={0}", endtime);
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            string date_kv = string.Empty;
            // The date key is filled only when a non-empty date is given.
            if (!string.IsNullOrEmpty(date)) {
                date_kv = string.Format("date={0}", date);
            }
            string detail_kv = string.Format("tracedetail={0}", (is_detail ? 1 : 0));
            DataResponseV2 resp = null;
            // The two branches differ only in tracedetail. When is_detail is true, tracedetail=1
            // is sent; otherwise the key is left out entirely, so the 0 form of detail_kv is built
            // but not sent.
            if (is_detail) {
                resp = await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, start_kv,
                                        end_kv, date_kv, detail_kv, datatype_kv));
            } else {
                resp = await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, start_kv,
                                        end_kv, date_kv, datatype_kv));
            }
            return resp;
        }
        #endregion
        
        
        /// <summary>
        /// 请求分时数据（单个请求支持其他数据字段和分时数据字段）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="date"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestTrendV2(this DataCenter data_center,int reuqest_id,
                                        Security security, string date, IEnumerable<QuoteField> fields)
        {
            // Copying to a list lets the fields below be appended without touching the caller's
            // sequence.
            List<QuoteField> list = fields.ToList();
            //分时计算需要指数最新价和时间字段，这里做处理
            if (reuqest_id == 207) {
                if (list.IndexOf(QuoteFields.latest) < 0) {
                    list.Add(QuoteFields.latest);
                }
                if (list.IndexOf(QuoteFields.date_time) < 0) {
                    list.Add(QuoteFields.date_time);
                }
            }
            
            // The id comes from the caller. In the grouped overload below it comes from
            // DistributeRequestIds, which for trend requests gives 207 to the quote-field group
            // and 208 to the group of other fields.
            string id_kv = string.Format("id={0}", reuqest_id);
            string date_kv = string.Format("date={0}", date);
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string datatype_kv = MakeKeyValues("datatype", list.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, date_kv, datatype_kv));
        }
        
        /// <summary>
        /// 请求分时数据（多个请求支持其他数据字段和分时数据字段的分类请求）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="date"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestTrendV2(this DataCenter data_center,
                                        Security security,
                                        string date, IEnumerable<QuoteField> fields) {
            // One request goes out per field group, and each call passes that group's own fields
            // under its own id.
            var infos = DistributeRequestIds(fields, RequestType.trend);
            var tasks = new List<Task<DataResponseV2>>();
            // For trend requests, finance-class fields are dropped and date_time is added to each
            // group before it is sorted. Each call therefore gets its group's request id together
            // with the group's field list, which is held in the member named request_ids.
            foreach (var quoteField_request_info in infos) {
                tasks.Add(data_center.RequestTrendV2(quoteField_request_info.request_id, security, date,
                                        quoteField_request_info.request_ids));
            }
            // Task.WhenAll keeps the order of the task list, so the responses line up with the
            // groups: the quote-field group first, then the other-field group. If any request
            // faults, the await throws and no array is returned.
            Protocol.DataResponseV2[] responses = await Task.WhenAll(tasks.ToArray());
            return responses;
        }

        #region 高级命令
        /// <summary>
        /// 获取逐笔成交详情数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security,                                               IEnumerable<QuoteField> fields, DateTime start_time, DateTime end_time)
        {
            // Both ends are converted to Unix seconds with no MinValue check, so unlike the count
            // overload below this one has no end=0 form.
            string id_kv = "id=220";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            Int64 secure_start_time = start_time.DateTimeToUnixTimeStamp();
            Int64 secure_end_time = end_time.DateTimeToUnixTimeStamp();

            // For the three foreign-exchange markets, both ends get the same 28800-second shift as
            // in RequestTradeHistoryV2, here with no exception for zero.
            if (security.Market == Markets.BasicForeignExchange
                || security.Market == Markets.ReverseForeignExchange
                || security.Market == Markets.CrossForeignExchange) {
                secure_start_time = secure_start_time + 28800;
                secure_end_time = secure_end_time + 28800;
            }
            string start_kv = string.Format("start={0}", secure_start_time);
            string end_kv = string.Format("end={0}",secure_end_time);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv,
                                                start_kv, end_kv, datatype_kv));
        }

        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security,
                                                IEnumerable<QuoteField> fields,
                                                int Count, DateTime end_time) {
            string id_kv = "id=220";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            // A negative start counts back from end, so Count=20 sends start=-20.
            string start_kv = string.Format("start={0}", -Count);
            string end_kv;
            // DateTime.MinValue means no end time and becomes end=0, which also skips the market
            // shift. Any other time is converted to Unix seconds and, for the three
            // foreign-exchange markets, moved forward 28800 seconds; for example, 1000 becomes
            // 29800.
            if (!end_time.Equals(DateTime.MinValue)) {
                Int64 secure_end_time = end_time.DateTimeToUnixTimeStamp();
                if (security.Market == Markets.BasicForeignExchange
                    || security.Market == Markets.ReverseForeignExchange
                    || security.Market == Markets.CrossForeignExchange) {
                    secure_end_time = secure_end_time + 28800;
                }
                end_kv = string.Format("end={0}", secure_end_time);
            }
            else {
                end_kv = "end=0";
            }
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv,
                                                start_kv, end_kv, datatype_kv));
        }
        /// <summary>
        /// Takes start and end already as numbers and sends them unchanged. No market-based shift
        /// is applied in this overload.
        /// </summary>
        public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security,
                                                IEnumerable<QuoteField> fields,
                                                long start_time, long end_time) {
            string id_kv = "id=220";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string start_kv = string.Format("start={0}", start_time);
            string end_kv = string.Format("end={0}", end_time);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv,
                                                start_kv, end_kv, datatype_kv));
        }
        #endregion

       
        #region Open and close Arg Arb
        /// <summary>
        /// Id 7 with the whole Security formatted as linkcode, so the value is whatever text
        /// Security's own ToString produces, not separate market and code keys. sortorder is D for
        /// Descending and A for any other order, and sortid is the sort field's FieldID.
        /// </summary>
        public static async Task<DataResponseV2 >
            RequestRelatedSecuritiesV2(this DataCenter data_center, Security security, int sort_begin, int sort_count,
                                        QuoteField sort_field, SortOrder sort_order)
        {
            string id_kv = "id=7";
            string link_code_kv = string.Format("linkcode={0}", security);
            string sortbegin_vk = string.Format("sortbegin={0}", sort_begin);
            string sortcount_kv = string.Format("sortcount={0}", sort_count);
            string sortid_kv = string.Format("sortid={0}", sort_field.FieldID);
            string sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "D" : "A");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, link_code_kv, sortbegin_vk, sortcount_kv,
                                                    sortid_kv, sortorder_kv));
        }
        #endregion

        #region Base TransactionFile
        /// <summary>
        /// Both path-based file requests use id 1007. This one puts the path under urlbase64
        /// exactly as given, with no encoding done here; the string overload below sends it under
        /// URL instead.
        /// </summary>
        public static async Task<DataResponseV2> RequestInfoServerFileBase64V2(this DataCenter data_center, string base64_path) {
            string id_kv = "id=1007";
            string url_kv = string.Format("urlbase64={0}", base64_path);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, url_kv));
        }

        public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, string path) {
            string id_kv = "id=1007";
            string url_kv = string.Format("URL={0}", path);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, url_kv));
        }

        /// <summary>
        /// Sends one literal query string directly, without JoinKeyValuesV2. reqid, filename and
        /// downloadcrc=0 are all fixed.
        /// </summary>
        public static async Task<DataResponseV2> RequestStockLinkV2(this DataCenter data_center) {
            string id_kv = "id=103&reqid=19&filename=stocklink.ini&downloadcrc=0";
            return await data_center.RequestDataV2Async(id_kv);
        }

        /// <summary>
        /// Market and time index are both strings and go out unchanged under id 260, as market and
        /// timeindexday.
        /// </summary>
        public static async Task<DataResponseV2> RequestMarketCheck(this DataCenter data_center, String market, String timeIndex) {
            string id_kv = "id=260";
            string market_kv = string.Format("market={0}", market);
            string timeStamp_kv = string.Format("timeindexday={0}", timeIndex);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, timeStamp_kv));
        }

        /// <summary>
        /// Asks for a file by numeric id under id 101 instead of by path. reqid is file_id in
        /// decimal, and downloadcrc is fixed at 0, as in RequestStockLinkV2.
        /// </summary>
        public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, uint file_id) {
            string id_kv = "id=101";
            string downloadcrc_kv = "downloadcrc=0";
            string reqid_kv = string.Format("reqid={0}", file_id);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, downloadcrc_kv, reqid_kv));
        }
        #endregion

        #region CrossMarketDispatch
        /// <summary>
        /// Id 209 for one security by market and code, with no field list.
        /// </summary>
        public static async Task<DataResponseV2> RequestTodayTimeInfoV2(this DataCenter data_center, Security security) {
            string id_kv = "id=209";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv));
        }

        /// <summary>
        /// versionFlag is sent as timemaa, so the default of 0 sends timemaa=0.
        /// </summary>
        public static async Task<DataResponseV2> RequestMarketIniFileV2(this DataCenter data_center, Market market, int versionFlag = 0) {
            string id_kv = "id=240";
            string timeMaa = "timemaa=" + versionFlag;
            string market_kv = string.Format("market={0}", market);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, timeMaa, market_kv));
        }

        /// <summary>
        /// Groups the securities by market and sends one codelist covering all of them. Markets are
        /// separated by ';' and each market's codes are listed in parentheses, so codes c1 and c2
        /// in market M1 plus c3 in M2 give codelist=M1(c1,c2);M2(c3). The next two methods and
        /// RequestSortedSecuritiesV2 build the same list.
        /// </summary>
        public static async Task<DataResponseV2> RequestIndustryNameV2(this DataCenter data_center, IEnumerable<Security> securities) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=14";
            // GroupBy keeps duplicates, so a security listed twice sends its code twice. An empty
            // sequence yields codelist= with nothing after it.
            var market_code_dictionary = securities.GroupBy(s => s.Market).ToDictionary(g => g.Key,
                g => g.Select(s => s.Code));
            string codelist_kv = string.Format("codelist={0}",
                string.Join(";", market_code_dictionary.Select(kv => string.Format("{0}({1})",
                kv.Key, string.Join(",", kv.Value.Select(code => code.ToString()))))));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, codelist_kv));
        }

        /// <summary>
        /// Same funcid 14 and grouped codelist as RequestIndustryNameV2, plus the extra key
        /// induestry=name.
        /// </summary>
        public static async Task<DataResponseV2> RequestBelongIndustryNameV2(this DataCenter data_center,
                                                    IEnumerable<Security> securities) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=14";
            var market_code_dictionary = securities.GroupBy(s => s.Market).ToDictionary(g => g.Key,
                g => g.Select(s => s.Code));
            string codelist_kv = string.Format("codelist={0}",
                string.Join(";", market_code_dictionary.Select(kv => string.Format("{0}({1})",
                kv.Key, string.Join(",", kv.Value.Select(code => code.ToString()))))));
            string induestry = "induestry=name";
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, codelist_kv, induestry));
        }

        /// <summary>
        /// funcid 15 with the same grouped market(code,...) codelist.
        /// </summary>
        public static async Task<DataResponseV2> RequestFutureLinkedSecuritiesV2(this DataCenter data_center,
                                                    IEnumerable<Security> securities)
        {
            string id_kv = "id=102";
            string funcid_kv = "funcid=15";
            var market_code_dictionary = securities.GroupBy(s => s.Market).ToDictionary(g => g.Key,
                g => g.Select(s => s.Code));
            string codelist_kv = string.Format("codelist={0}",
                string.Join(";", market_code_dictionary.Select(kv => string.Format("{0}({1})",
                kv.Key, string.Join(",", kv.Value.Select(code => code.ToString()))))));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, codelist_kv));
        }

        /// <summary>
        /// funcid 18 for a single security, sent as separate market and code keys rather than a
        /// codelist.
        /// </summary>
        public static async Task<DataResponseV2> RequestSecurityBlockNamesV2(this DataCenter data_center,
                                                    Security security) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=18";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, market_kv, code_kv));
        }
        /// <summary>
        /// funcid 16 with a fixed blockname and no caller input.
        /// </summary>
        public static async Task<DataResponseV2> RequestFutureStockRelativeContentV2(this DataCenter data_center) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=16";
            string code_kv = "blockname=CHINAFUTURELINK";
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, code_kv));
        }

        /// <summary>
        /// funcid 5 for one security, by market and code.
        /// </summary>
        public static async Task<DataResponseV2> RequestAHRelativeSecurityV2(this DataCenter data_center,
                                                Security security) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=5";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, market_kv, code_kv));
        }

        /// <summary>
        /// Writes the block id as uppercase hexadecimal with a 0x prefix, so 4660 becomes
        /// blockid=0x1234. The sorted block requests further down write the hex digits without the
        /// prefix.
        /// </summary>
        public static async Task<DataResponseV2> RequestBlockContentV2(this DataCenter data_center, uint block_id) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=12";
            string block_name = string.Format("blockid=0x{0}", block_id.ToString("X"));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, block_name));
        }

        /// <summary>
        /// Goes the other way, from block name to block id, through funcid 4. The name is sent as
        /// given.
        /// </summary>
        public static async Task<DataResponseV2> RequestBlockIDV2(this DataCenter data_center, string block_name) {
            string id_kv = "id=102";
            string funcid_kv = "funcid=4";
            string block_name_kv = string.Format("blockname={0}", block_name);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, funcid_kv, block_name_kv));
        }
        #endregion
        
        #region Mines
        public static async Task<DataResponseV2>
            RequestInfoMinesHistoryDetailV2(this DataCenter data_center, Security security,
                                            DateTime start_time, DateTime end_time) {
            // Loads the info tree first if no earlier call has filled it. The load is awaited
            // before the query is sent, but the tree is not read here. A failed load leaves
            // info_tree null, so the next call tries again.
            if (info_tree == null) {
                await data_center.RequestInfoTreeV2();
            }
            string id_kv = "id=1005";
            string infoid_kv = string.Format("infoid={0}", 2053);
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            // Each date is sent as eight digits (year, month, day) taken from the DateTime as it
            // is, with no time-zone change. infoid is fixed at 2053.
            string start_kv = string.Format("start={0}", start_time.ToString("yyyyMMdd"));
            string end_kv = string.Format("end={0}", end_time.ToString("yyyyMMdd"));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, infoid_kv, market_kv, code_kv,
                                                        start_kv, end_kv));
        }

        public static async Task<DataResponseV2>
                    RequestRealtimeInfoMinesHistoryV2(this DataCenter data_center, Security security) {
            string id_kv = "id=1002";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            // Uses the same negative-start form as the count-based requests, fixed at 186 back
            // from end=0.
            string start_kv = "start=-186";
            string end_kv = "end=0";
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, start_kv, end_kv));
        }

        public static async Task<DataResponseV2>
                    RequestRealtimeInfoMinesDetailsV2(this DataCenter data_center, Security security) {
            string id_kv = "id=1006";
            string infoid_kv = string.Format("infoid={0}", 2054);
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            // Start is "now minus one day" in seconds since 1970, computed from UTC.
            string start_kv = string.Format("start={0}", (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds - 24 * 3600);
            // The start value above comes from TotalSeconds, which is a double, so it can be sent
            // with a fractional part. end is the literal -1, and infoid is fixed at 2054.
            string end_kv = "end=-1";
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, infoid_kv, market_kv, code_kv, start_kv,
                                                        end_kv));
        }

        public static async Task<DataResponseV2>
            RequestRealtimeInfoMinesV2(this DataCenter data_center, Security security) {
            // Id 1003 by market and code only.
            string id_kv = "id=1003";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv));
        }
        #endregion
        
        #region Others
        public static async Task<Protocol.DataResponseV2> RequestFuzzySecurityV2(this DataCenter data_center,
                                        IEnumerable<string> codes) {
            // Comma-joins the codes under codelist, so ["a", "b"] gives codelist=a,b and an empty
            // list sends codelist=.
            string id_kv = "id=9";
            string link_code_kv = MakeKeyValues("codelist", codes);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, link_code_kv));
        }

        public static async Task<DataResponseV2> RequestPriceVolumeDistributionV2(this DataCenter data_center,
                                        Security security, IEnumerable<QuoteField> fields) {
            // Id 10 with the security and a datatype list of field ids.
            string id_kv = "id=10";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        public static async Task<DataResponseV2> RequestContributionV2(this DataCenter data_center,
                                        Security security,
                                        int SortId,
                                        string Sortorder,
                                        int SortBegin,
                                        int SortCount,
                                        long ValidBegin,
                                        long ValidEnd,
                                        IEnumerable<QuoteField> fields) {
            // Id 21. The sort and validity keys keep the mixed-case names used here, such as
            // SortBegin and ValidEnd. Sortorder is the caller's string passed through unchanged,
            // not mapped from SortOrder as in the other sorted requests.
            string id_kv = "id=21";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

            string SortBegin_kv = string.Format("SortBegin={0}", SortBegin);
            string SortCount_kv = string.Format("SortCount={0}", SortCount);
            string SortId_kv = string.Format("SortId={0}", SortId);
            string Sortorder_kv = string.Format("Sortorder={0}", Sortorder);
            string ValidBegin_kv = string.Format("ValidBegin={0}", ValidBegin);
            string Validend_kv = string.Format("ValidEnd={0}", ValidEnd);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv,
                                        SortBegin_kv, SortCount_kv, SortId_kv, Sortorder_kv, ValidBegin_kv, Validend_kv));
        }

        public static async Task<Protocol.DataResponseV2>
            RequestShortTermEventsV2(this DataCenter data_center, Market market, int max_count) {
            // Id 1701 with the market and maxcount.
            string id_kv = "id=1701";
            string market_kv = MakeKeyValue("market", string.Join(",", market));
            string maxcount_kv = string.Format("maxcount={0}", max_count);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, maxcount_kv));
        }
        #endregion

        #region Wencai

        /// <summary>
        /// 请求问财通用数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="query_text">问题文本</param>
        /// <param name="params"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestWencaiStocksV2(this DataCenter data_center,
                            string query_text)
        {
            // Supplies four fixed markets and delegates to the overload below, which sends them as
            // one comma-separated market value.
            return await data_center.RequestWencaiStocksV2(query_text, new Market[] { Markets.USHA,
                        Markets.USZA, Markets.USHT, Markets.QuitArrange });
        }

        /// <summary>
        /// 请求问财通用数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="query_text">问题文本</param>
        /// <param name="params"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestWencaiStocksV2(this DataCenter data_center,
                            string query_text, IEnumerable<Market> markets) {
            // The query text goes under querykey as given. JoinKeyValuesV2 does no escaping of its
            // own.
            string id_kv = "id=1601";
            string market_kv = MakeKeyValue("market", string.Join(",", markets));
            string query_kv = string.Format("querykey={0}", query_text);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, query_kv));
        }

        /// <summary>
        /// 请求问财实时数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <param name="indexs"></param>
        /// <param name="timespan"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestWencaiRealtime(this DataCenter data_center,
                            Market market, IEnumerable<Code> codes, IEnumerable<string> fields,
                            IEnumerable<string> indexs, IEnumerable<string> timespan) {
            // Id 1600 for one market. The codes go under codelist, and the three parallel lists go
            // under querykey, keyindex and timestamp, each comma-joined in the caller's order. The
            // n-th entries of fields, indexs and timespan therefore describe one indicator.
            string id_kv = "id=1600";
            string market_kv = MakeKeyValue("market", market.ToString());
            string codes_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string fields_kv = MakeKeyValues("querykey", fields);
            string indexs_kv = MakeKeyValues("keyindex", indexs);
            string timespan_kv = MakeKeyValues("timestamp", timespan);
            var resp = await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv,
                    codes_kv, fields_kv, indexs_kv, timespan_kv));
            // After the reply arrives, requestInfo is set to the market. This lets the results of
            // the grouped overload below be told apart, since they are otherwise identical in
            // shape.
            resp.requestInfo = market;
            return resp;

        }

        /// <summary>
        /// 请求问财实时数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <param name="indexs"></param>
        /// <param name="timespan"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestWencaiRealtime(this DataCenter data_center,
                            IEnumerable<Security> securities, IEnumerable<string> fields,
                            IEnumerable<string> indexs, IEnumerable<string> timespan) {
            // Buckets the securities by market. When TryGetValue misses, codes stays null, so a
            // new list is created and stored under that market before the security is added.
            // Securities keep their input order within each market.
            var market_code_dictionary = new Dictionary<Market, List<Security>>();
            foreach (var security in securities) {
                List<Security> codes;
                market_code_dictionary.TryGetValue(security.Market, out codes);
                if (codes == null) {
                    codes = new List<Security>();
                    market_code_dictionary[security.Market] = codes;
                }
                codes.Add(security);
            }
            var tasks = new List<Task<DataResponseV2>>();
            // One request is started per market, with the same fields, indexs and timespan each
            // time, and all are awaited together.
            foreach (var market_code in market_code_dictionary) {
                tasks.Add(data_center.RequestWencaiRealtime(market_code.Key, market_code.Value.Select(s => s.Code),
                        fields, indexs, timespan));
            }
            // The responses come back in the order the tasks were added, which is the dictionary's
            // enumeration order; each one carries its market in requestInfo.
            return await Task.WhenAll(tasks);
        }

        /// <summary>
        /// 请求问财实时数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <param name="indexs"></param>
        /// <param name="timespan"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestWencaiRealtime(this DataCenter data_center,
                            IEnumerable<Security> securities, IEnumerable<IwencaiField> fields) {
            // Splits each IwencaiField into its ui_text, index and timestamp using three separate
            // projections of the same sequence. The three lists stay aligned only if fields yields
            // the same items in the same order each time it is enumerated, as lists and arrays do.
            return await data_center.RequestWencaiRealtime(securities, fields.Select(item => item.ui_text),
                                        fields.Select(item =>  item.index.ToString()), fields.Select(item => item.timestamp));
        }

        /// <summary>
        /// 问财智能选股接口（爬虫）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="query_text"></param>
        /// <param name="params"></param>
        /// <returns></returns>
        public static async Task<string> RequestQueryWencaiV2(this DataCenter data_center, string query_text)
        {
            // Goes straight to an HTTP endpoint through Globals.HttpGetStringAsync instead of the
            // data center, which this method doesn't use. The query text is URL-escaped into the
            // path, so a space becomes %20.
            return await Globals.HttpGetStringAsync(string.Format("http://zx.quotes.example/i/index/index/app/11/q/{0}",Uri.EscapeDataString(query_text)));
        }

        /// <summary>
        /// 问财相关数据
        /// <param name="data_center"></param>
        /// <param name="securities"></param>
        /// <param name="sort_args"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestWencaiSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs sort_args) {
            // Only sort_args.sort_by is used: it becomes the single indicator requested for all
            // the securities, grouped by market. The begin, count and order in sort_args are not
            // sent by this method.
            return await data_center.RequestWencaiRealtime(securities,new List<IwencaiField>(){ sort_args.sort_by as IwencaiField}
                        );
        }

        /// <summary>
        /// 问财获取标签排序
        /// <param name="data_center"></param>
        /// <param name="block_id"></param>
        /// <param name="sort_args"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestWencaiCollectionV2(this DataCenter data_center,
                                        int block_id, int sort_begin, int sort_count, IwencaiField sort_field,
                                        SortOrder sort_order) {
            // Unlike the QuoteField sort requests, this sends order as 1 for Descending and 0
            // otherwise, and writes blockid as hex without a prefix, so 255 gives blockid=FF.
            // sortid is fixed at 0; the sort field is identified by querykey and keyindex instead.
            IwencaiField field = sort_field;
            var id_kv = "id=1600";
            var querykey_kv = string.Format("querykey={0}", field.ui_text);
            var sortbegin_kv = string.Format("sortbegin={0}", sort_begin);
            var sortcount_kv = string.Format("sortcount={0}", sort_count);
            var indexKey_kv = string.Format("keyindex={0}", field.index);
            var blockid_kv = string.Format("blockid={0}", block_id.ToString("X"));
            var sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "1" : "0");
            var needmarket_kv = "needmarket=1";
            var sortid_kv = "sortid=0";
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, querykey_kv, sortbegin_kv,
                                        sortcount_kv, indexKey_kv, sortorder_kv, needmarket_kv, sortid_kv, blockid_kv));
        }
        #endregion

        #region Realtime, Level2
        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="field"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestRealtimeV2(this DataCenter data_center, int id,
                        Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields)
        {
            // Builds one realtime query for a single market. The id is either the group id chosen
            // by DistributeRequestIds (200, 201 or 202) or one the caller gives.
            string id_kv = MakeKeyValue("id", id.ToString());
            string market_kv = MakeKeyValue("market", market.ToString());
            string codes_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, codes_kv, datatype_kv));
        }
        public static async Task<DataResponseV2> RequestLevel2Data(this DataCenter data_center, int request_id,
                                                        Security security, String start) {
            // datatype is fixed at 10 whatever the request id. start is appended last, and only
            // when non-empty, so null and an empty string both leave it out.
            string id_kv = MakeKeyValue("id", request_id.ToString());
            string market_kv = MakeKeyValue("market", security.Market.ToString());
            string code_kv = MakeKeyValue("code", security.Code.ToString());
            string datatype_kv = MakeKeyValue("datatype", "10");
            if (!String.IsNullOrEmpty(start)) {
                string start_kv = MakeKeyValue("start", start);
                return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv,
                                                datatype_kv, start_kv));
            } else {
                return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv,
                                                datatype_kv));
            }
        }
        /// <summary>
        /// ClassifiedRealTimeRequestIds pulls each of these five lists out of the caller's fields
        /// and requests them in groups of their own, apart from the caller's other fields.
        /// </summary>
        private static readonly List<QuoteField> realtime_trend_fields = new List<QuoteField> { QuoteFields.BLOCK_ACCER };
        private static readonly List<QuoteField> realtime_candle_field = new List<QuoteField>{
            QuoteFields.ZHANGDIFU_5D, QuoteFields.ZHANGDIFU_10D, QuoteFields.ZHANGDIFU_20D
        };
        private static readonly List<QuoteField> realtime_Industy_field = new List<QuoteField> { QuoteFields.industry };
        private static readonly List<QuoteField> realtime_posistion_field = new List<QuoteField> { QuoteFields.pre_posistion, QuoteFields.position_increase_daily };
        private static readonly List<QuoteField> realtime_exchanged_field = new List<QuoteField> { QuoteFields.CDR_YJL };

        /// <summary>
        /// Moves the fields found in target_fields out of fields. Their request groups are appended
        /// to infos, and through ref the caller's variable is replaced by a filtered sequence
        /// without them. Both filters are lazy, so after the five calls fields is a chain of Where
        /// clauses over the caller's list, evaluated when DistributeRequestIds finally enumerates
        /// it. When no field matches, fields is left as it was.
        /// </summary>
        private static void UpdateQuoteFieldRequestInfoList(ref IEnumerable<QuoteField> fields, List<QuoteField> target_fields,
                                                            List<QuoteFieldRequestInfo> infos, RequestType type) {
            IEnumerable<QuoteField> tmp_fields = fields.Where(item => { return target_fields.IndexOf(item) >= 0; });
            if (tmp_fields.Any()) {
                infos.AddRange(DistributeRequestIds(tmp_fields, type));
                fields = fields.Where(item => { return target_fields.IndexOf(item) < 0; });
            }
        }

        /// <summary>
        /// Handles the five special lists in a fixed order and then distributes whatever is left,
        /// so infos holds the special groups first. For example, with fields [industry, X],
        /// industry forms its own group under 200, 201 or 202 depending on its class, and X is
        /// grouped with the other remaining fields. Two groups can carry the same request id and
        /// are still sent as separate requests.
        /// </summary>
        private static List<QuoteFieldRequestInfo> ClassifiedRealTimeRequestIds(IEnumerable<Security> codes,
                                                        IEnumerable<QuoteField> fields) {
            var infos = new List<QuoteFieldRequestInfo>();
            UpdateQuoteFieldRequestInfoList(ref fields, realtime_trend_fields, infos, RequestType.realtime);
            UpdateQuoteFieldRequestInfoList(ref fields, realtime_candle_field, infos, RequestType.realtime);
            UpdateQuoteFieldRequestInfoList(ref fields, realtime_Industy_field, infos, RequestType.realtime);
            UpdateQuoteFieldRequestInfoList(ref fields, realtime_posistion_field, infos, RequestType.realtime);
            UpdateQuoteFieldRequestInfoList(ref fields, realtime_exchanged_field, infos, RequestType.realtime);
            infos.AddRange(DistributeRequestIds(fields, RequestType.realtime));
            return infos;
        }

        /// <summary>
        /// In each id list, index 0 is for quote (hq) fields, 1 for finance fields, 2 for the rest,
        /// and 3 for prev_close and pre_settlement. The realtime and trend lists have no index 3,
        /// and they don't need one because that group is filled only for candle requests.
        /// </summary>
        private static List<int> realtime_classfic_request_ids = new List<int> { 200, 201, 202 };
        private static List<int> candle_classfic_request_ids = new List<int> { 210, 211, 212, 213 };
        private static List<int> trend_classfic_request_ids = new List<int> { 207, 208, 208 };
        /// <summary>
        /// Chooses which id list DistributeRequestIds uses and which date_time and finance rules it
        /// applies.
        /// </summary>
        private enum RequestType {
            realtime = 0, candle = 1, trend = 2
        };
        /// <summary>
        /// Splits fields into up to four groups by class: hq ids, finance ids, everything else,
        /// and, for candle only, prev_close and pre_settlement. Each non-empty group becomes one
        /// QuoteFieldRequestInfo holding its sorted fields and the id at the group's index in the
        /// list for request_type, added in the order hq, finance, other, yesterday. An empty input
        /// returns an empty list, so callers then send nothing.
        /// </summary>
        private static List<QuoteFieldRequestInfo> DistributeRequestIds(IEnumerable<QuoteField> fields,
                                                                        RequestType request_type) {
            var infos = new List<QuoteFieldRequestInfo>();
            var hq_fields = new List<QuoteField>();
            var finance_fields = new List<QuoteField>();
            var other_fields = new List<QuoteField>();
            var hq_yesterday_fields = new List<QuoteField>();
            foreach (var field in fields) {
                if (QuoteField.IsHqId(field.FieldID)) {
                    // A caller-supplied date_time is dropped for candle and trend because it is
                    // added back to each group below. For realtime it stays as an ordinary hq
                    // field.
                    if (field.Equals(QuoteFields.date_time)
                        && (request_type == RequestType.candle || request_type == RequestType.trend)) {
                        //K线和分时请求不要日期
                        continue;
                    }
                    // Only candle requests move prev_close and pre_settlement into their own
                    // group. For realtime and trend they fall through into hq_fields.
                    if (field.Equals(QuoteFields.prev_close) || field.Equals(QuoteFields.pre_settlement)) {
                        //这两个字段需要和日期一块请求
                        if (request_type == RequestType.candle) {
                            hq_yesterday_fields.Add(field);
                            continue;
                        }
                    }
                    hq_fields.Add(field);
                } else if (QuoteField.IsFinanceId(field.FieldID)) {
                    // Finance fields are skipped entirely for trend, so a trend request with only
                    // finance fields produces no group at all.
                    if (request_type == RequestType.trend)
                        continue;
                    else
                        finance_fields.Add(field);
                }
                else {
                    other_fields.Add(field);
                }
            }
            List<int> classfic_request_ids = realtime_classfic_request_ids;
            if (request_type == RequestType.candle)
                classfic_request_ids = candle_classfic_request_ids;
            if (request_type == RequestType.trend)
                classfic_request_ids = trend_classfic_request_ids;
            if (hq_fields.Any()) {
                if (request_type == RequestType.candle || request_type == RequestType.trend) {
                    //K线必要请求时间作为序列X坐标
                    if (hq_fields.IndexOf(QuoteFields.date_time) < 0) {
                        // Because date_time is inserted and then the list is sorted, it ends up
                        // wherever QuoteField's ordering places it, not necessarily first. The
                        // IndexOf check guards against adding it twice.
                        hq_fields.Insert(0, QuoteFields.date_time);
                    }
                }
                hq_fields.Sort();
                infos.Add(new QuoteFieldRequestInfo { request_ids = hq_fields, request_id = classfic_request_ids[0] });
            }
            if (finance_fields.Any()) {
                if (request_type == RequestType.candle) {
                    //K线必要请求时间作为序列X坐标
                    finance_fields.Insert(0, QuoteFields.date_time);
                }
                // For candle, the date_time inserted just above can repeat a field that is already
                // present, so Distinct drops repeats before the list is stored under index 1.
                finance_fields.Sort();
                var distinct_fileds = finance_fields.Distinct();
                infos.Add(new QuoteFieldRequestInfo { request_ids = distinct_fileds.ToList(), request_id = classfic_request_ids[1] });
            }
            if (other_fields.Any()) {
                if (request_type == RequestType.candle || request_type == RequestType.trend) {
                    //k线分时请求其他字段需要日期戳
                    other_fields.Insert(0, QuoteFields.date_time);
                }
                // Other fields also get date_time for candle and trend. This list is sorted but
                // not de-duplicated, and it uses index 2.
                other_fields.Sort();
                infos.Add(new QuoteFieldRequestInfo { request_ids = other_fields, request_id = classfic_request_ids[2] });
            }
            if (hq_yesterday_fields.Any()) {
                // This group exists only for candle, so it always gets date_time. For example, if
                // prev_close and some X are hq fields in a candle request, two groups result:
                // [date_time, X] under 210 and [date_time, prev_close] under 213, each sorted.
                if (request_type == RequestType.candle) {
                    hq_yesterday_fields.Insert(0, QuoteFields.date_time);
                }
                hq_yesterday_fields.Sort();
                infos.Add(new QuoteFieldRequestInfo { request_ids = hq_yesterday_fields, request_id = classfic_request_ids[3] });
            }
            return infos;
        }

        /// <summary>
        /// 重新设置计算器字段Id，将计算器id替换成基本数据field
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static List<QuoteFieldRequestInfo> ResetClaculatorIds(List<QuoteField> fields, bool isPush = false) {
            List<QuoteFieldRequestInfo> request_infos = new List<QuoteFieldRequestInfo>();
            // calc_fields is a ToList snapshot, so removing items from fields inside the loop is
            // allowed. Base fields added here are not checked for being calculator ids themselves.
            List<QuoteField> calc_fields = fields.Where(id => {
                return CalculatorCenter.IsCalclatorId(id);
            }).ToList();
            if (calc_fields.Any()) {
                foreach (var calc_field in calc_fields) {
                    fields.Remove(calc_field);
                    var base_fields = CalculatorCenter.GetCalcBaseIds(calc_field);
                    foreach (var base_field in base_fields) {
                        // The IndexOf check keeps a base field shared by two calculators from
                        // being added twice.
                        if (fields.IndexOf(base_field) < 0) {
                            fields.Add(base_field);
                        }
                    }
                    var releated_securities = CalculatorCenter.GetCalcReleatedCodeInfos(calc_field);
                    foreach (var securities in releated_securities) {
                        if (isPush) {
                            var quote_field_request_info = new QuoteFieldRequestInfo {
                                securities = securities.Securities.ToList(),
                                request_ids = securities.Fields.ToList(),
                            };
                            request_infos.Add(quote_field_request_info);
                        }
                        else {
                            List<QuoteFieldRequestInfo> tmp_request_infos = DistributeRequestIds(securities.Fields, RequestType.realtime);
                            if (tmp_request_infos.Any()) {
                                foreach (var tmp_request_info in tmp_request_infos) {
                                    tmp_request_info.securities = securities.Securities.ToList();
                                    // Merge folds the new group into the first existing group with
                                    // the same first-security market and request id, adding only
                                    // the securities and fields it lacks. If IsCanMerge throws,
                                    // for example from First on an empty securities list, the
                                    // group is simply added on its own.
                                    if (request_infos.Count > 0) {
                                        try {
                                            var find_request = request_infos.Find(o => o.IsCanMerge(tmp_request_info));
                                            if (find_request == null) {
                                                request_infos.Add(tmp_request_info);
                                            }
                                            else {
                                                find_request.Merge(tmp_request_info);
                                            }
                                        }
                                        catch (Exception exc) {
                                            request_infos.Add(tmp_request_info);
                                        }
                                    }
                                    else {
                                        request_infos.Add(tmp_request_info);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return request_infos;
        }

        /// <summary>
        /// Describes one planned request. request_ids holds the QuoteField objects to ask for, not
        /// numbers; request_id is the query id; securities lists the targets. securities is null
        /// for groups made by DistributeRequestIds, and callers then substitute their own
        /// securities.
        /// </summary>
        public class QuoteFieldRequestInfo {
            public List<QuoteField> request_ids;
            public int request_id;
            public List<Security> securities;
            /// <summary>
            /// 两个类是否可以合并
            /// </summary>
            /// <param name="info"></param>
            /// <returns></returns>
            public bool IsCanMerge(QuoteFieldRequestInfo info) {
                // Only the first security on each side is compared, so two groups match when those
                // two share a market and the request ids are equal. Both securities lists must be
                // non-empty.
                if (securities.First().Market == info.securities.First().Market &&
                    request_id == info.request_id) {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// 合并数据
            /// </summary>
            /// <param name="info"></param>
            public void Merge(QuoteFieldRequestInfo info) {
                // Appends the securities and fields of the other group that this one lacks,
                // keeping this group's order and changing only this instance. Duplicates are found
                // with IndexOf, so equality is whatever Security and QuoteField define.
                foreach (var item in info.securities) {
                    if (securities.IndexOf(item) < 0) {
                        securities.Add(item);
                    }
                }
                foreach (var item in info.request_ids) {
                    if (request_ids.IndexOf(item) < 0) {
                        request_ids.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 获取实时数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="securities"></param>
        /// <param name="req_fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestRealtimeV2(this DataCenter data_center,
                                        Security security, IEnumerable<QuoteField> req_fields) {
            // Copying the fields lets ResetClaculatorIds rewrite the list without touching the
            // caller's sequence. The calculator groups are queued before the classified groups.
            var fields = req_fields.ToList();
            var request_infos = new List<QuoteFieldRequestInfo>();
            request_infos.AddRange(ResetClaculatorIds(fields));
            request_infos.AddRange(ClassifiedRealTimeRequestIds(new[] { security }, fields));
            var tasks = new List<Task<IEnumerable<DataResponseV2>>>();
            List<Security> security_list = new List<Security> { security };
            // Groups without their own securities, which includes every classified group, target
            // the one security. Each group goes through the per-market overload, which returns a
            // sequence, and the results are flattened in group order.
            foreach (var quoteField_request_info in request_infos) {
                tasks.Add(data_center.RequestRealtimeV2(quoteField_request_info.request_id,
                         quoteField_request_info.securities == null ? security_list : quoteField_request_info.securities,
                         quoteField_request_info.request_ids));
            }
            var responses = await Task.WhenAll(tasks.ToArray());
            var rets = new List<Protocol.DataResponseV2>();
            foreach (var response in responses) {
                rets.AddRange(response);
            }
            return rets;
        }

        /// <summary>
        /// 获取实时数据接口
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="id"></param>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestRealtimeV2(this DataCenter data_center,
                                        int id, IEnumerable<Security> securities, IEnumerable<QuoteField> fields) {
            // Buckets the securities by market the same way as the indicator requests, then sends
            // one request per market with the same id and fields, all awaited together.
            var market_code_dictionary = new Dictionary<Market, List<Security>>();
            foreach (var security in securities) {
                List<Security> codes;
                market_code_dictionary.TryGetValue(security.Market, out codes);
                if (codes == null) {
                    codes = new List<Security>();
                    market_code_dictionary[security.Market] = codes;
                }
                codes.Add(security);
            }
            var tasks = new List<Task<Protocol.DataResponseV2>>();
            foreach (var market_code in market_code_dictionary) {
                tasks.Add(data_center.RequestRealtimeV2(id, (market_code.Key), market_code.Value.Select(s => s.Code),
                    fields));
            }
            return await Task.WhenAll(tasks);
        }

        /// <summary>
        /// 获取实时行情数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities,
                                       IEnumerable<QuoteField> req_fields) {
            // Same flow as the single-security overload. Groups without their own securities
            // target the whole securities sequence, which the per-market overload then splits by
            // market.
            var fields = req_fields.ToList();
            var request_infos = new List<QuoteFieldRequestInfo>();
            request_infos.AddRange(ResetClaculatorIds(fields));
            request_infos.AddRange(ClassifiedRealTimeRequestIds(securities, fields));
            var tasks = new List<Task<IEnumerable<DataResponseV2>>>();
            foreach (var quoteField_request_info in request_infos) {
                tasks.Add(data_center.RequestRealtimeV2(quoteField_request_info.request_id,
                         quoteField_request_info.securities == null ? securities : quoteField_request_info.securities,
                         quoteField_request_info.request_ids));
            }
            var responses = await Task.WhenAll(tasks.ToArray());
            var rets = new List<Protocol.DataResponseV2>();
            foreach (var response in responses) {
                rets.AddRange(response);
            }
            return rets;
        }

        /// <summary>
        /// 获取期权实时数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestOptionArg(this DataCenter data_center,
                                                        IEnumerable<Security> securities, IEnumerable<QuoteField> fields) {
            // Options are grouped by market like the realtime requests. full_code is added once to
            // the field list shared by all the per-market requests.
            var market_code_dictionary = new Dictionary<Market, List<Security>>();
            foreach (var security in securities) {
                List<Security> codes;
                market_code_dictionary.TryGetValue(security.Market, out codes);
                if (codes == null) {
                    codes = new List<Security>();
                    market_code_dictionary[security.Market] = codes;
                }
                codes.Add(security);
            }
            //期权计算数据特性，必须包含code,
            List<QuoteField> outfields = fields.ToList(); ;
            if (outfields.IndexOf(QuoteFields.full_code) < 0)
                outfields.Add(QuoteFields.full_code);
            var tasks = new List<Task<Weldalio.Core.Protocols.DataResponseV2>>();
            foreach (var market_code in market_code_dictionary) {
                tasks.Add(data_center.RequestOptionArg(market_code.Key, (market_code.Value.Select(s => s.Code)), outfields));
            }
            return await Task.WhenAll(tasks.ToArray());
        }

        /// <summary>
        /// 获取期权实时数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestOptionArg(this DataCenter data_center,
                                                        Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields) {
            // Fixed id 202. datatype lists every field including full_code, while extdatatype
            // lists them without it, so fields [X, full_code] send both ids in datatype and only
            // X's id in extdatatype. extmod is fixed.
            string id_kv = MakeKeyValue("id", "202");
            string market_kv = MakeKeyValue("market", market.ToString());
            string codes_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

            List<QuoteField> tmp_fields = fields.Where(field => !field.Equals(QuoteFields.full_code)).ToList();
            string extdatatype_kv = MakeKeyValues("extdatatype", tmp_fields.Select(field => field.FieldID.ToString()));

            string extmod_kv = MakeKeyValue("extmod", "shopt");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, codes_kv, datatype_kv, extdatatype_kv, extmod_kv));
        }
        #endregion

        #region K-Line
        #region K-Line V1
        /// <summary>
        /// Converts rights_args into the two protocol strings and period into its numeric id, then
        /// parses end_time as a 64-bit number. Convert.ToInt64 turns a null string into 0 and
        /// throws FormatException for text that is not a number.
        /// </summary>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestCandleV2(this DataCenter data_center,
                                        Security security, Period period, long count, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args) {
            string Right = RightConverter.ToProtocolString(rights_args.Status);
            string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);
            return await data_center.RequestCandleV2(security, (uint)period.GetRealId(), count, System.Convert.ToInt64(end_time), fields, Right, Rights_Opt);
        }

        /// <summary>
        /// 获取K线
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="period"></param>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestCandleV2(this DataCenter data_center,
                                        Security security, Period period, string start_time, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args) {
            // Same conversions as the count overload, but start and end are forwarded as strings
            // without parsing.
            string Right = RightConverter.ToProtocolString(rights_args.Status);
            string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);
            return await data_center.RequestCandleV2(security, (uint)period.GetRealId(), start_time, end_time, fields, Right, Rights_Opt);
        }
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestCandleV2(this DataCenter data_center,
                                        Security security, uint period, long count, long end_time, IEnumerable<QuoteField> fields, String Right, String Rights_Opt)
        {
            // Splits the fields into candle groups, so each group gets date_time and its own id
            // from 210 to 213. All groups are sent at once and the responses come back in group
            // order.
            List<QuoteFieldRequestInfo> request_infos = DistributeRequestIds(fields, RequestType.candle);
            var tasks = new List<Task<Protocol.DataResponseV2>>();
            foreach (var quoteField_request_info in request_infos) {
                tasks.Add(data_center.RequestCandleV2(quoteField_request_info.request_id, security, period, count, end_time,
                                        quoteField_request_info.request_ids, Right, Rights_Opt));
            }
            Protocol.DataResponseV2[] responses = await Task.WhenAll(tasks.ToArray());
            return responses;
        }

        /// <summary>
        /// 获取K线
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>
        /// <param name="security"></param>
        /// <param name="period"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestCandleV2(this DataCenter data_center,
                                        Security security, uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, String Right, String Rights_Opt) {
            // Same grouping as the count overload, using the start/end builder for each group.
            List<QuoteFieldRequestInfo> request_infos = DistributeRequestIds(fields, RequestType.candle);
            var tasks = new List<Task<Protocol.DataResponseV2>>();
            foreach (var quoteField_request_info in request_infos) {
                tasks.Add(data_center.RequestCandleV2(quoteField_request_info.request_id, security, period, start_time, end_time,
                        quoteField_request_info.request_ids, Right, Rights_Opt));
            }
            Protocol.DataResponseV2[] responses = await Task.WhenAll(tasks.ToArray());
            return responses;
        }

        /// <summary>
        /// Both private builders add keys in the order id, market, code, start, end, datatype,
        /// period, followed by the optional fuquan and fuquanopt. An empty string leaves its key
        /// out, and Right and Rights_Opt must not be null because their Length is read.
        /// </summary>
        private static async Task<DataResponseV2> RequestCandleV2(this DataCenter data_center, int id, Security code,
                                        uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, String Right, String Rights_Opt) {
            string id_kv = MakeKeyValue("id", id.ToString());
            string market_kv = MakeKeyValue("market", code.Market.ToString());
            string code_kv = MakeKeyValue("code", code.Code.ToString());
            string start_kv = MakeKeyValue("start", start_time.ToString());
            string end_kv = MakeKeyValue("end", end_time.ToString());
            string period_kv = MakeKeyValue("period", period.ToString());
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

            List<string> argvs_list = new List<string>();
            argvs_list.Add(id_kv); argvs_list.Add(market_kv); argvs_list.Add(code_kv); argvs_list.Add(start_kv);
            argvs_list.Add(end_kv); argvs_list.Add(datatype_kv); argvs_list.Add(period_kv);
            //复权参数
            if (Right.Length > 0)
                argvs_list.Add(MakeKeyValue("fuquan", Right));
            if (Rights_Opt.Length > 0)
                argvs_list.Add(MakeKeyValue("fuquanopt", Rights_Opt));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(argvs_list.ToArray()));
        }

        private static async Task<DataResponseV2> RequestCandleV2(this DataCenter data_center, int id, Security code,
                                        uint period, long count, long end_time, IEnumerable<QuoteField> fields, String Right, String Rights_Opt) {
            string id_kv = MakeKeyValue("id", id.ToString());
            string market_kv = MakeKeyValue("market", code.Market.ToString());
            string code_kv = MakeKeyValue("code", code.Code.ToString());
            // start is minus count, so count=120 sends start=-120, counted back from end.
            string start_kv = MakeKeyValue("start", (-count).ToString());
            string end_kv = MakeKeyValue("end", end_time.ToString());
            string period_kv = MakeKeyValue("period", period.ToString());
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

            List<string> argvs_list = new List<string>();
            argvs_list.Add(id_kv); argvs_list.Add(market_kv);
            argvs_list.Add(code_kv); argvs_list.Add(start_kv); argvs_list.Add(end_kv); argvs_list.Add(datatype_kv); argvs_list.Add(period_kv);
            //复权参数
            if (Right.Length > 0)
                argvs_list.Add(MakeKeyValue("fuquan", Right));
            if (Rights_Opt.Length > 0)
                argvs_list.Add(MakeKeyValue("fuquanopt", Rights_Opt));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(argvs_list.ToArray()));
        }
        #endregion
        #endregion
      
        #region Rank Board
        /// <summary>
        /// 获取市场股票列表排行榜数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="securities"></param>
        /// <param name="sort_begin"></param>
        /// <param name="sort_count"></param>
        /// <param name="sort_id"></param>
        /// <param name="sort_order"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<Protocol.DataResponseV2>> RequestSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs sort_args) {
            // Indicator sort fields take the indicator path. Any other sort_by is cast to
            // QuoteField and sent as one sorted request, wrapped in a one-element list so that
            // both paths return a sequence.
            if (sort_args.sort_by is IwencaiField) {
                return await data_center.RequestWencaiSortedSecuritiesV2(securities, sort_args);
            }
            var response = await data_center.RequestSortedSecuritiesV2(securities, sort_args.begin, sort_args.count,
                                                            sort_args.sort_by as QuoteField, sort_args.order);
            var response_list = new List<Protocol.DataResponseV2>();
            response_list.Add(response);
            return response_list;
        }

        /// <summary>
        /// 获取排序过的结果集（市场股票列表排行榜数据）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="markets"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestSortedSecuritiesV2(this DataCenter data_center,
                                        IEnumerable<Security> securities, int sort_begin, int sort_count, QuoteField sort_field,
                                        SortOrder sort_order) {
            string id_kv = "id=7";
            // Uses the same grouped market(code,...) list as the industry requests, but under
            // blockcodelist and with id 7.
            var market_code_dictionary = securities.GroupBy(s => s.Market).ToDictionary(g => g.Key,
                g => g.Select(s => s.Code));
            string codelist_kv = string.Format("blockcodelist={0}",
                string.Join(";", market_code_dictionary.Select(kv => string.Format("{0}({1})",
                kv.Key, string.Join(",", kv.Value.Select(code => code.ToString()))))));

            string sortbegin_vk = string.Format("sortbegin={0}", sort_begin);
            string sortcount_kv = string.Format("sortcount={0}", sort_count);
            string sortid_kv = string.Format("sortid={0}", sort_field.FieldID);
            string sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "D" : "A");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, codelist_kv, sortbegin_vk, sortcount_kv, sortid_kv, sortorder_kv));
        }


        /// <summary>
        ///获取某个标签内容的排序
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="block_id"></param>
        /// <param name="sort_begin"></param>
        /// <param name="sort_count"></param>
        /// <param name="sort_id"></param>
        /// <param name="sort_order"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id,
                                        SortArgs sort_args) {
            // The as-cast chooses the path: a non-null IwencaiField goes to
            // RequestWencaiCollectionV2, and anything else is cast to QuoteField for the block
            // request.
            IwencaiField sort_field = sort_args.sort_by as IwencaiField;
            if (sort_field != null) {
                return await data_center.RequestWencaiCollectionV2(block_id, sort_args.begin, sort_args.count,
                   sort_field, sort_args.order);
            } else {
                return await data_center.RequestSortedCollectionV2(block_id, sort_args.begin, sort_args.count,
                   sort_args.sort_by as QuoteField, sort_args.order);
            }
        }

        public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id,
                                        int sort_begin, int sort_count, QuoteField sort_field,
                                        SortOrder sort_order) {
            var id_kv = "id=7";
            // The block id is hex without a prefix, so 255 gives blockid=FF. reqflag is fixed.
            var blockid_kv = string.Format("blockid={0}", block_id.ToString("X"));
            var reqflag_kv = "reqflag=blockserver";
            var sortbegin_vk = string.Format("sortbegin={0}", sort_begin);
            var sortcount_kv = string.Format("sortcount={0}", sort_count);
            var sortid_kv = string.Format("sortid={0}", sort_field.FieldID);
            var sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "D" : "A");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, blockid_kv, reqflag_kv, sortbegin_vk, sortcount_kv,
                                        sortid_kv, sortorder_kv));
        }


        /// <summary>
        /// Builds the same query as the QuoteField overload of RequestSortedCollectionV2.
        /// </summary>
        public static async Task<DataResponseV2> RequestSortedBlockContentV2(this DataCenter data_center, int block_id,
                                        int sort_begin, int sort_count, QuoteField sort_field,
                                        SortOrder sort_order) {
            var id_kv = "id=7";
            var blockid_kv = string.Format("blockid={0}", block_id.ToString("X"));
            var reqflag_kv = "reqflag=blockserver";
            var sortbegin_vk = string.Format("sortbegin={0}", sort_begin);
            var sortcount_kv = string.Format("sortcount={0}", sort_count);
            var sortid_kv = string.Format("sortid={0}", sort_field.FieldID);
            var sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "D" : "A");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, blockid_kv, reqflag_kv, sortbegin_vk, sortcount_kv,
                                        sortid_kv, sortorder_kv));
        }
        #endregion

        #region 市场
        /// <summary>
        /// 获取交易所股票列表排行数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="securities"></param>
        /// <param name="sort_begin"></param>
        /// <param name="sort_count"></param>
        /// <param name="sort_field"></param>
        /// <param name="sort_order"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestMarketSecurityListV2(this DataCenter data_center, Market market,
                                                        int sort_begin, int sort_count, Field sort_field, SortOrder sort_order) {
            // Id 6 sorts a whole market. sort_field is a general Field here, and only its FieldID
            // is sent.
            string id_kv = "id=6";
            string market_kv = string.Format("market={0}", market.ToString());
            string sortbegin_vk = string.Format("sortbegin={0}", sort_begin);
            string sortcount_kv = string.Format("sortcount={0}", sort_count);
            string sortid_kv = string.Format("sortid={0}", sort_field.FieldID);
            string sortorder_kv = string.Format("sortorder={0}", sort_order == SortOrder.Descending ? "D" : "A");
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, sortbegin_vk, sortcount_kv, sortid_kv, sortorder_kv));
        }

        /// <summary>
        /// 获取股票列表模糊匹配查询
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="query_key"></param>
        /// <returns></returns>
        public static async Task<Protocol.DataResponseV2> RequestQuerySecuritiesV2(this DataCenter data_center, string query_key) {
            // Id 8 with the pattern sent as given.
            string id_kv = "id=8";
            string pattern_kv = string.Format("pattern={0}", query_key);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, pattern_kv));
        }
        public static async Task<Protocol.DataResponseV2> RequestQuerySecuritiesWithMarketV2(this DataCenter data_center, string query_key, string needmarket) {
            string id_kv = "id=8";
            string pattern_kv = string.Format("pattern={0}", query_key);
            // Adds needmarket with the caller's text unchanged.
            string status_kv = string.Format("needmarket={0}", needmarket);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, pattern_kv, status_kv));
        }
        #endregion

        #region Minutes
        /// <summary>
        /// 获取竞价数据
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestAuctionV2(this DataCenter data_center,
                                        Security security, string start, string end, IEnumerable<QuoteField> fields) {
            // Id 204; start and end are passed through as the caller's strings.
            string id_kv = "id=204";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string start_kv = string.Format("start={0}", start);
            string end_kv = string.Format("end={0}", end);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, start_kv, end_kv, datatype_kv));
        }
        #endregion

        #region 新闻资讯
        /// <summary>
        /// 获取消息列表
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="info_field"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter data_center,
                                                        Security security, InfoType info_field) {
            // Loads the info tree first if it is missing, then asks from the beginning:
            // DateTime.MinValue makes the next overload send LastTextTime=0.
            if (info_tree == null) {
                await data_center.RequestInfoTreeV2();
            }
            return await data_center.RequestSecurityInfoListV2(security, info_field, DateTime.MinValue, 0);
        }

        /// <summary>
        /// 获取消息列表
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security"></param>
        /// <param name="info_field"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter data_center,
                                                        Security security, InfoType info_field, DateTime start, int summary = 0) {

            // summary is recomputed here, so the value passed in is ignored. It is 1 only for the
            // three listed types and 0 for all others.
            summary = (info_field == InfoType.jalsavan_tape_reading || info_field == InfoType.market_trend_reading ||
                       info_field == InfoType.into_kxyd) ? 1 : 0;
            string id_kv = "id=1001";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            // textid is the enum's integer value.
            string infofield_kv = string.Format("textid={0}", (int)info_field);
            string starttime_kv = "LastTextTime=0";
            // Any start other than MinValue is sent as Unix seconds from DateTimeToUnixTimeStamp.
            if (start != DateTime.MinValue) {
                starttime_kv = string.Format("LastTextTime={0}", start.DateTimeToUnixTimeStamp());
            }
            string summarytime_kv = string.Format("summary={0}", summary);
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, infofield_kv,
                                                        starttime_kv, summarytime_kv));
        }
        #endregion

        #region Level2
        public static async Task<DataResponseV2> RequestLevel2OredrV2(this DataCenter data_center, Security security,
                                                        ICollection<QuoteField> fields) {
            // Id 225 with the security and a datatype list.
            string id_kv = "id=225";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("code={0}", security.Code);
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        public static async Task<DataResponseV2> RequestLevel2OneByeOneV2(this DataCenter data_center, int requestId,
                                                        Security security,
                                                        ICollection<QuoteField> fields) {
            // The caller's number is appended directly as the id.
            var id_kv = "id=" + requestId;
            var market_kv = string.Format("market={0}", security.Market);
            var code_kv = string.Format("code={0}", security.Code);
            var datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return await data_center.RequestDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }
        #endregion

        #region 异步推送
        /// <summary>
        /// 订阅分时（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="name"></param>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeTrendV2(this DataCenter data_center, string name,
                                                        Security security, ICollection<QuoteField> fields) {
            // Subscriptions build their queries the same way but pass them to
            // SubscribeDataV2Async, which returns a push job instead of awaiting a reply. The name
            // argument is not sent.
            string id_kv = "id=10101";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("codelist={0}", security.Code.ToString());
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅五档盘口数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="name"></param>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeBidV2(this DataCenter data_center, string name,
                                                        Security security, ICollection<QuoteField> fields) {
            // Id 10122, with the single code under codelist.
            string id_kv = "id=10122";
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("codelist={0}", security.Code.ToString());
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅全量数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="req_fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeRealtimeV2(this DataCenter data_center,
                                                        Security sec, IEnumerable<QuoteField> req_fields) {
            // full_code is added if missing, then ResetClaculatorIds rewrites calculator fields
            // into base fields. Only that rewrite is used here: the groups it returns for related
            // securities are not subscribed by this single-security overload.
            var fields = req_fields.ToList();
            if (fields.IndexOf(QuoteFields.full_code) < 0) {
                fields.Add(QuoteFields.full_code);
            }
            ResetClaculatorIds(fields, true);
            List<Code> codes = new List<Code> { sec.Code };
            string id_kv = "id=10001";
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅全量数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeRealtimeV2(this DataCenter data_center,
                            Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields) {
            // One job covers one market's codes. Codes and fields are sent exactly as given, with
            // no full_code or calculator handling.
            string id_kv = "id=10001";
            string market_kv = string.Format("market={0}", market);
            string code_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅主力资金流向数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeCapitalFlowV2(this DataCenter data_center,
                                                        Security sec, IEnumerable<QuoteField> fields) {
            // Id 10200 for one security's code.
            List<Code> codes = new List<Code> { sec.Code };
            string id_kv = "id=10200";
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValues("codelist", codes.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅全量数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static IEnumerable<Protocol.IDataPushJob> SubscribeRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities,
                                                            IEnumerable<QuoteField> Reqfields) {
            // Adds full_code and rewrites calculator fields once for all markets. It then starts
            // one subscription per market with the rewritten fields, and one more per calculator
            // group, using that group's first security's market for all of the group's securities.
            var fields = Reqfields.ToList();
            if (fields.IndexOf(QuoteFields.full_code) < 0) {
                fields.Add(QuoteFields.full_code);
            }
            List<DataCenterExtension.QuoteFieldRequestInfo> request_infos = ResetClaculatorIds(fields, true);
            var market_code_dictionary = new Dictionary<Market, List<Security>>();
            foreach (var security in securities) {
                List<Security> codes;
                market_code_dictionary.TryGetValue(security.Market, out codes);
                if (codes == null) {
                    codes = new List<Security>();
                    market_code_dictionary[security.Market] = codes;
                }
                codes.Add(security);
            }
            // Despite its name, tasks holds push jobs. They are returned in creation order: the
            // market jobs first, then the calculator jobs.
            var tasks = new List<Protocol.IDataPushJob>();
            foreach (var market_code in market_code_dictionary) {
                var task = data_center.SubscribeRealtimeV2(market_code.Key,
                                                           market_code.Value.Select(s => s.Code), fields);
                tasks.Add(task);
            }
            foreach (var request_info in request_infos) {
                var task = data_center.SubscribeRealtimeV2(request_info.securities.First().Market,
                                                           request_info.securities.Select(s => s.Code),
                                                           request_info.request_ids);
                tasks.Add(task);
            }
            return tasks;
        }

        /// <summary>
        /// 订阅领涨领跌股数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="requestid"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeLevel2RankV2(this DataCenter data_center, int requestid,
                                            Security sec) {
            // Subscribes with the caller's id and no datatype list.
            string id_kv = string.Format("id={0}", requestid);
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValue("codelist", sec.Code.ToString());
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv));
        }

        /// <summary>
        /// 订阅历史成交数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeTradeHistoryV2(this DataCenter data_center, Security sec,
                                                            IEnumerable<QuoteField> fields) {
            // Ids 10121, 10201 and 10207 each subscribe one security's code with the given fields,
            // differing only in the id.
            string id_kv = "id=10121";
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValues("codelist", new List<Code> { sec.Code }.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅逐笔成交数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeTraderDetailV2(this DataCenter data_center, Security sec,
                    IEnumerable<QuoteField> fields) {
            string id_kv = "id=10201";
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValues("codelist", new List<Code> { sec.Code }.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }

        /// <summary>
        /// 订阅500档爆买爆卖数据（PushCallback）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static Protocol.IDataPushJob SubscribeBidAsk500Rank(this DataCenter data_center, Security sec,
                    IEnumerable<QuoteField> fields) {
            string id_kv = "id=10207";
            string market_kv = string.Format("market={0}", sec.Market);
            string code_kv = MakeKeyValues("codelist", new List<Code> { sec.Code }.Select(code => code.ToString()));
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }
        /// <summary>
        /// Id 1700 with the market only.
        /// </summary>
        public static Protocol.IDataPushJob SubscribeShortTermEventsV2(this DataCenter data_center, Market market) {
            string id_kv = "id=1700";
            string market_kv = string.Format("market={0}", market);
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv));
        }
        #endregion
        
        /// <summary>
        /// Process-wide cache of the info tree. It stays null until RequestInfoTreeV2 succeeds, and
        /// the info-list and mines requests load it when it is null. Only code in this assembly can
        /// set it.
        /// </summary>
        public static InfoTree info_tree { get; internal set; } = null;
        /// <summary>
        /// Maps some InfoType values to fixed HTTP list addresses. The property can't be
        /// reassigned, but because it is a plain Dictionary, any caller can still change its
        /// entries.
        /// </summary>
        public static Dictionary<InfoType, string> OtherInfoRoutes { get; } = new Dictionary<InfoType, string>
		{
			{InfoType.sh_to_hk_news, "http://stock.quotes.example/hgtxw_list/index.xml"},//沪港通新闻
			{InfoType.hk_news, "http://stock.quotes.example/hks/hknews_list/index.xml"},//港股资讯
			{InfoType.hk_pan_info, "http://stock.quotes.example/hks/ggydg_list/index.xml"},//港股资讯盘面
			{InfoType.foreign_exchange_news, "http://index.quotes.example/list/510/index.xml"},//外汇资讯
			{InfoType.foreign_exchange_fx, "http://index.quotes.example/list/whfx/index.xml"},//外汇农产品
			{InfoType.foreign_exchange_cj, "http://index.quotes.example/list/gjcj/index.xml"},//外汇市场
			{InfoType.golabl_market, "http://index.quotes.example/list/583/index.xml"},				//全球市场
			{InfoType.golabl_finance, "http://index.quotes.example/list/582/index.xml"},				//全球财经
			{InfoType.golabl_economic_data, "http://news.quotes.example/cjzx_list/index.xml"},		//全球财经_财经数据
			{InfoType.multiply_futures, "http://goodsfu.quotes.example/qhgd_list/index.xml"},		//多市场_期货
			{InfoType.guzhuan_news, "http://ai.quotes.example/transfer/openapi/transfer/?webapp=5&websource=1&limit=100&listid=cl_020001"},		//股转资讯(目前是股转系统公告，取最新的100条)
			{InfoType.guzhuan_news2, "http://ai.quotes.example/transfer/openapi/transfer/?webapp=5&websource=1&limit=100&listid=cl_020002" }		//股转资讯(目前是股转系统新闻，取最新的100条)
		};


        /// <summary>
        /// 获取信息地雷树
        /// </summary>
        /// <param name="data_center"></param>
        /// <returns></returns>
        public static async Task<InfoTree> RequestInfoTreeV2(this DataCenter data_center) {
            // Sends the bare query id=1008. On a bad status it logs and returns null without
            // clearing a tree loaded earlier. Otherwise it replaces the shared tree with one built
            // from the reply read as UTF-8.
            Protocol.DataResponseV2 response_v2 = await data_center.RequestDataV2Async("id=1008");
            if (response_v2.IsBad) {
                data_center.Logger.InfoFormat("request info tree failed, code: {0} message: {1}",
                    response_v2.Status, response_v2.Status.ToString());
                return null;
            } else {
                info_tree = new InfoTree(response_v2.AsUtf8String());
            }
            return info_tree;
        }

        #region Level2 Order
        public static Protocol.IDataPushJob SubscribeLevel2Order(this DataCenter data_center, int SubscribeId, Security security,
                                                        ICollection<QuoteField> fields) {
            string id_kv = "id=" + SubscribeId;
            string market_kv = string.Format("market={0}", security.Market);
            string code_kv = string.Format("codelist={0}", security.Code.ToString());
            string datatype_kv = MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
            return data_center.SubscribeDataV2Async(JoinKeyValuesV2(id_kv, market_kv, code_kv, datatype_kv));
        }
        #endregion

        #region 高速FIN
        /// <summary>
        /// Joins pairs with '&amp;' exactly as given, with no escaping, so ("id=7", "sortbegin=0")
        /// gives id=7&amp;sortbegin=0. An empty element still adds a separator.
        /// </summary>
        private static string JoinKeyValuesV2(params string[] kvs) {
            return string.Join("&", kvs);
        }

        /// <summary>
        /// V3 queries put a line break between pairs instead of '&amp;'.
        /// </summary>
        private static string JoinKeyValuesV3(params string[] kvs) {
            return string.Join("\n", kvs);
        }

        /// <summary>
        /// Formats key=value with no escaping, so ("id", "202") gives id=202.
        /// </summary>
        private static string MakeKeyValue(string key, string value) {
            return string.Format("{0}={1}", key, value);
        }

        /// <summary>
        /// Comma-joins the values under one key, so ("datatype", ["10", "13"]) gives
        /// datatype=10,13. An empty sequence gives datatype= with nothing after it.
        /// </summary>
        private static string MakeKeyValues(string key, IEnumerable<string> values) {
            return string.Format("{0}={1}", key, string.Join(",", values));
        }
        #endregion

        #region CBAS埋点相关
        /// <summary>
        /// Number of events held before a non-urgent call forces a flush. Both batches use it.
        /// </summary>
        private const int BratenorChannelMaxCount = 20;
        /// <summary>
        /// Working text for one flush. It is used only under _bratenorOperationLocker and is
        /// cleared once its bytes are taken.
        /// </summary>
        private static StringBuilder BratenorBuffer = new StringBuilder();
        /// <summary>
        /// Held events keyed by id, so each id can appear once per batch.
        /// </summary>
        private static Dictionary<int, string> BratenorTemporaryStore = new Dictionary<int, string>();
        /// <summary>
        /// Guards the store and the buffer. The upload runs after the lock is released.
        /// </summary>
        private static object _bratenorOperationLocker = new object();

        /// <summary>
        /// Buffers analytics events and uploads them as Snappy-compressed base64 under id 1507. An
        /// urgent call flushes all held events plus the value. A non-urgent call only stores the
        /// event until the store is full; once full, the held events are flushed with that value.
        /// </summary>
        public static async Task PushBratenor(this DataCenter dataCenter, int id, string value, bool isRightNow) {
            byte[] bytes = null;
            lock (_bratenorOperationLocker) {
                // Example: with 20 events held, a 21st non-urgent call is not stored. Instead it
                // flushes the 20 held lines plus its own value.
                if (!isRightNow && BratenorTemporaryStore.Count < DataCenterExtension.BratenorChannelMaxCount
                    && !BratenorTemporaryStore.ContainsKey(id)) {
                    // The store is keyed by id, so a second event with an id that is already
                    // held triggers a flush instead. Each entry is written as "[id, value]",
                    // from KeyValuePair's ToString.
                    DataCenterExtension.BratenorTemporaryStore.Add(id, value);
                    return;
                }
                foreach (var content in BratenorTemporaryStore) {
                    // Each held entry becomes one line ending in CR LF. The current value is
                    // appended last, with no id and no line break after it.
                    BratenorBuffer.Append(string.Format("{0}\r\n", content));
                }
                BratenorTemporaryStore.Clear();
                BratenorBuffer.Append(value);
                // The buffer can be empty only when nothing was held and value was empty or null;
                // in that case nothing is sent.
                if (BratenorBuffer.Length == 0) {
                    return;
                }
                // The bytes are taken and the buffer cleared inside the lock, so two concurrent
                // flushes can't interleave their text.
                bytes = WeldalioHelper.GbkEncoding.GetBytes(BratenorBuffer.ToString());
                BratenorBuffer.Clear();
            }
            if (bytes == null) {
                return;
            }
            // Compression and the network call run outside the lock. The base64 text goes under
            // data with no further escaping.
            var base64Str = Convert.ToBase64String(Snappy.Snappy.Compress(bytes));
            const string id_kv = "id=1507";
            const string uaFlag_kv = "UaFlag=BASED";
            string data_kv = string.Format("data={0}", base64Str);
            // The buffer is cleared with its snapshot, so an upload that fails loses the batch.
            await dataCenter.RequestDataV2Async(JoinKeyValuesV2(id_kv, uaFlag_kv, data_kv));
        }

        /// <summary>
        /// Same role as the first batch's buffer, store and lock, but for the hardware batch and
        /// kept separate from it.
        /// </summary>
        private static StringBuilder BratenorHardwareBuffer = new StringBuilder();
        private static List<string> BratenorHardwareTemporaryStore = new List<string>();
        private static object _bratenorHardwareLocker = new object();
        /// <summary>
        /// Same batching as PushBratenor, for hardware events, but the bytes are UTF-8 instead of GBK,
        /// the id is 1508, and events are kept in a list so duplicates are allowed.
        /// </summary>
        public static async Task PushHardwareBratenor(this DataCenter dataCenter, int id, string value, bool isRightNow) {
            byte[] bytes = null;
            lock (_bratenorHardwareLocker) {
                // There is no key check here: the list accepts repeated values, and the id
                // argument is not stored or sent, so each line holds only the value.
                if (!isRightNow && BratenorHardwareTemporaryStore.Count < DataCenterExtension.BratenorChannelMaxCount) {
                    DataCenterExtension.BratenorHardwareTemporaryStore.Add(value);
                    return;
                }
                foreach (var content in BratenorHardwareTemporaryStore) {
                    BratenorHardwareBuffer.Append(string.Format("{0}\r\n", content));
                }
                BratenorHardwareTemporaryStore.Clear();
                BratenorHardwareBuffer.Append(value);
                if (BratenorHardwareBuffer.Length == 0) {
                    return;
                }
                // Encoded as UTF-8 rather than GBK, and sent under id 1508 below.
                bytes = Encoding.UTF8.GetBytes(BratenorHardwareBuffer.ToString());
                BratenorHardwareBuffer.Clear();
            }
            if (bytes == null) {
                return;
            }
            var base64Str = Convert.ToBase64String(Snappy.Snappy.Compress(bytes));
            const string id_kv = "id=1508";
            const string uaFlag_kv = "UaFlag=BASED";
            string data_kv = string.Format("data={0}", base64Str);
            await dataCenter.RequestDataV2Async(JoinKeyValuesV2(id_kv, uaFlag_kv, data_kv));
        }
        #endregion

        #region Hevo云端
        /// <summary>
        /// Endpoint used by both PollCloundData and PushCloundData.
        /// </summary>
        private static readonly string BASE_URL = "http://cs.quotes.example/multiStorage";
        /// <summary>
        /// Upload endpoint for the HuaCode helpers. The download prefix on the next line has the
        /// path appended to it unchanged.
        /// </summary>
        private static readonly string SHARE_URL = "http://cs.quotes.example/fileStorage/upload";
        private static readonly string SHARED_DOWN_URL = "http://cs.quotes.example/fileStorage/download/storepath=";
        /// <summary>
        /// One client is shared by every cloud call. TimeSpan(0, 0, 2) is a two-second timeout;
        /// when it expires the call throws, and the helpers turn that into null or an empty string.
        /// </summary>
        private static HttpClient http_cloud_client { get; set; } = new HttpClient { Timeout = new TimeSpan(0, 0, 2) };
        public static async Task<Weldalio.Core.Clound.CloudRespondData>
            PollCloundData(this DataCenter dataCenter, AuthInfo info, String biz, String path, long version) {
            // Posts a URL-encoded download form. A failed post gives Code NotFound; a non-OK
            // status gives only that code; an OK body is parsed as a DownloadResponse protobuf to
            // fill Version and files.
            var form_data = new Dictionary<String, String> {
                    { "reqtype", "download"},					// const
					{ "userid", info.UserID},					// 应从系统获取真实信息，请与我司联系
					{ "storepath", path},						// 文件在cs网站的storepath目录路径，需要用户填写，格式"xxx.xxx.@#${userId}"
					{ "sessionid", info.SessionID},				// 应从系统获取真实信息，请与我司联系(未知)
					{ "expires", info.Expires},					// 应从系统获取真实信息，请与我司联系
					{ "token", info.ThirdSign},					// 应从系统获取真实信息，请与我司联系
					{ "appname", biz},							// 应从系统获取真实信息，请与我司联系
					{ "storetype", "2"},						// (未知)加密标识
					{ "clienttype", "weldalio_pc"},					// const
					{ "version", version.ToString()}			// 当前本地版本号
				};

            // PostRequestAsync returns null on any exception, including the timeout, and that is
            // reported here as NotFound.
            var header = await PostRequestAsync(BASE_URL, form_data);
            if (header == null) {
                return new Weldalio.Core.Clound.CloudRespondData {
                    Code = HttpStatusCode.NotFound
                };
            }
            var data = await header.Content.ReadAsByteArrayAsync();
            Weldalio.Core.Clound.CloudRespondData ret = new Weldalio.Core.Clound.CloudRespondData();
            ret.Code = header.StatusCode;
            if (ret.Code != HttpStatusCode.OK) {
                return ret;
            }
            var proto_stream = new CodedInputStream(data);
            var download_response = new DownloadResponse();
            // A body that fails to parse returns Code OK with Version and files left as
            // constructed, so Code alone doesn't show that parsing failed.
            try {
                download_response.MergeFrom(proto_stream);
                proto_stream.Dispose();
            } catch (Exception e) {
                proto_stream.Dispose();
                return ret;
            }
            ret.Version = download_response.Version;
            foreach (var file in download_response.File) {
                ret.files.Add(file);
            }
            return ret;
        }

        public static async Task<Weldalio.Core.Clound.CloudRespondData>
            PushCloundData(this DataCenter dataCenter, AuthInfo info, String biz, String path, long version,
                           String Filename, byte[] file) {
            // Uploads one file as multipart form data with the same credentials. An OK reply is
            // parsed as an UploadResponse, and only its Version is copied. Failures follow
            // PollCloundData: NotFound when the post fails, the status code when it is not OK, and
            // a bare OK when the body doesn't parse.
            var form_data = new Dictionary<String, String> {
                    {"appname",	biz},					    // 应从系统获取真实信息，请与我司联系original
			        {"reqtype",	"upload"},				    // const
			        {"version",	version.ToString()},        // 当前本地版本号
					{"storepath", path},				        // 文件在cs网站的storepath目录路径，需要用户填写，格式"xxx.xxx.@#${userId}"
					{"clienttype", "weldalio_pc"},			        // const
					{"compresstype", "none"},		            // const，文件服务器的压缩策略
					{"compresstype_upload", "none"},	        // const，客户端告知服务器的压缩类型
					{"compresstype_download", "none"},	        // const，客户端要求服务器使用的压缩类型
					{"userid", info.UserID},			        //应从系统获取真实信息，请与我司联系original
					{"sessionid", info.SessionID},		        // 应从系统获取真实信息，请与我司联系(未知)
					{"expires", info.Expires},			        // 应从系统获取真实信息，请与我司联系
					{"token", info.ThirdSign}			        // 应从系统获取真实信息，请与我司联系
                };
            var data = new Clound.CloudRespondData();
            var header = await PostCloudFileAsync(BASE_URL, form_data, Filename, file);
            if (header == null) {
                data.Code = HttpStatusCode.NotFound;
                return data;
            }

            var result = await header.Content.ReadAsByteArrayAsync();
            data.Code = header.StatusCode;
            if (data.Code != HttpStatusCode.OK) {
                return data;
            }

            var proto_stream = new CodedInputStream(result);
            var download_response = new UploadResponse();
            try {
                download_response.MergeFrom(proto_stream);
                proto_stream.Dispose();
            } catch (Exception e) {
                proto_stream.Dispose();
                return data;
            }
            data.Version = download_response.Version;
            return data;
        }

        #region Hevo华码贴入口云端操作
        private static async Task<HttpResponseMessage> PostCloudFileAsync(string base_url, Dictionary<string, string> kvs,
                                                            string file_name, byte[] file) {
            // The boundary is this prefix followed by eight random letters, so the parts of each
            // upload are delimited by a fresh string.
            string boundary = "----WeldalioFormBoundary";

            Random RandomSeed = new Random();

            for (int i = 0; i < 8; i++) {
                // Each step takes one draw mod 26 as the letter offset and another mod 2 to choose
                // lowercase or uppercase, so every added character is an ASCII letter. A first
                // draw of 27 with an odd second draw gives 'a'+1, which is 'b'.
                char c = (char)((RandomSeed.Next(0, 20000) % 26) + (RandomSeed.Next(0, 20000) % 2 > 0 ? 'a' : 'A'));
                boundary += c;
            }

            try {
                using (var content = new MultipartFormDataContent(boundary)) {
                    foreach (var kv in kvs) {
                        // Form values are encoded as GBK although the part header says US-ASCII;
                        // for ASCII-only values the two encodings give the same bytes.
                        var form_data = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(kv.Value));
                        string disposition = string.Format("form-data;name=\"{0}\"", kv.Key);
                        form_data.Headers.ContentDisposition = System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(disposition);
                        form_data.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/plain;charset=US-ASCII");
                        form_data.Headers.ContentEncoding.Add("8bit");
                        content.Add(form_data);
                    }
                    var file_data = new ByteArrayContent(file);
                    // The file part is named uploadFile here and file in
                    // PostHuaCodeCloudFileAsync; that part name is the only difference between the
                    // two helpers.
                    string file_disposition = string.Format("form-data;name=\"uploadFile\";filename=\"{0}\"", file_name);
                    file_data.Headers.ContentDisposition = System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(file_disposition);
                    file_data.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
                    file_data.Headers.ContentEncoding.Add("binary");
                    content.Add(file_data);
                    // The using block disposes the content only after the awaited post completes.
                    // Any exception, including the timeout, is swallowed and returns null.
                    return await http_cloud_client.PostAsync(base_url, content);

                }

            } catch (Exception e) { }

            return null;
        }

        private static async Task<HttpResponseMessage> PostHuaCodeCloudFileAsync(string base_url, Dictionary<string, string> kvs,
                                                            string file_name, byte[] file) {
            string boundary = "----WeldalioFormBoundary";

            Random RandomSeed = new Random();
            for (int i = 0; i < 8; i++) {
                char c = (char)((RandomSeed.Next(0, 20000) % 26) + (RandomSeed.Next(0, 20000) % 2 > 0 ? 'a' : 'A'));
                boundary += c;
            }
            try {
                using (var content = new MultipartFormDataContent(boundary)) {
                    foreach (var kv in kvs) {
                        var form_data = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(kv.Value));
                        string disposition = string.Format("form-data;name=\"{0}\"", kv.Key);
                        form_data.Headers.ContentDisposition = System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(disposition);
                        form_data.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/plain;charset=US-ASCII");
                        form_data.Headers.ContentEncoding.Add("8bit");
                        content.Add(form_data);
                    }
                    var file_data = new ByteArrayContent(file);
                    string file_disposition = string.Format("form-data;name=\"file\";filename=\"{0}\"", file_name);
                    file_data.Headers.ContentDisposition = System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(file_disposition);
                    file_data.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
                    file_data.Headers.ContentEncoding.Add("binary");
                    content.Add(file_data);
                    return await http_cloud_client.PostAsync(base_url, content);

                }

            } catch (Exception e) { }

            return null;
        }

        /// <summary>
        /// Sends the form as a GBK-encoded, URL-encoded body built by
        /// WeldalioHelper.MakeQueryString. Exceptions from the post become null, but exceptions
        /// while building the body happen outside the try and are not caught.
        /// </summary>
        private static async Task<HttpResponseMessage> PostRequestAsync(string base_url, Dictionary<string, string> kvs) {
            string query_str = WeldalioHelper.MakeQueryString(kvs);
            ByteArrayContent param_part = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(query_str));
            param_part.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            try {
                return await http_cloud_client.PostAsync(base_url, param_part);
            } catch (Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Builds a one-line XML header with UserName and func inserted as given, without XML
        /// escaping, and uploads it as HuaCodeFile under Path with storetype txt. Returns 0 for
        /// HTTP 200 and -1 for any other status or a failed post.
        /// </summary>
        public static async Task<int> PushHuaCodeCloundHead(this DataCenter dataCenter, string UserName, string func, string Path) {
            string stockHead = String.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><HuaCode Version=\"0\" User=\"{0}\" " +
                                        "Function=\"{1}\" Product=\"Weldalio\" ContentType=\"Xml\" Compress=\"None\" Encode=\"None\" Time=\"0\" />",
                                            UserName, func);
            var request_kvs = new Dictionary<string, string> {
                    {"storepath", Path},
                    {"storetype", "txt"}
                };
            var header = await PostHuaCodeCloudFileAsync(SHARE_URL, request_kvs, "HuaCodeFile",
                                                            WeldalioHelper.GbkEncoding.GetBytes(stockHead));
            if (header != null && header.StatusCode == HttpStatusCode.OK) {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Uploads text as the file body at Path, GBK-encoded, with the same 0 and -1 results as
        /// the header upload.
        /// </summary>
        public static async Task<int> PushHuaCodeCloundBody(this DataCenter dataCenter, string Path, string text) {
            var request_kvs = new Dictionary<string, string> {
                    {"storepath", Path},
                    {"storetype", "txt"}
                };
            var header = await PostHuaCodeCloudFileAsync(SHARE_URL, request_kvs, "HuaCodeFile",
                                                            WeldalioHelper.GbkEncoding.GetBytes(text));
            if (header != null && header.StatusCode == HttpStatusCode.OK) {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Downloads by appending Path directly to the download prefix and decodes the body as GBK.
        /// Any exception or non-OK status returns an empty string, which is also what an empty file
        /// returns.
        /// </summary>
        public static async Task<String> PollHuaCodeClound(this DataCenter dataCenter, string Path) {
            try {
                var response = await http_cloud_client.GetAsync(SHARED_DOWN_URL + Path);
                if (response != null && response.StatusCode == HttpStatusCode.OK) {
                    var body = await response.Content.ReadAsByteArrayAsync();
                    return WeldalioHelper.GbkEncoding.GetString(body);
                }
            } catch (Exception E) {
            }
            return string.Empty;
        }


        #endregion

        #endregion

        #region 超级大单
        /// <summary>
        /// A V3 request whose pairs are joined with line breaks. The market is sent by its OldID,
        /// both as market and as the codelist prefix, so OldID K with codes c1 and c2 gives
        /// codelist=K(c1,c2). period and rettype are fixed, and money is LowerLimit.
        /// </summary>
        public static async Task<Weldalio.Core.Protocols.DataResponseV3> RequestSuperCashV3(this DataCenter data_center, Market market,
                            IEnumerable<Code> codes, int LowerLimit) {

            var method_kv = "method=qufundcalc";
            var market_kv = string.Format("market={0}", market.Info.OldID);
            var codelist_kv = string.Format("codelist={0}({1})", market.Info.OldID, string.Join<Code>(",", codes.Select(code => code)));
            var period_kv = "period=7169";
            var money_kv = string.Format("money={0}", LowerLimit);
            var reptype_kv = "rettype=hqfile";
            return await data_center.RequestDataV3Async(JoinKeyValuesV3(method_kv, market_kv, codelist_kv, period_kv, money_kv, reptype_kv));
        }

        /// <summary>
        /// 获取订单簿详情
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="sec"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<DataResponseV3> RequsetOrderDetailV3(this DataCenter data_center, Security sec, Int64 orderbumb) {
            // V3 order-book lookup by order sequence number, with the market sent by OldID and
            // subtype fixed at 1.
            string method_kv = "method=orderkeeper";
            string market_kv = string.Format("market={0}", sec.Market.Info.OldID);
            string code_kv = string.Format("code={0}", sec.Code);
            string secure_start_time = orderbumb.ToString();
            string seqence_kv = string.Format("orderseq={0}", secure_start_time);
            string subtype_kv = "subtype=1";
            return await data_center.RequestDataV3Async(JoinKeyValuesV3(method_kv, market_kv, code_kv, seqence_kv, subtype_kv));
        }
        #endregion

        #region 问财3.0
		/// <summary>
		/// 问财实时数据
		/// </summary>
		/// <param name="data_center"></param>
		/// <param name="market"></param>
		/// <param name="codes"></param>
		/// <param name="field"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public static async Task<IEnumerable<DataResponseV3>> RequestWencaiRealtimeV3(this DataCenter data_center,
					IEnumerable<Security> securities, IEnumerable<string> fields,
					IEnumerable<int> indexs, IEnumerable<string> timespan) {
			// Buckets the securities by market as the V2 indicator overload does. One V3 request
			// per market is then awaited together, and the results come back in task order.
			var market_code_dictionary = new Dictionary<Market, List<Security>>();
			foreach (var security in securities) {
				List<Security> codes;
				market_code_dictionary.TryGetValue(security.Market, out codes);
				if (codes == null) {
					codes = new List<Security>();
					market_code_dictionary[security.Market] = codes;
				}
				codes.Add(security);
			}
			var tasks = new List<Task<DataResponseV3>>();
			foreach (var market_code in market_code_dictionary) {
				tasks.Add(data_center.RequestWencaiRealtimeV3(market_code.Key, market_code.Value.Select(s => s.Code),
						fields, indexs, timespan));
			}
			return await Task.WhenAll(tasks);
		}

		/// <summary>
		/// 问财实时数据
		/// </summary>
		/// <param name="data_center"></param>
		/// <param name="market"></param>
		/// <param name="codes"></param>
		/// <param name="field"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public static async Task<DataResponseV3> RequestWencaiRealtimeV3(this DataCenter data_center,
						Market market, IEnumerable<Code> codes, IEnumerable<string> fields, IEnumerable<int> indexs, IEnumerable<string> timespan) {
			// Only the method goes in the query string; the parameters go in a hand-built JSON
			// body. Market M, codes 1 and 2, field a, index 3 and timestamp t give
			// {"market":"M","codelist":["1","2"],"querykey":["a"],"keyindex":[3],"timestamp":["t"]}.
			// String values are quoted but not JSON-escaped, and keyindex values are bare numbers.
			var method_kv = "method=quwencai";
			// fields, indexs and timespan are enumerated again when the JSON is built, so they
			// need to yield the same items each time.
			var info = new WencaiRealtimeInfo(market.ToString(), codes.Select(it => it.ToString()).ToArray(), fields.ToArray(), indexs.ToArray(), timespan.ToArray());
			var data_kv = "{" + string.Format("\"market\":\"{0}\",\"codelist\":[{1}],\"querykey\":[{2}],\"keyindex\":[{3}],\"timestamp\":[{4}]", 
						info.market, string.Join(",", info.codelist.Select(item => string.Format("\"{0}\"", item.ToString()))),
						string.Join(",", fields.Select(item => string.Format("\"{0}\"", item))),string.Join(",", indexs),
						string.Join(",", timespan.Select(item => string.Format("\"{0}\"", item))))+"}";
			var resp = await data_center.RequestDataV3Async(JoinKeyValuesV2(method_kv), data_kv);
			// The info object is attached to the response so each reply of the grouped overload
			// can be matched to its market and requested indicators.
			resp.requestInfo = info;
			return resp;
		}

		/// <summary>
		/// Holds the arrays that one V3 indicator request was built from, attached to its response
		/// as requestInfo. The constructor stores the arrays as passed, without copying them.
		/// </summary>
		public class WencaiRealtimeInfo
		{
			public string market;		// 市场简码，如55二级AG市场、31二级港股市场
			public string[] codelist;	// 证券代码，每个市场支持的证券列表不同
			public string[] querykey;	// 请求指标
			public int[] keyindex;		// 请求指标的key索引,仅用于数据索引
			public string[] timestamp;	// 指标请求类型
			public WencaiRealtimeInfo(string market, string[] codelist, string[] querykey, int[] keyindex, string[] timestamp) {
				this.market = market;
				this.codelist = codelist;
				this.querykey = querykey;
				this.keyindex = keyindex;
				this.timestamp = timestamp;
			}
		}

		#endregion
	}
}
