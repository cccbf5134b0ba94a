using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.Sdk.Trade
{
    /// <summary>
    /// The tip of a K-line bar's buy/sell icon (CandlePack.Data makes it from the bar's points): the intraday
    /// tip of each point of the bar, earliest first, one under the other.
    /// </summary>
    public class BTSCandleTip : UserControl
    {
        public BTSCandleTip(List<TradePoint> points)
        {
            var security = Helpers._Security;
            string name = security == null ? string.Empty : Weldalio.Core.Protocols.DataPool.GetValue(security, QuoteFields.security_name).ToString();
            var panel = new StackPanel();
            foreach (var point in (points ?? new List<TradePoint>()).OrderBy(p => p.time))
            {
                panel.Children.Add(new BTSTrendTip(point, name));
            }
            Content = panel;
        }
    }
}
