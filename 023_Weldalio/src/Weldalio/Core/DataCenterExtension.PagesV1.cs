/*
 * Extension methods on DataCenter that assemble protocol request strings and send them. Each
 * method joins pieces from StringTable with caller values such as market, code, times and page,
 * wraps the result with CreateTraceInfo, and awaits the response. The first five methods send
 * through dc.RequestDataV2Async. The last one builds an UltiDataHead and sends through the session
 * instead. GetCode_Market also fills the shared info_tree field on its first use, so later calls
 * reuse that result.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.DataModel.Business;
using App.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        public static async Task<DataResponseV2> GetCode_Market(this DataCenter dc, Security s, DateTime updatetime = default, DateTime pagetime = default, string page_home = default, DateTime? reqTime_ = null)
        {
            // The time is captured before any await, so the trace records when the call started,
            // not when the awaits finished.
            reqTime_ = reqTime_ ?? DateTime.Now;
            // info_tree is shared by all callers. It is requested once and skipped while it is
            // non-null, and this happens even when the security below turns out to be bad.
            if (info_tree == null)
            {
                info_tree = await RequestInfoTreeV2(dc, page_home, null);
            }
            // A null or bad security returns an empty response and sends no request.
            if (Security.IsNullOrBad(s))
                return new DataResponseV2();
            var str_start = StringTable.CachedString1046();
            var symbol = StringTable.CachedString1047();
            var str_market = string.Format(StringTable.GetString437(), s.Market);
            var str_code = string.Format(StringTable.GetString793(), s.Code);
            // Both times use the same format string. When a caller omits them, DateTime.MinValue
            // is formatted and sent rather than left out.
            var str_time = StringTable.GetString807() + updatetime.ToString(StringTable.Text114());
            var str_time2 = StringTable.GetString808() + pagetime.ToString(StringTable.Text114());
            // The segment order follows the JoinAll argument order, so reordering these arguments
            // changes the wire request.
            var str_req = JoinAll(str_start, symbol, str_market, str_code, str_time, str_time2);
            var info_req = CreateTraceInfo(str_req, page_home, reqTime_, StringTable.Text64());
            var res = await dc.RequestDataV2Async(str_req, info_req);
            return res;
        }

        /// <summary>
        /// The two branches differ only in the mask pair. A null or empty mask leaves it out, and
        /// any other mask is appended last. The update argument goes only into the trace info,
        /// never into the request string.
        /// </summary>
        public static async Task<DataResponseV2> GetSecurityInfo(this DataCenter dc, int ensure, Security s, string mask = null, string update = default, DateTime? reqTime_ = null)
        {
            reqTime_ = reqTime_ ?? DateTime.Now;
            if (Security.IsNullOrBad(s))
                return new DataResponseV2();

            // Each field is built as a key/value pair by JoinPair, unlike the string.Format
            // segments used in GetCode_Market and GetIndex.
            var str_ensure = JoinPair(StringTable.Text276(), ensure.ToString());
            var str_market = JoinPair(StringTable.Text81(), s.Market.ToString());
            var str_code = JoinPair(StringTable.Text80(), s.Code.ToString());
            var str_start = JoinPair(StringTable.GetString439(), StringTable.Text113());
            if (!string.IsNullOrEmpty(mask))
            {
                var str_request_block_and_mask = JoinPair(StringTable.CachedString1025(), mask);
                var str_request_black = JoinAll(str_ensure, str_market, str_code, str_start, str_request_block_and_mask);
                var info_request_black = CreateTraceInfo(str_request_black, update, reqTime_, StringTable.Text64());
                var result_block_and_mask = await dc.RequestDataV2Async(str_request_black, info_request_black);
                return result_block_and_mask;
            }
            else
            {
                var str_request = JoinAll(str_ensure, str_market, str_code, str_start);
                var info_request = CreateTraceInfo(str_request, update, reqTime_, StringTable.Text64());
                var result = await dc.RequestDataV2Async(str_request, info_request);
                return result;
            }

        }

        public static async Task<DataResponseV2> GetIndex(this DataCenter dc, int ensure, Security s, ICollection<QuoteField> fields, bool alertstopoffr,
        string page, string page_time,
        string update_time = default, DateTime? reqTime_ = null)
        {
            reqTime_ = reqTime_ ?? DateTime.Now;
            if (Security.IsNullOrBad(s))
                return new DataResponseV2();
            // The ensure value is appended straight after the prefix without JoinPair.
            var str_start = StringTable.GetString460() + ensure.ToString();
            var str_market = string.Format(StringTable.GetString437(), s.Market);
            var str_code = string.Format(StringTable.GetString793(), s.Code);
            var str_home = StringTable.GetString808() + page_time + StringTable.CachedString1061() + page;
            // When alertstopoffr is set, the page and page-time segment is replaced by Text64.
            // That is the same value the other methods pass as the last trace argument.
            if (alertstopoffr)
            {
                str_home = StringTable.Text64();
            }
            // Each requested field is converted with ToString in the collection's enumeration
            // order and enclosed between the two StringTable delimiters.
            var str_request = JoinEnclosed(StringTable.GetString439(), from n in fields select n.ToString(), StringTable.Text345());
            var str_req = JoinAll(str_start, str_market, str_code, str_home, str_request);
            var info_req = CreateTraceInfo(str_req, update_time, reqTime_, StringTable.Text64());
            var res = await dc.RequestDataV2Async(str_req, info_req);
            return res;
        }

        /// <summary>
        /// GetPage and GetPageEnsure build identical requests except for the prefix placed before
        /// the page.
        /// </summary>
        public static async Task<DataResponseV2> GetPage(this DataCenter dc, string page, string update_time = default, DateTime? reqTime_ = null)
        {
            reqTime_ = reqTime_ ?? DateTime.Now;
            var str_start = StringTable.CachedString1048();
            var str_req = StringTable.CachedString1049() + page;
            var str_request = JoinAll(str_start, str_req);
            var info_request = CreateTraceInfo(str_request, update_time, reqTime_, StringTable.Text64());
            var res = await dc.RequestDataV2Async(str_request, info_request);
            return res;
        }

        public static async Task<DataResponseV2> GetPageEnsure(this DataCenter dc, string page, string update_time = default, DateTime? reqTime_ = null)
        {
            reqTime_ = reqTime_ ?? DateTime.Now;
            var str_start = StringTable.CachedString1048();
            // Only this prefix separates the request from the one GetPage sends.
            var str_req = StringTable.CachedString1050() + page;
            var str_request = JoinAll(str_start, str_req);
            var info_request = CreateTraceInfo(str_request, update_time, reqTime_, StringTable.Text64());
            var res = await dc.RequestDataV2Async(str_request, info_request);
            return res;
        }

        public static async Task<DataResponseV2> GetPageEnure(this DataCenter dc, uint ensure, string page, DateTime update_time = default, DateTime? reqTime_ = null)
        {
            reqTime_ = reqTime_ ?? DateTime.Now;
            var str_start = StringTable.CachedString1051();
            var str_page = StringTable.CachedString1052();
            // The ensure number is formatted into the last segment. The page is not in the request
            // string at all and reaches only the trace info below.
            var str_req = string.Format(StringTable.CachedString1053(), ensure);
            var str_request = JoinAll(str_start, str_page, str_req);
            var info_request = CreateTraceInfo(str_request, page, reqTime_, StringTable.Text64());
            var res = await dc.RequestDataV2Async(str_request, info_request);

            return res;
        }

        public static async Task<DataResponseV1> DataSession_CurrentServerGroup_RequestAsync(this DataCenter dc, DataSessionV1 session, DateTime? reqTime_ = null, string update_time = null)
        {
            // This reads the session's server group before anything else, so a null session or
            // group throws here before any request is built.
            var supportedMarkets = session.CurrentServerGroup.SupportedMarkets;
            reqTime_ = reqTime_ ?? DateTime.Now;
            // The instance id is cast to short before the shift, so only its low 16 bits survive.
            // For example, GetNext returning 65539 gives (short)3, and 3 << 16 gives 196608, which
            // is then passed to UTID_REALID.
            var id = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);

            var _request_header_token = string.Format(StringTable.GetString447(), id);
            // If no executable version is available, Text64 is sent in its place.
            var _request_indisp_comptime = JoinPair(StringTable.GetString547(), Operations.HealthReport.GetExeVersion() ?? StringTable.Text64());
            // The current culture's LCID is sent, so the request depends on the culture of the
            // calling thread.
            var _request_indisp_comptime_zone_time = JoinPair(StringTable.GetString549(), string.Format(StringTable.CachedString1056(), System.Globalization.CultureInfo.CurrentCulture.LCID));
            var _request_date_time = JoinPair(StringTable.CachedString1057(), StringTable.CachedString1058());
            var _request_version = JoinPair(StringTable.CachedString1059(), StringTable.CachedString1060());
            // Each supported market value is cast to Market and named. A number with no matching
            // enum member prints as its digits.
            var _request_query_api_versions = JoinEnclosed(StringTable.GetString514(), from n in supportedMarkets
                                                         select ((Market)n).ToString(), StringTable.GetString587());
            // These segments are joined with the Text51 separator instead of JoinAll, in the order
            // listed.
            string req = string.Join(StringTable.Text51(), _request_header_token, _request_indisp_comptime, _request_indisp_comptime_zone_time, _request_date_time, _request_version, _request_query_api_versions);
            // The header reuses the same id as the token, cast to uint, so the request string and
            // header carry matching identifiers.
            var head = new UltiDataHead((uint)id, 1, 0, 8192, 0);
            // The OR keeps whatever option bits the constructor set and adds bit 0x10000.
            head.lOptions |= 0x10000U;
            var info = CreateTraceInfo(req, StringTable.Text64(), reqTime_, StringTable.Text64());
            // The header travels to the session under the Text322 key of ExtraParams, alongside
            // the Ultidata protocol type.
            var request = new RequestInfo
            {
                RequestString = req,
                TraceInfo = info,
                RequestType = ProtocolType.Ultidata,
                ExtraParams = new Dictionary<string, object>
                {
                    [StringTable.Text322()] = head,
                }
            };
            // The request goes through the session rather than dc, and the result is a V1
            // response.
            var res = await session.RequestDataAsync(request);
            return res;
        }
    }
}
