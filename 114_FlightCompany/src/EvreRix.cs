/*
 * Builds a two-counter ICompany in the constructor from vb values. Its first counter is the only
 * Double counter among these company classes, and AppID and CompanyType stay at their defaults.
 */
#region

using System.Collections.Generic;
using Flight.Base;
using Flight.va;

#endregion

namespace Flight.Company
{
    public class EvreRix : ICompany
    {
        public string Category { get; set; }
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public List<Counter> CounterList { get; set; }
        public string AppID { get; set; }
        public CompanyType CompanyType { get; set; }

        public EvreRix()
        {
            CompanyID = vb.HT();
            Category = vb.Hm();
            CompanyName = vb.Ht();

            CounterList = new List<Counter>();
            CounterList.Add(new Counter()
            {
                CounterID = 1, CounterName = vb.HU(),
                CounterType = CounterType.Double, BrokerID = vb.Hu(), AuthCode = vb.HV()
            });
            // CounterID jumps from 1 to 3, and this counter has its own BrokerID and AuthCode
            // rather than sharing the first counter's.
            CounterList.Add(new Counter()
            {
                CounterID = 3, CounterName = vb.Hv(),
                CounterType = CounterType.Real, BrokerID = vb.HW(), AuthCode = vb.Hw()
            });

            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Both APIs on counter 1 use one value for both TradeIP and QuoteIP, while counter 3's
            // APIs use separate values.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.HX(), TradeIP = vb.Hx(), QuoteIP = vb.Hx()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.bJ(), TradeIP = vb.HY(), QuoteIP = vb.HY()
            });
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // ApiIDs restart at 1 here, so an ApiID identifies an entry only together with its
            // counter.
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.bJ(), TradeIP = vb.Hy(), QuoteIP = vb.HZ()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.bK(), TradeIP = vb.Hz(), QuoteIP = vb.hA()
            });
        }
    }
}
