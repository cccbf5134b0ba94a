/*
 * Helpers for the trade-side protocol: they parse command strings, resolve securities from XML,
 * and exchange XML with another window through copy-data IPC. The quote path starts with
 * request_data_next, which requests trend data for one security at a time, keeping the replies in
 * an async-local cache. After the last security it makes one realtime request for all of them.
 * handle_request_HQ_securities_realtime then writes those realtime values into the caller's XML
 * reply, taking values from the cache when period is "8192", and sends the result to the first
 * "Xiadan" window. Each trend or realtime wait is limited to one minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;

namespace Product.Voyager.Trade.TradeProtocol
{
    internal static class TradeProtocolHelper
    {
        /// <summary>
        /// Splits on comma, CR, LF and semicolon, then splits each piece on '=' and keeps only the
        /// first two parts. Pieces with no '=' or with an empty name or value are dropped, and a
        /// later duplicate name overwrites an earlier one. For example, "a=1;b=2,a=3=9" gives
        /// {a:"3", b:"2"}. Null or empty input returns an empty dictionary.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> ParseCommand(string pszBuffer)
        {

            System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
            if (String.IsNullOrEmpty(pszBuffer)) return dict;

            string[] commands = pszBuffer.Split(new char[] { ',', '\r', '\n', ';' });
            foreach (string s in commands)
            {
                string[] strs = s.Split('=');
                if (strs.Length < 2) continue;
                string name = strs[0];
                string value = strs[1];
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    dict[name] = value;
                }
            }
            return dict;
        }
        /// <summary>
        /// Scans XiaDanHelper.list_hWndLogin in order and returns the first entry whose ExeName
        /// equals name and whose handle equals _handle, or null when none matches.
        /// </summary>
        internal static XiaDanHelper.hwndLoginClass GetDataByHandle(string name, int _handle)
        {
            foreach (var item in XiaDanHelper.list_hWndLogin)
            {
                if (item.ExeName.Equals(name) && item.handle == _handle)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// A zero source window or a non-positive target handle is logged and nothing is sent. An
        /// empty XML result from the build step also ends the call without sending. The fingerprint
        /// filled in by that build step is passed to RollbackKlineBstRequestDedup on both failure
        /// paths: a false return from the send and an exception.
        /// </summary>
        internal static async Task SendKlineBstRequest(IntPtr fromHwnd, int xiadanHwnd, string reason)
        {
            if (fromHwnd == IntPtr.Zero || xiadanHwnd <= 0)
            {
                BsPointTraceLogHelper.Log("bs_kline_bst_request_target_invalid", BsPointTraceLogHelper.BuildFields(
                    ("reason", reason ?? string.Empty),
                    ("target_hwnd", xiadanHwnd.ToString())));
                return;
            }

            string requestFingerprint = null;
            var xml_string = TradePointManager.instance.TryBuildKlineBstRequestXml(ref requestFingerprint);
            if (string.IsNullOrEmpty(xml_string))
            {
                BsPointTraceLogHelper.Log("bs_kline_bst_request_not_ready_or_dedup_skipped", BsPointTraceLogHelper.BuildFields(
                    ("reason", reason ?? string.Empty),
                    ("target_hwnd", xiadanHwnd.ToString())));
                return;
            }

            try
            {
                // The send runs through Task.Run so the caller's thread does not wait on it, and
                // ConfigureAwait(false) lets the rest of the method continue on a pool thread.
                var sent = await Task.Run(() => Weldalio.Sdk.Util.IpcHelpers.SendCopyXmlData(fromHwnd, (IntPtr)xiadanHwnd, xml_string, xml_string.Length, false)).ConfigureAwait(false);
                if (!sent)
                {
                    TradePointManager.instance.RollbackKlineBstRequestDedup(requestFingerprint);
                    BsPointTraceLogHelper.Log("bs_kline_bst_request_send_failed", BsPointTraceLogHelper.BuildFields(
                        ("reason", reason ?? string.Empty),
                        ("target_hwnd", xiadanHwnd.ToString())));
                    return;
                }

                Weldalio.Core.Protocols.Logger.Info("请求k线bs点协议(" + reason + ")", true);
                BsPointTraceLogHelper.Log("bs_kline_bst_request_sent", BsPointTraceLogHelper.BuildFields(
                    ("reason", reason ?? string.Empty),
                    ("target_hwnd", xiadanHwnd.ToString()),
                    ("xml_length", xml_string.Length.ToString())), xml_string, ".xml");
            }
            catch (Exception ex)
            {
                TradePointManager.instance.RollbackKlineBstRequestDedup(requestFingerprint);
                BsPointTraceLogHelper.Log("bs_kline_bst_request_send_failed", BsPointTraceLogHelper.BuildFields(
                    ("reason", reason ?? string.Empty),
                    ("target_hwnd", xiadanHwnd.ToString()),
                    ("error", ex.Message)));
            }
        }
        /// <summary>
        /// Accepts two node shapes. A node with a "market" child adds that market text and its
        /// "stockcode" child's text. A node without one counts only if its parent is named
        /// "stockcode", and then adds its own text as a code with no market. When no codes are
        /// found, an empty list is returned without querying SecurityService.
        /// </summary>
        internal static async Task<List<Security>> GetSecuritiesFromXml(XmlNodeList items)
        {
            var lstMarket = new List<string>();
            var lstCode = new List<string>();
            foreach (XmlNode item in items)
            {
                XmlNode nodeMarket = item.SelectSingleNode("market");
                if (nodeMarket == null)
                {
                    if (item.ParentNode.Name == "stockcode")
                    {
                        string code = item.InnerText;
                        lstCode.Add(code);
                    }
                }
                else
                {

                    lstMarket.Add(nodeMarket.InnerText);
                    var nodeStockCode = item.SelectSingleNode("stockcode");
                    lstCode.Add(nodeStockCode.InnerText);
                }
            }
            if (lstCode.Count == 0)
            {
                return new List<Security>();
            }
            var securities = await Singleton<SecurityService>.GetInstance().GetSecuritiesAsync(lstCode, lstMarket);
            return securities;
        }
        /// <summary>
        /// Fills user_data in place. It adds the server time as an hqsvrtime attribute on
        /// reply/dataresult. For each security it appends a codeindex element carrying market,
        /// code, hand, dec and name attributes, with one datacol/item per field, each holding a
        /// numeric id and a tab-terminated value.
        /// </summary>
        internal static void handle_request_HQ_securities_realtime(XmlDocument user_data, RealtimeReplyData realtimeReply,
            string period, bool is_push)
        {
            double dblValue = 0;
            var data = realtimeReply as Weldalio.Core.RealtimeReplyData;
            var xmlDoc = user_data;
            //<reply status="success"
            //  hqsvrtime = "1467353753492" > 
            //  <dataresult>
            var dataresult = xmlDoc.SelectSingleNode("reply/dataresult");
            var attr_time = xmlDoc.CreateAttribute("hqsvrtime");

            // ServerTimeV2 is converted to a Unix timestamp before being written as text.
            attr_time.Value = (WeldalioHelper.DateTimeToUnixTimeStamp(Weldalio.Core.DataCenter.Current.ServerTimeV2)).ToString();
            dataresult.Attributes.Append(attr_time);

            //<codeindex market = "17" code="000681" hand="100" dec="2">
            foreach (var item in data.data)
            {
                var nodeIdx = xmlDoc.CreateElement("codeindex");
                var security = item.Key;
                var attr = xmlDoc.CreateAttribute("market");
                attr.Value = security.Market.Info.OldID.ToString();
                nodeIdx.Attributes.Append(attr);
                attr = xmlDoc.CreateAttribute("code");
                attr.Value = security.Code.ToString();
                nodeIdx.Attributes.Append(attr);
                attr = xmlDoc.CreateAttribute("hand");
                attr.Value = (security.Market.Info.ShareCountPerUnit).ToString();
                nodeIdx.Attributes.Append(attr);
                attr = xmlDoc.CreateAttribute("dec");
                attr.Value = (security.Market.Info.DecimalDigits).ToString();
                nodeIdx.Attributes.Append(attr);
              
                var nodeDatacol = xmlDoc.CreateElement("datacol");
                nodeIdx.AppendChild(nodeDatacol);
                foreach (var fieldEntry in item.Value)
                {
                    if (fieldEntry.Key.FieldID == 0x00005) //Field.LastFiledID.
                        continue;
                    if (fieldEntry.Key.FieldID == QuoteFields.security_name.FieldID)
                    {
                        attr = xmlDoc.CreateAttribute("name");
                        string name = fieldEntry.Value.ValueAsString();
                        attr.Value = name;
                        nodeIdx.Attributes.Append(attr);
                        continue;
                    }
                    // The item id is the field's own id OR'd with its high bits from
                    // FieldTree.ids_map. An unmapped field id 0x12 therefore becomes 0x5012, which
                    // is written as "20498".
                    uint garvitiaFieldID = 0;
                    uint def = 0x5000;
                    if (!FieldTree.ids_map.TryGetValue(fieldEntry.Key, out def))
                    {
                        // A failed TryGetValue sets def to 0, so the 0x5000 default has to be set
                        // again here.
                        def = 0x5000;
                    }
                    garvitiaFieldID = (uint)fieldEntry.Key.FieldID | def;
                    var nodeItem = xmlDoc.CreateElement("item");
                    attr = xmlDoc.CreateAttribute("id");
                    attr.Value = garvitiaFieldID.ToString();
                    nodeItem.Attributes.Append(attr);
                    attr = xmlDoc.CreateAttribute("value");
                    // A single tab stands for an empty cell and stays the value whenever no branch
                    // below replaces it.
                    string fieldValue = "\t";
                    if (fieldEntry.Value.IsBad())
                    {
                        // This substitution applies only to snew when period is "0", and only when
                        // prev_close holds a double; for example, 12.5 becomes "12.5000\t". Every
                        // other bad value stays "\t".
                        if (fieldEntry.Key.Equals(QuoteFields.snew) && period == "0")  //最新价格为空的时候，就使用昨收来补位
                        {
                            object prev_close_obj;
                            item.Value.TryGetValue(QuoteFields.prev_close, out prev_close_obj);
                            if (prev_close_obj is double)
                            {
                                double val = (double)prev_close_obj;
                                fieldValue = val.ToString("F4");
                                fieldValue += "\t";
                            }

                        }

                    }
                    else if (fieldEntry.Value.TryValueAsDouble(out dblValue))
                    {
                        // Numeric values are written with four decimals, so 3.1 becomes
                        // "3.1000\t".
                        fieldValue = dblValue.ToString("F4");
                        fieldValue += "\t";
                    }
                    // The snum field ignores the value computed above. For any period other than
                    // "8192" it is "0\t". For "8192" it is every cached trend point's time,
                    // converted with TimeHelper.ToGarvitiaTime and each followed by a tab.
                    if (fieldEntry.Key.FieldID == (int)CoreQuoteFields.snum)
                    {
                        if (period != "8192")
                        {
                            fieldValue = "0\t";
                        }
                        else
                        {
                            TrendReplyData trend_data = null;
                            fieldValue = "";
                            // This cache is the one request_data_next created for the current
                            // batch. It holds entries only for securities whose trend reply
                            // arrived in time and had data_ex items; any other security falls back
                            // to "0\t".
                            if (dic_sec_to_data.Value.TryGetValue(security, out trend_data))
                            {
                                foreach (var trend_item in trend_data.data)
                                {
                                    long time = TimeHelper.ToGarvitiaTime(trend_item.date_time);

                                    fieldValue += time.ToString() + "\t";
                                }

                            }
                            else
                            {
                                fieldValue = "0\t";
                            }

                        }

                    }
                    else
                    {

                        // For period "8192", latest is replaced by one cell per cached trend
                        // point. A point that lacks latest, or whose value reads "--", becomes an
                        // empty cell. Points 10.1, missing and 10.3 give "10.1\t\t10.3\t". Other
                        // periods keep the four-decimal value from above.
                        if (fieldEntry.Key.FieldID == QuoteFields.latest.FieldID)
                        {
                            if (period == "8192")
                            {
                                TrendReplyData trend_data = null;

                                if (dic_sec_to_data.Value.TryGetValue(security, out trend_data))
                                {
                                    fieldValue = "";
                                    foreach (var _item in trend_data.data)
                                    {
                                        var trend_data_item = _item as TrendReplyDataItem;
                                        string tmp_value;
                                        if (trend_data_item.field_values.ContainsKey(QuoteFields.latest) == false)
                                        {
                                            tmp_value = "--";
                                        }
                                        else
                                        {
                                            var field_value = trend_data_item.field_values[QuoteFields.latest];
                                            tmp_value = field_value.ValueAsString();
                                        }
                                        if (tmp_value == "--")   //好多为null的时候，返回了--，因此应该改为\t
                                        {
                                            fieldValue += "\t";
                                        }
                                        else
                                        {
                                            fieldValue += tmp_value + "\t";
                                        }

                                    }
                                }
                                else
                                {

                                    fieldValue = "0\t";
                                }
                            }
                        }
                    }
                    attr.Value = fieldValue;
                    nodeItem.Attributes.Append(attr);
                    nodeDatacol.AppendChild(nodeItem);
                }
                dataresult.AppendChild(nodeIdx);
            }
            // The whole document is serialized and sent from the trade receiver's main window to
            // the first handle registered for "Xiadan". This send happens even when the reply held
            // no securities.
            string str = xmlDoc.InnerXml;
            int xiadanHwnd = XiaDanHelper.GetFirstHandle("Xiadan");
            IpcHelpers.SendCopyXmlData(Product.Voyager.Trade.Legacy.TradeCopyDataReceiver.Current.MainWindowHandle,
                (IntPtr)xiadanHwnd, str, str.Length, true);
        }

        /// <summary>
        /// Works recursively, one index per call, so the recursion depth equals the list length.
        /// Each trend request, whether it succeeds or times out, moves on to cur_index + 1. Once
        /// the index passes the end, a single realtime request covers every security. Callers start
        /// at 0 so that the batch's trend cache exists before it is read.
        /// </summary>
        async internal static System.Threading.Tasks.Task request_data_next(List<Security> list_security, int cur_index, IEnumerable<QuoteField> extra_fields, VoyagerMainWidget.FieldRequestData user_data, VoyagerMainWidget.FieldRequestData request_params, string period, bool is_push)
        {
            if (cur_index >= (int)list_security.Count)
            {
                BsPointTraceLogHelper.Log("bs_request_realtime_batch_start", BsPointTraceLogHelper.BuildFields(
                    ("period", period),
                    ("security_count", list_security.Count.ToString())));
                //表示请求完所有证券的数据了
                var realtimeTask = NewProtocol.DataCenter.RequestRealtimeV2(list_security, request_params.fields, "");
                // On timeout the method logs and returns, so no reply is built or sent for this
                // batch. The realtime task is not cancelled.
                if (await System.Threading.Tasks.Task.WhenAny(realtimeTask, System.Threading.Tasks.Task.Delay(BsPointRequestTimeout)).ConfigureAwait(false) != realtimeTask)
                {
                    BsPointTraceLogHelper.Log("bs_request_realtime_batch_timeout", BsPointTraceLogHelper.BuildFields(
                        ("period", period),
                        ("timeout_ms", BsPointRequestTimeout.TotalMilliseconds.ToString()),
                        ("security_count", list_security.Count.ToString())));
                    return;
                }

                var realtimeResponses = await realtimeTask.ConfigureAwait(false);
                var data = new RealtimeReplyData(realtimeResponses, request_params.fields);
                // Reset is called only after RealtimeReplyData has been built from the responses.
                realtimeResponses.Reset();
                handle_request_HQ_securities_realtime(request_params.xml_doc, data, period, is_push);

                return;
            }
            if (cur_index == 0)
            {
                // Each batch starts its own trend cache, which follows the batch through its
                // awaits, so batches running at the same time do not share one dictionary.
                dic_sec_to_data.Value = new System.Collections.Generic.Dictionary<Security, TrendReplyData>();
                BsPointTraceLogHelper.Log("bs_request_trend_batch_start", BsPointTraceLogHelper.BuildFields(
                    ("period", period),
                    ("security_count", list_security.Count.ToString())));
            }
            var currentSecurity = list_security[cur_index];
            // Each security's trend is requested with "0" and extra_fields, and the requests run
            // one after another, not in parallel.
            var trendTask = NewProtocol.DataCenter.RequestTrendV2(currentSecurity, "0", extra_fields);
            // A timed-out trend is logged and skipped, so that security has no cache entry and its
            // snum and latest cells fall back to "0\t".
            if (await System.Threading.Tasks.Task.WhenAny(trendTask, System.Threading.Tasks.Task.Delay(BsPointRequestTimeout)).ConfigureAwait(false) != trendTask)
            {
                BsPointTraceLogHelper.Log("bs_request_trend_timeout", BsPointTraceLogHelper.BuildFields(
                    ("period", period),
                    ("security", currentSecurity?.ToString() ?? string.Empty),
                    ("timeout_ms", BsPointRequestTimeout.TotalMilliseconds.ToString())));
                await request_data_next(list_security, cur_index + 1, extra_fields, user_data, request_params, period, is_push).ConfigureAwait(false);
                return;
            }

            var trendResponse = await trendTask.ConfigureAwait(false);
            // TrendReplyData is built on a pool thread. It is cached only when data_ex is
            // non-empty, and a later reply for the same security overwrites the earlier one.
            var trendReply = await System.Threading.Tasks.Task.Run(() => new TrendReplyData(trendResponse)).ConfigureAwait(false);
            if (trendReply != null && trendReply.data_ex != null && trendReply.data_ex.Count > 0)
            {
                dic_sec_to_data.Value[currentSecurity] = trendReply;
            }
            trendReply = null;
            await request_data_next(list_security, cur_index + 1, extra_fields, user_data, request_params, period, is_push).ConfigureAwait(false);
        }
        /// <summary>
        /// The value written at index 0 flows to later awaits and to continuations in the same
        /// batch, which is how handle_request_HQ_securities_realtime reads the right cache without
        /// it being passed as a parameter.
        /// </summary>
        static readonly System.Threading.AsyncLocal<System.Collections.Generic.Dictionary<Security, TrendReplyData>> dic_sec_to_data = new System.Threading.AsyncLocal<System.Collections.Generic.Dictionary<Security, TrendReplyData>>();
        /// <summary>
        /// The one-minute limit applies to each trend wait and to the realtime wait separately.
        /// With three securities that all time out, a batch can take about four minutes before it
        /// gives up.
        /// </summary>
        private static readonly TimeSpan BsPointRequestTimeout = TimeSpan.FromMinutes(1);
    }
}
