/*
 * Treats two Poolitem values as equal when their Stock strings match. A null Stock makes
 * GetHashCode throw.
 */
using System.Collections.Generic;

namespace Module.TorteLio
{
    public class PoolComparer : EqualityComparer<Poolitem>
    {
        public override bool Equals(Poolitem x, Poolitem y)
        {
            return x.Stock == y.Stock;
        }

        public override int GetHashCode(Poolitem obj)
        {
            return obj.Stock.GetHashCode();
        }
    }
}
