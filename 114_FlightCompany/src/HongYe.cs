/*
 * Holds one firm's ICompany data, built entirely in the constructor. It takes its ID, category and
 * name from Flight.Resource getters, then creates one standard counter carrying five ApiInfo
 * endpoints. AppID and CompanyType are never assigned and keep their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class HongYe : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        public string AppID { get; set; }

        public CompanyType CompanyType { get; set; }

        public HongYe()
        {
            CompanyID = Flight.Resource.v25x8.k();
            Category = Flight.Resource.v1x15.s();
            CompanyName = Flight.Resource.v25x9.q();
            // Only one counter is created, so index 0 is the only valid position below. Its five
            // ApiName getters are the same ones other firms use, for example v6x3.a() for ApiID 1
            // and v24x10.q() for ApiID 5, while its address getters are its own.
            CounterList = new List<Counter> { 
            new Counter{CounterID=1,CounterName=Flight.Resource.v25x23.a(),CounterType=CounterType.Startdard,BrokerID=Flight.Resource.v25x10.k(),AuthCode=Flight.Resource.v25x11.u()}};
            // ApiIDs run 1 to 5 without gaps, so here each ApiID is its index plus one. This holds
            // only for this firm, since GuoRentetia skips IDs.
            CounterList[0].ApiInfos = new List<ApiInfo>(){
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x3.a(),TradeIP=Flight.Resource.v25x12.n(),QuoteIP=Flight.Resource.v25x13.a()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.x(),TradeIP=Flight.Resource.v25x14.d(),QuoteIP=Flight.Resource.v25x15.e()},
            new ApiInfo{ApiID=3,ApiName=Flight.Resource.v6x7.g(),TradeIP=Flight.Resource.v25x16.f(),QuoteIP=Flight.Resource.v25x17.b()},
            new ApiInfo{ApiID=4,ApiName=Flight.Resource.v15x31.i(),TradeIP=Flight.Resource.v25x18.e(),QuoteIP=Flight.Resource.v25x19.d()},
            new ApiInfo{ApiID=5,ApiName=Flight.Resource.v24x10.q(),TradeIP=Flight.Resource.v25x20.j(),QuoteIP=Flight.Resource.v25x21.c()}
            };
        }
    }
}
