/*
 * Keeps the held securities as a de-duplicated list and, whenever the list changes, queues a
 * position-changed notice on the UI dispatcher at idle priority.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeData;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Product.B2B;

public class HoldStock : IHoldStockFun
{
    /// <summary>
    /// 持仓证券
    /// </summary>
    private List<Security> Securities { get; } = new List<Security>();

    public void SwitchSecurities(ICollection<Security> securities)
    {
        // Null input or the same list instance is ignored; a different collection with equal
        // contents still clears, reloads and notifies.
        if (securities == null || Securities == securities)
        {
            return;
        }
        Securities.Clear();
        Securities.AddRange(securities.Distinct());
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, () => { PositionManager.InvokePositionChanged(); });
    }

    public List<Security> Query()
    {
        // Returns the live internal list, not a copy, so callers see later switches and clears.
        return Securities;
    }

    public void Clear()
    {
        if (Securities.Count == 0)
        {
            return;
        }
        Securities.Clear();
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, () => { PositionManager.InvokePositionChanged(); });
    }

    public bool Contains(Security security)
    {
        return Securities.Contains(security);
    }
}
