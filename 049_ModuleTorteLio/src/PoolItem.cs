/*
 * Holds one stock entry as plain string fields. The comparer treats two entries as equal when
 * their Stock strings match, so sets or dictionaries keyed by it keep one entry per stock.
 */
namespace Module.TorteLio
{
    using System;
    using System.Collections.Generic;

    public class Poolitem
    {
        public String Stock = string.Empty;
        public String ctime = string.Empty;
        public String avoid_reason = string.Empty;
        public String avoid_cycle = string.Empty;
        public String stock_name = string.Empty;
        public String remain_avoid_cycle = string.Empty;

        public Poolitem() { }

        public DateTime Time()
        {
            // Parses ctime using the current culture's date rules; text that is not a valid date
            // throws FormatException.
            return Convert.ToDateTime(ctime);
        }
    }

    public class PoolComparer : System.Collections.Generic.EqualityComparer<Poolitem>
    {
        public override bool Equals(Poolitem x, Poolitem y)
        {
            // Only Stock counts, so entries with the same Stock but different names or times are
            // equal. GetHashCode hashes the same field to stay consistent.
            return x.Stock == y.Stock;
        }

        public override int GetHashCode(Poolitem obj)
        {
            return obj.Stock.GetHashCode();
        }
    }
}
