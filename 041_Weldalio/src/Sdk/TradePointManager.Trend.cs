using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.TradeProtocol;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trade client's buy/sell points on the charts. This part holds the account the K-line
    /// points belong to (broker id and fund account), the days whose order lines the multi-day trend
    /// shows, the points kept per security, and the trend requests that wait for the account.
    /// The other parts fill the account and the points from the trade client's replies
    /// (ParseCnadleBSAccountInfo, ParseXml, ParseJson); until the account is known, every trend
    /// request waits in the queue.
    /// </summary>
    public partial class TradePointManager
    {
        public static readonly TradePointManager instance = new TradePointManager();

        /// <summary>
        /// Whether the charts show the buy/sell points (the chart menu's toggle turns it on and off).
        /// </summary>
        public bool IsTradeEnable { get; set; }

        /// <summary>
        /// The days of the multi-day trend whose order lines are asked for, oldest first.
        /// </summary>
        public List<string> _multipleDateList = new List<string>();

        private readonly object _pointsLock = new object();
        private readonly Dictionary<Security, List<TradePoint>> _trendPoints = new Dictionary<Security, List<TradePoint>>();
        // The K-line points by their security's file key (market_code, as the account's BSData files are named).
        private readonly Dictionary<string, List<TradePoint>> _historyPoints = new Dictionary<string, List<TradePoint>>(StringComparer.Ordinal);
        private readonly Dictionary<Security, List<TradePoint>> _historyTrendDetailPoints = new Dictionary<Security, List<TradePoint>>();
        private readonly ConcurrentQueue<(Security code, string date, string flag)> _pendingTrendRequests = new ConcurrentQueue<(Security, string, string)>();
        private string _candleQsid;
        private string _candleZjzh;

        /// <summary>
        /// Broker id of the account whose points the charts show; once an account is known the
        /// waiting trend requests are sent.
        /// </summary>
        public string CANDLEQSID
        {
            get => _candleQsid;
            set { _candleQsid = value; SendPendingTrendRequests(); }
        }

        /// <summary>
        /// Fund account whose points the charts show.
        /// </summary>
        public string CANDLEZJZH
        {
            get => _candleZjzh;
            set { _candleZjzh = value; SendPendingTrendRequests(); }
        }

        /// <summary>
        /// Asks the trade client for the security's points of a trend day (ITradePoint's call; the flag says which,
        /// as TradePointConstantInfo names them).
        /// </summary>
        public void SendNotifyTrendProtocol(Security code, string date, string flag)
        {
            TradeProtocolFactory.GetInstance().ShowTrendDate.CreateNotifyTrendProtocol(code, date, flag);
        }

        /// <summary>
        /// Keeps a trend request made before the account was known.
        /// </summary>
        public void EnqueuePendingTrendRequest(Security code, string date, string flag)
        {
            _pendingTrendRequests.Enqueue((code, date, flag));
        }

        private void SendPendingTrendRequests()
        {
            if (string.IsNullOrWhiteSpace(_candleQsid) && string.IsNullOrWhiteSpace(_candleZjzh))
            {
                return;
            }
            while (_pendingTrendRequests.TryDequeue(out var request))
            {
                TradeProtocolFactory.GetInstance().ShowTrendDate.CreateNotifyTrendProtocol(request.code, request.date, request.flag);
            }
        }

        /// <summary>
        /// The points of the security's current trend (today's and the multi-day trend's days).
        /// </summary>
        public List<TradePoint> GetTrendPointsByCode(Security code)
        {
            return CopyOf(_trendPoints, code);
        }

        /// <summary>
        /// The security's history points (the K-line marks), the days a past trend may be asked for.
        /// </summary>
        public Task<List<TradePoint>> GetNowHistoryPoints(Security code)
        {
            return Task.FromResult(HistoryPointsOf(code));
        }

        /// <summary>
        /// Whether the detail points of the security's trend on that day are held already.
        /// </summary>
        public bool HasHistoryTrendDetailPoints(Security code, DateTime tradeDate)
        {
            return CopyOf(_historyTrendDetailPoints, code).Any(p => p.time.Date == tradeDate.Date);
        }

        private List<TradePoint> HistoryPointsOf(Security code)
        {
            lock (_pointsLock)
            {
                return code != null && _historyPoints.TryGetValue(GetTrendCodeCacheKey((int)code.Market.ParentOldId, code.Code.ToString()), out var points)
                    ? points.ToList() : new List<TradePoint>();
            }
        }

        private List<TradePoint> CopyOf(Dictionary<Security, List<TradePoint>> store, Security code)
        {
            lock (_pointsLock)
            {
                return code != null && store.TryGetValue(code, out var points) ? points.ToList() : new List<TradePoint>();
            }
        }
    }
}
