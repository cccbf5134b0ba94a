using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Weldalio.Core;
using Weldalio.Sdk.Config;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trade client's sync messages as the main widget and the trade protocol handlers hand them on:
    /// the account of the K-line points ("qsid=...&amp;zjzh=..."), the
    /// client's buy/sell-point states, clearing the points when the client logs out or the account
    /// changes, and the charts told to draw their points again (<see cref="BtsPonitReplotEvent"/>: the
    /// "DAY" period for the candle charts, the trend for the others).
    /// </summary>
    public partial class TradePointManager
    {
        /// <summary>Whether the trade client supports the buy/sell points (its sync state 11 says it does not).</summary>
        public bool IsBSSupport { get; set; }

        /// <summary>Whether the buy/sell points are signed for (sync states 9 and 12 clear it).</summary>
        public bool IsBSSigned { get; set; }

        /// <summary>Whether the trade client sends its account fields encoded (its account messages' encode="1").</summary>
        public bool IsEnableAccountEnCode { get; set; }

        /// <summary>The K-line account chosen last in the trade client (its selection key), null before any choice.</summary>
        public string CandleAccountSelectionKey { get; private set; }

        /// <summary>Counts the changes of <see cref="CandleAccountSelectionKey"/>: what is decided per selection starts again when it moves.</summary>
        public long CandleAccountSelectionVersion { get; private set; }

        /// <summary>Records the account chosen in the trade client; choosing the same account again changes nothing.</summary>
        public void ObserveCandleAccountSelection(string selectionKey)
        {
            if (!string.Equals(CandleAccountSelectionKey, selectionKey, StringComparison.Ordinal))
            {
                CandleAccountSelectionKey = selectionKey;
                CandleAccountSelectionVersion++;
            }
        }

        /// <summary>The broker id and fund account of today's points (sync state 9).</summary>
        public string BSQSID { get; private set; }

        public string BSZJZH { get; private set; }

        /// <summary>
        /// The K-line points' account as one key, broker id then fund account: the name of its points'
        /// folder under the user's BSData, which the trade client's remove message names the same way.
        /// </summary>
        public string CandleZjzh => (CANDLEQSID ?? string.Empty) + (CANDLEZJZH ?? string.Empty);

        /// <summary>Today's points' account from the client's message (its qsid and zjzh fields).</summary>
        public void ParseBSAccountInfo(string message)
        {
            BSQSID = FieldOf(message, "qsid");
            BSZJZH = FieldOf(message, "zjzh");
        }

        /// <summary>The K-line points' account from the client's message (its qsid and zjzh fields).</summary>
        public void ParseCnadleBSAccountInfo(string message)
        {
            CANDLEQSID = FieldOf(message, "qsid");
            CANDLEZJZH = FieldOf(message, "zjzh");
        }

        /// <summary>
        /// What the charts keep of the points drawn (063's BTSpoints sets its marker icon pools' clear here); it runs
        /// whenever <see cref="Clear"/> drops points.
        /// </summary>
        public Action OnClearUiCaches { get; set; }

        /// <summary>
        /// Drops the points held, and the K-line requests made for them: with <paramref name="candleOnly"/> the K-line (history) points alone,
        /// as when the K-line account changes; else every point, both accounts and the waiting trend
        /// requests, as when the client logs out or its points file is removed.
        /// </summary>
        public void Clear(bool candleOnly = false)
        {
            OnClearUiCaches?.Invoke();
            lock (_pointsLock)
            {
                _historyPoints.Clear();
                _historyTrendDetailPoints.Clear();
                if (!candleOnly)
                {
                    _trendPoints.Clear();
                }
            }
            lock (_sentKlineBstRequests)
            {
                _sentKlineBstRequests.Clear();
            }
            if (!candleOnly)
            {
                while (_pendingTrendRequests.TryDequeue(out _))
                {
                }
                lock (_todayOrders)
                {
                    _todayOrders.Clear();
                }
                _candleQsid = null;
                _candleZjzh = null;
                BSQSID = null;
                BSZJZH = null;
            }
        }

        private readonly HashSet<string> _sentKlineBstRequests = new HashSet<string>();

        /// <summary>
        /// The K-line points' request to the trade client, as the main widget writes it at the client's sync state 13:
        /// <c>&lt;request encode="1"&gt;</c> with <c>cmd</c> get_kline_bst and the days from the account's last stored
        /// day (its <c>BSData\&lt;CandleZjzh&gt;\LatestDate.ini</c>, a yyyyMMdd day as the history repair writes it) or else a year back, to today, then the
        /// account's zjzh and qsid. Null while no account is known, or when the same request was made already: its
        /// text is the <paramref name="fingerprint"/>, kept until <see cref="RollbackKlineBstRequestDedup"/> drops it.
        /// </summary>
        public string TryBuildKlineBstRequestXml(ref string fingerprint)
        {
            if (string.IsNullOrWhiteSpace(CANDLEQSID) && string.IsNullOrWhiteSpace(CANDLEZJZH))
            {
                return null;
            }
            DateTime end = DateTime.Now;
            DateTime begin = end.AddYears(-1);
            string latestDatePath = Path.Combine(GetBsDataRootPath(NewProtocol.CurrentToken?.Info?.Account), CandleZjzh, "LatestDate.ini");
            if (File.Exists(latestDatePath) && DateTime.TryParseExact(File.ReadAllText(latestDatePath).Trim(), "yyyyMMdd",
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime latest))
            {
                begin = latest;
            }

            string xml = BuildKlineBstRequestXml(begin, end);
            lock (_sentKlineBstRequests)
            {
                if (!_sentKlineBstRequests.Add(xml))
                {
                    return null;
                }
            }
            fingerprint = xml;
            return xml;
        }

        /// <summary>The get_kline_bst request for the days from <paramref name="begin"/> to <paramref name="end"/> of the K-line account.</summary>
        private string BuildKlineBstRequestXml(DateTime begin, DateTime end)
        {
            var doc = new XmlDocument();
            var request = doc.CreateElement("request");
            request.SetAttribute("encode", "1");
            doc.AppendChild(request);
            var cmd = doc.CreateElement("cmd");
            cmd.InnerText = "get_kline_bst";
            request.AppendChild(cmd);
            var param = doc.CreateElement("param");
            request.AppendChild(param);
            foreach (var (name, value) in new[] { ("begindate", begin.ToString("yyyyMMdd")), ("enddate", end.ToString("yyyyMMdd")), ("zjzh", CANDLEZJZH), ("qsid", CANDLEQSID) })
            {
                var node = doc.CreateElement(name);
                node.InnerText = value ?? string.Empty;
                param.AppendChild(node);
            }

            return doc.InnerXml;
        }

        /// <summary>A request that was not sent may be made again.</summary>
        public void RollbackKlineBstRequestDedup(string fingerprint)
        {
            if (fingerprint == null)
            {
                return;
            }
            lock (_sentKlineBstRequests)
            {
                _sentKlineBstRequests.Remove(fingerprint);
            }
        }

        /// <summary>The charts draw all their points again (the client's data changed).</summary>
        public void RefreshDataReply()
        {
            RefreshBTSTrendDataReply();
            RefreshBTSCandleDataReply();
        }

        /// <summary>The trend charts draw their points again; the open trend views hear the reply (<see cref="ITrendBTSDateReplyed"/>).</summary>
        public void RefreshBTSTrendDataReply()
        {
            AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = Periods.trend });
            ReplyToOpen<ITrendBTSDateReplyed>(view => view.BTSTrendDateReply());
        }

        /// <summary>The candle charts draw their points again; the open candle chart groups hear the reply (<see cref="ICandleBTSDateReplyed"/>).</summary>
        public void RefreshBTSCandleDataReply()
        {
            AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = Periods.day });
            ReplyToOpen<ICandleBTSDateReplyed>(group => group.BTSCandleDateReply());
        }

        /// <summary>
        /// Hands the reply to each view of the main window that takes it (found as 002 finds its open chart groups). The
        /// trade client's messages arrive on the window's thread; elsewhere (no window's dispatcher runs) no view is told.
        /// </summary>
        private static void ReplyToOpen<T>(Action<T> reply) where T : class
        {
            if (System.Threading.SynchronizationContext.Current is System.Windows.Threading.DispatcherSynchronizationContext)
            {
                ReplyToMainWindow(reply);
            }
        }

        private static void ReplyToMainWindow<T>(Action<T> reply) where T : class
        {
            foreach (T view in Helpers.FindVisualChildren<T>(System.Windows.Application.Current?.MainWindow))
            {
                reply(view);
            }
        }

        /// <summary>The value of one "name=value" field of a message whose fields are joined by '&amp;'; null when absent.</summary>
        internal static string FieldOf(string message, string name)
        {
            foreach (var field in (message ?? string.Empty).Split('&'))
            {
                int equals = field.IndexOf('=');
                if (equals > 0 && string.Equals(field.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return field.Substring(equals + 1);
                }
            }
            return null;
        }
    }
}
