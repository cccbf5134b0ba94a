using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    public static partial class DataPool
    {
        /// <summary>
        /// The raw cached values of the fields, keyed by the field as T, written into dic when one
        /// is given. As in GetFieldValues, US shares read each field from the pool of its own trade
        /// class and every other market from the exchange-trade pool.
        /// </summary>
        public static Dictionary<T, object> GetFieldObjects<T>(Security security, List<QuoteField> fields, IDictionary<T, object> dic = null) where T : Field
        {
            if (!IsUSAShareMarket(security))
            {
                return GetDataPool(TradeClass.ExchangeTrade).GetFieldObjects(security, fields, dic);
            }
            var target = dic ?? new Dictionary<T, object>();
            foreach (var group in fields.GroupBy(g => g.FieldTradeClass))
            {
                GetDataPool(group.Key).GetFieldObjects(security, group.ToList(), target);
            }
            return target as Dictionary<T, object> ?? new Dictionary<T, object>(target);
        }
    }
}
