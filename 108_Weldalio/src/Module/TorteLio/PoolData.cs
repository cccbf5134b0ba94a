/*
 * Holds parsed reply records, and Disinct sorts them by ctime descending and then keeps one per
 * Stock, the entry with the largest ctime.
 */
using System.Collections.Generic;
using System.Linq;

namespace Module.TorteLio
{
    public class PoolData
    {
        public string errorcode = string.Empty;
        public string errormsg = string.Empty;
        public List<Poolitem> result = new List<Poolitem>();

        public void Disinct()
        {
            result = result.OrderByDescending(re => re.ctime).ToList();
            result = result.Distinct(new PoolComparer()).ToList();
        }
    }
}
