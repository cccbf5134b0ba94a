/*
 * Describes a firm with a single counter of type Sophisticated and one API entry, all filled in
 * the constructor from Flight.Resource getters, while AppID and CompanyType keep their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class HongTa : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        public string AppID { get; set; }

        public CompanyType CompanyType { get; set; }

        public HongTa()
        {
            CompanyID = Flight.Resource.v25x3.j();
            Category = Flight.Resource.v1x15.s();
            CompanyName = Flight.Resource.v25x4.x();
            CounterList = new List<Counter> {
            new Counter{CounterID=1,CounterName=Flight.Resource.v25x5.v(),CounterType=CounterType.Sophisticated,BrokerID=Flight.Resource.v25x6.j(),AuthCode=Flight.Resource.v25x7.v()},
            };
            // TradeIP and QuoteIP both come from the same getter, v25x22.a(), so the two fields
            // take that one call's kind of result rather than separate trade and quote getters.
            CounterList[0].ApiInfos = new List<ApiInfo>(){
                new ApiInfo{ApiID=1,ApiName=Flight.Resource.v21x15.r(),TradeIP=Flight.Resource.v25x22.a(),QuoteIP=Flight.Resource.v25x22.a()}
            };
        }
    }
}
