using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The breaking stocks (炸板个股): the stocks that reached their limit-up today and left it, as the market
    /// overview's block of that name (Blocks.MarketView_ZBGG) is asked: the statistic selection 1073876042
    /// over the markets 33, 17 and 22 (032's watch-list view). One row per stock, its code and, where the
    /// reply gives it, its name. RequestData asks again; StopRequest drops an answer still on its way.
    /// </summary>
    public class BreakingStocks : StackPanel
    {
        internal static readonly List<string> StatMarkets = new List<string> { "33()", "17()", "22()" };
        internal const string StatSelectionId = "1073876042";

        private int _request_id;

        public async void RequestData()
        {
            int id = ++_request_id;
            List<string> rows;
            try
            {
                rows = Rows(new RealtimeReplyDataV3(await NewProtocol.DataCenter.RequestStatSelectRealtimeV3(StatMarkets, StatSelectionId)));
            }
            catch (Exception)
            {
                return;
            }
            if (id != _request_id)
            {
                return;
            }
            Children.Clear();
            foreach (var row in rows)
            {
                Children.Add(new TextBlock { Text = row });
            }
        }

        public void StopRequest()
        {
            _request_id++;
        }

        /// <summary>The rows of a reply: each stock's code, then its name where the reply holds one.</summary>
        internal static List<string> Rows(RealtimeReplyDataV3 reply)
        {
            return reply.data.Select(kv =>
            {
                object name;
                kv.Value.TryGetValue(QuoteFields.security_name, out name);
                return name == null ? kv.Key.Code.ToString() : kv.Key.Code + " " + name;
            }).ToList();
        }
    }
}
