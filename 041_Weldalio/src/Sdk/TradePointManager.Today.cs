using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Today's orders of the trade client, which it registers with its <c>extern_register/icon_logo</c> message
    /// (059's copy-data handler hands the node to <see cref="ParseXml"/>). Each trade window's list replaces the
    /// one it sent before; the boards then draw their order signs again (<see cref="OnBidAskNofity"/>).
    /// <para>
    /// Item form: the handler reads <c>add/data/item</c> with <c>code</c> and <c>market</c> (an old market id);
    /// the order's other children carry the names of <see cref="XiaDanTradeData"/>'s fields (no file
    /// gives them).
    /// </para>
    /// </summary>
    public partial class TradePointManager
    {
        private readonly Dictionary<int, List<XiaDanTradeData>> _todayOrders = new Dictionary<int, List<XiaDanTradeData>>();

        /// <summary>Today's orders changed: the bid/ask boards draw their order signs again.</summary>
        public event Action OnBidAskNofity;

        /// <summary>A trade window's list of today's orders.</summary>
        public void ParseXml(XmlNode xml_node, int hWnd)
        {
            var orders = new List<XiaDanTradeData>();
            foreach (XmlNode item in xml_node?.SelectNodes("add/data/item")?.Cast<XmlNode>() ?? Enumerable.Empty<XmlNode>())
            {
                string Text(string name) => item.SelectSingleNode(name)?.InnerText?.Trim() ?? string.Empty;
                double Number(string name) => double.TryParse(Text(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
                var security = Security.FromString(Market.ParseFromOldID(Text("market")), Text("code"));
                if (Security.IsNullOrBad(security))
                {
                    continue;
                }
                orders.Add(new XiaDanTradeData
                {
                    code = security,
                    ID = Text("ID"),
                    htbh = Text("htbh"),
                    order_direct = Text("order_direct"),
                    order_status = (int)Number("order_status"),
                    price = Number("price"),
                    wtsl = Number("wtsl"),
                    cjsl = Number("cjsl")
                });
            }
            lock (_todayOrders)
            {
                _todayOrders[hWnd] = orders;
            }
            OnBidAskNofity?.Invoke();
        }

        /// <summary>Today's orders of the security, from every trade window.</summary>
        public List<XiaDanTradeData> GetSecurityTodayDatas(Security security)
        {
            lock (_todayOrders)
            {
                return _todayOrders.Values.SelectMany(list => list).Where(order => IsSameTradeSecurity(order.code, security)).ToList();
            }
        }

        /// <summary>
        /// The trade client names a market by its old id, which several markets may share: an order is the
        /// security's when the code and the market's old id agree.
        /// </summary>
        private static bool IsSameTradeSecurity(Security order, Security security)
        {
            return !Security.IsNullOrBad(security) && order.Market.Info.OldID == security.Market.Info.OldID
                && string.Equals(order.Code.ToString(), security.Code.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The chart's order lines' name for <see cref="GetSecurityTodayDatas"/>.</summary>
        public List<XiaDanTradeData> GetTodayDatas(Security security) => GetSecurityTodayDatas(security);

        /// <summary>
        /// The user's open orders (status other than 3 and 4) of the security at that price on that side ("B" or "S"),
        /// their ordered volume together and one tip line each; null when there are none.
        /// </summary>
        public TradeHandicapData GetHandicapData(Security code, double price, string direct)
        {
            var orders = GetSecurityTodayDatas(code)
                .Where(order => order.order_status != 3 && order.order_status != 4
                    && string.Equals(order.order_direct, direct, StringComparison.OrdinalIgnoreCase)
                    && Math.Abs(order.price - price) < 1e-6)
                .ToList();
            if (orders.Count == 0)
            {
                return null;
            }
            var tip = new StringBuilder();
            foreach (var order in orders)
            {
                if (tip.Length > 0)
                {
                    tip.AppendLine();
                }
                tip.Append(order.htbh).Append(' ').Append(order.price.ToString(CultureInfo.CurrentCulture)).Append(' ')
                    .Append(order.wtsl.ToString(CultureInfo.CurrentCulture));
            }
            return new TradeHandicapData { tooltip = tip.ToString(), wtsl = orders.Sum(order => order.wtsl), TradeDatas = orders };
        }
    }
}
