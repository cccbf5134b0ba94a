/*
 * Held-security contract: a query that returns a List, a switch that takes any ICollection, Clear,
 * and a change event.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IHoldStockFun
    {
        //查询实盘持仓个股
        List<Security> Query();

        //切换联动个股
        void SwitchSecurities(ICollection<Security> securities);

        void Clear();

        event HoldStockSecuritiesChangedEventHandler HoldStockChanged;
    }
}
