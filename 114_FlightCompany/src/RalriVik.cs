/*
 * Builds an ICompany with two Real counters in its constructor, filling every identity, broker and
 * address field from vb. The two counters carry the same six API names in the same order, each
 * pointed at its own trade and quote addresses. Category is the same vb.gB() value that BaoCheng
 * uses, and AppID and CompanyType are left at their defaults.
 */
#region

using System.Collections.Generic;
using Flight.Base;
using Flight.va;

#endregion

namespace Flight.Company
{
    public class RalriVik : ICompany
    {
        public string Category { get; set; }
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public List<Counter> CounterList { get; set; }
        public string AppID { get; set; }
        public CompanyType CompanyType { get; set; }

        public RalriVik()
        {
            CompanyID = vb.gw();
            Category = vb.gB();
            CompanyName = vb.gX();

            CounterList = new List<Counter>();
            CounterList.Add(new Counter()
            {
                CounterID = 1, CounterName = vb.gx(),
                CounterType = CounterType.Real, BrokerID = vb.gY(), AuthCode = vb.gy()
            });
            // Both counters share BrokerID vb.gY() and AuthCode vb.gy(); only CounterID and
            // CounterName set them apart.
            CounterList.Add(new Counter()
            {
                CounterID = 2, CounterName = vb.gZ(),
                CounterType = CounterType.Real, BrokerID = vb.gY(), AuthCode = vb.gy()
            });
            // APIs 1 to 6 go on the counter added first. The name sequence aR, aS, aX, aY, fm, He
            // is repeated for counter 2.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.aR(), TradeIP = vb.gz(), QuoteIP = vb.HA()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.aS(), TradeIP = vb.Ha(), QuoteIP = vb.HB()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.aX(), TradeIP = vb.Hb(), QuoteIP = vb.HC()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.aY(), TradeIP = vb.Hc(), QuoteIP = vb.HD()
            });
            // vb.fm() and vb.He() extend the four API names shared with CaiRentetia and with
            // BaoCheng's first counter.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5, ApiName = vb.fm(), TradeIP = vb.Hd(), QuoteIP = vb.HE()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6, ApiName = vb.He(), TradeIP = vb.HF(), QuoteIP = vb.Hf()
            });

            // ApiIDs continue from 7 to 12 instead of restarting, so every ApiID in this company
            // is distinct even though the names repeat between counters.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7, ApiName = vb.aR(), TradeIP = vb.HG(), QuoteIP = vb.Hg()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8, ApiName = vb.aS(), TradeIP = vb.HH(), QuoteIP = vb.Hh()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9, ApiName = vb.aX(), TradeIP = vb.HI(), QuoteIP = vb.Hi()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10, ApiName = vb.aY(), TradeIP = vb.HJ(), QuoteIP = vb.Hj()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11, ApiName = vb.fm(), TradeIP = vb.HK(), QuoteIP = vb.Hk()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12, ApiName = vb.He(), TradeIP = vb.HL(), QuoteIP = vb.Hl()
            });
        }
    }
}
