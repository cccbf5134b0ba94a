using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.TradeData;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The library's handle on the real holdings (034's held-stock panel reads it): the securities of the
    /// trade session's holdings that PositionManager parses, taken again each time those holdings change.
    /// </summary>
    public static class HoldStock
    {
        private static List<Security> _securities = new List<Security>();

        static HoldStock()
        {
            PositionManager.PositionChanged += async (sender, args) => await Refresh();
            // Holdings parsed before the first reader came are taken too; the change event tells when.
            if (PositionManager.Count != 0)
            {
                _ = Refresh();
            }
        }

        public static event HoldStockSecuritiesChangedEventHandler HoldStockChanged;

        /// <summary>
        /// The held securities as last taken from the holdings (a copy: callers may keep it).
        /// </summary>
        public static List<Security> Query()
        {
            lock (_securities)
            {
                return new List<Security>(_securities);
            }
        }

        private static async Task Refresh()
        {
            var securities = await PositionManager.ToSecurities();
            lock (_securities)
            {
                _securities.Clear();
                _securities.AddRange(securities);
            }
            HoldStockChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
