/*
 * Builds a single-counter ICompany in the constructor, taking all identity, broker and address
 * values from vb and leaving AppID and CompanyType at their defaults.
 */
#region

using System.Collections.Generic;
using Flight.Base;
using Flight.va;

#endregion

namespace Flight.Company
{
    public class CaiRentetia : ICompany
    {
        public string Category { get; set; }
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public List<Counter> CounterList { get; set; }
        public string AppID { get; set; }
        public CompanyType CompanyType { get; set; }

        public CaiRentetia()
        {
            CompanyID = vb.HM();
            // Same Category value as EvreRix.
            Category = vb.Hm();
            CompanyName = vb.HN();

            CounterList = new List<Counter>();
            // The lone counter is Real and has its own BrokerID and AuthCode, unlike the shared
            // pair in BaoCheng.
            CounterList.Add(new Counter()
            {
                CounterID = 1, CounterName = vb.Hn(),
                CounterType = CounterType.Real, BrokerID = vb.HO(), AuthCode = vb.Ho()
            });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The four API names vb.aR(), vb.aS(), vb.aX() and vb.aY() are the same ones used for
            // APIs 1 to 4 in BaoCheng and RalriVik. Only the addresses differ.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.aR(), TradeIP = vb.HP(), QuoteIP = vb.Hp()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.aS(), TradeIP = vb.HQ(), QuoteIP = vb.Hq()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.aX(), TradeIP = vb.HR(), QuoteIP = vb.Hr()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.aY(), TradeIP = vb.HS(), QuoteIP = vb.Hs()
            });
        }
    }
}
