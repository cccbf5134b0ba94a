/*
 * Decides whether a trend-data request for a security, date and flag is needed, and sends the
 * needed ones as copy-data messages to the window that XiaDanHelper finds.
 * CreateNotifyTrendProtocol queues the request with TradePointManager when both account ids are
 * empty. It returns early when local points already cover the day, and otherwise builds the XML
 * and passes it to SendMessage. All the SendMessage overloads go to SendMessageInternal. That
 * method drops any payload whose hash was already sent to the same window handle until ClearCache
 * runs. Every decision is written to the trace log under a pipe-joined request key.
 */
using System;
using System.Diagnostics;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.Context.Misc;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Sdk.TradeProtocol.Protocols;
using System.Windows;
using Weldalio.Sdk.Util;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;


namespace Weldalio.Sdk.TradeProtocol.Notify
{
    internal class ShowTrendDateNotify : Singleton<ShowTrendDateNotify>, ISendTrendDataRequestInterface
    {
        /// <summary>
        /// Maps each target window handle to the hashes of payloads already sent to it. The entries
        /// keep growing until ClearCache empties the map.
        /// </summary>
        private ConcurrentDictionary<int, List<int>> lastMsgHash = new ConcurrentDictionary<int, List<int>>();
        // 这种消息可重复发的数据，进行消息过滤
        public async void CreateNotifyTrendProtocol(Security code, string date, string flag)
        {
            // The request is deferred only when both ids are blank, so having either one set is
            // enough to go ahead.
            if (string.IsNullOrWhiteSpace(TradePointManager.instance.CANDLEQSID)
                && string.IsNullOrWhiteSpace(TradePointManager.instance.CANDLEZJZH))
            {
                // Account not known yet: queue the request until it is.
                LogTrendRequest("bs_trend_request_deferred_account_empty", BuildTrendRequestKey(code, date, flag), code, date, flag ?? string.Empty);
                TradePointManager.instance.EnqueuePendingTrendRequest(code, date, flag);
                return;
            }

            var requestKey = BuildTrendRequestKey(code, date, flag);
            // The date is normalized to eight digits for comparing with point times, while the
            // request key and the XML still carry the raw date.
            var normalizedDate = NormalizeTradeDate(date);
            // For history requests, detail that already exists for the day means no request is
            // sent. The request is also skipped when the date is empty, or when no current history
            // point falls on that day.
            if (string.Equals(flag, "get_history_bst", StringComparison.Ordinal))
            {
                if (TryParseTradeDate(normalizedDate, out var requestedTradeDate)
                    && TradePointManager.instance.HasHistoryTrendDetailPoints(code, requestedTradeDate))
                {
                    // Detail for this day already exists locally.
                    LogTrendRequest("bs_trend_request_skipped_history_detail_hit", requestKey, code, date, flag);
                    return;
                }

                // Because of this await, the send happens only after the history points are
                // fetched, and the caller has already returned from this async void method.
                var nowPoints = await TradePointManager.instance.GetNowHistoryPoints(code);
                // Only request when the local history points contain the requested trading day.
                if (string.IsNullOrWhiteSpace(normalizedDate)
                    || !nowPoints.Any(p => p.time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).Equals(normalizedDate)))
                {
                    LogTrendRequest("bs_trend_request_skipped_no_history_anchor", requestKey, code, date, flag);
                    return;
                }
            }
            else
            {
                var cachedPoints = TradePointManager.instance.GetTrendPointsByCode(code);
                // For other flags, the request is skipped when the in-memory trend points already
                // contain the day. An empty date never matches, so in that case the request goes
                // ahead.
                if (!string.IsNullOrWhiteSpace(normalizedDate)
                    && cachedPoints.Any(p => p.time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).Equals(normalizedDate)))
                {
                    // The selected day already lives in the current in-memory trend chain.
                    LogTrendRequest("bs_trend_request_skipped_trend_cache_hit", requestKey, code, date, flag);
                    return;
                }
            }
            var xmlDoc = ProtocolData.Instance.CreateNotifyTrendProtocol(code, date, flag);
            SendMessage(xmlDoc.InnerXml, flag, requestKey);
        }
        public void SendMessage(string XmlData)
        {
            SendMessageInternal(XmlData, null, string.Empty);
        }

        public void SendMessage(string XmlData, string tag)
        {
            SendMessageInternal(XmlData, tag, string.Empty);
        }

        public void SendMessage(string XmlData, string tag, string requestKey)
        {
            SendMessageInternal(XmlData, tag, requestKey);
        }

        private void SendMessageInternal(string XmlData, string tag, string requestKey)
        {
            string strTemp = @"<?xml version=""1.0"" encoding=""GB2312""?>" + XmlData;
            // A handle of -1 means the window was not found. The map still gets an entry for -1,
            // but nothing is sent or logged.
            int u_hwnd = XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName);
            if (!lastMsgHash.TryGetValue(u_hwnd, out List<int> lastHashList))
            {
                lastHashList = new List<int>();
                lastMsgHash[u_hwnd] = lastHashList;
            }
            if (u_hwnd != -1)
            {
                // The hash is taken over the XML without the GB2312 declaration added above, and
                // two payloads with equal hashes are treated as the same request.
                int strTempHashValue = XmlData.GetHashCode();
                if (!lastHashList.Contains(strTempHashValue))
                {
                    // The hash is stored before the dispatcher sends the message, so a repeat is
                    // filtered even if that send never succeeds.
                    lastHashList.Add(strTempHashValue);
                    DumpTrendNotifyRequest(strTemp, tag);
                    BsPointTraceLogHelper.Log("bs_trend_request_sent", BsPointTraceLogHelper.BuildFields(new (string, string)[]
                    {
                        ("request_key", requestKey ?? string.Empty),
                        ("tag", tag ?? string.Empty),
                        ("qsid", TradePointManager.instance.CANDLEQSID ?? string.Empty),
                        ("zjzh", TradePointManager.instance.CANDLEZJZH ?? string.Empty),
                        ("target_hWnd", u_hwnd.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                        ("hash", strTempHashValue.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    }), strTemp, ".xml");
                    // The send is marshalled to the UI thread, and the main window's handle is
                    // given as the source of the copy-data message.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IpcHelpers.SendCopyDataAsync(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle, (IntPtr)u_hwnd, strTemp, strTemp.Length, false);
                    }));
                }
                else
                {
                    // The stack trace is logged so that the caller repeating a request can be
                    // identified.
                    string stackStr = new StackTrace().ToString();
                    Logger.Info(string.Format("过滤掉了一个历史分时请求{0} {1}", strTempHashValue, stackStr), true);
                    BsPointTraceLogHelper.Log("bs_trend_request_dedup_filtered", BsPointTraceLogHelper.BuildFields(new (string, string)[]
                    {
                        ("request_key", requestKey ?? string.Empty),
                        ("tag", tag ?? string.Empty),
                        ("target_hWnd", u_hwnd.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                        ("hash", strTempHashValue.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    }), null, ".log");
                }
            }
        }

        private static void DumpTrendNotifyRequest(string xmlData, string tag)
        {
            // A dump is written only when copy-data XML dumping is enabled, with "trend_request"
            // as the tag when none was given.
            if (!Helpers.IsCopyDataXmlDumpEnabled)
            {
                return;
            }

            CopyDataXmlDumpHelper.DumpXmlText(
                dumpFolderName: "TrendBtsRequestDump",
                tag: tag ?? "trend_request",
                xmlText: xmlData);
        }

        /// <summary>
        /// Empties the map for every handle, so any earlier payload can be sent again.
        /// </summary>
        public void ClearCache()
        {
            lastMsgHash.Clear();
        }

        /// <summary>
        /// Joins flag, the two account ids, the parent market's old id, the code and the raw date
        /// with "|". For example, flag F, ids Q and Z, parent id 1 and code C give
        /// "F|Q|Z|1|C|&lt;date&gt;". A null security leaves those two parts empty.
        /// </summary>
        private static string BuildTrendRequestKey(Security code, string date, string flag)
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
                flag,
                TradePointManager.instance.CANDLEQSID,
                TradePointManager.instance.CANDLEZJZH,
                code?.Market.ParentOldId,
                code?.Code,
                date);
        }

        private static void LogTrendRequest(string eventName, string requestKey, Security code, string date, string flag)
        {
            BsPointTraceLogHelper.Log(eventName, BsPointTraceLogHelper.BuildFields(new (string, string)[]
            {
                ("request_key", requestKey),
                ("flag", flag),
                ("code", code?.Code.ToString() ?? string.Empty),
                ("market", code?.Market.ParentOldId.ToString() ?? string.Empty),
                ("date", date ?? string.Empty)
            }), null, ".log");
        }

        /// <summary>
        /// The date is tried first as exact yyyyMMdd, then with invariant-culture parsing, then
        /// with current-culture parsing. Text that none of these parse is returned unchanged and
        /// simply never matches a point time.
        /// </summary>
        private static string NormalizeTradeDate(string date)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return string.Empty;
            }

            if (DateTime.TryParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var parsedExact))
            {
                return parsedExact.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (DateTime.TryParse(date, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var parsed)
                || DateTime.TryParse(date, System.Globalization.CultureInfo.CurrentCulture,
                    System.Globalization.DateTimeStyles.None, out parsed))
            {
                return parsed.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            }

            return date;
        }

        /// <summary>
        /// Accepts only the exact eight-digit form, which is what NormalizeTradeDate produces for
        /// any date it can parse.
        /// </summary>
        private static bool TryParseTradeDate(string date, out DateTime tradeDate)
        {
            return DateTime.TryParseExact(
                date,
                "yyyyMMdd",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out tradeDate);
        }
    }
}
