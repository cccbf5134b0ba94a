/*
 * Defines one firm as an ICompany with three counters of two kinds, all filled in the constructor
 * from Flight.Resource getters. The LowLatency counters 1 and 3 carry an AuthFile and an
 * EntrustWay but no BrokerID. The Startdard counter 2 carries a BrokerID but no AuthFile or
 * EntrustWay. Each counter then gets its ApiInfo list by list index.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class TorbeVel : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// AppID, like CompanyType below, is not assigned here and keeps its default.
        /// </summary>
        public string AppID { get; set; }

        public CompanyType CompanyType { get; set; }

        public TorbeVel()
        {
            Category = Flight.Resource.v6x2.n();
            CompanyName = Flight.Resource.v24x1.i();
            CompanyID = Flight.Resource.v15x9.i();
            // Because BrokerID is left unset on counters 1 and 3, it is null there, and AuthFile
            // and EntrustWay are null on counter 2. Counters 1 and 3 share their AuthCode,
            // AuthFile and EntrustWay getters.
            CounterList = new List<Counter>()
            {
                new Counter{CounterID=1,CounterName=Flight.Resource.v24x2.s(),CounterType=CounterType.LowLatency,AuthCode=Flight.Resource.v15x16.e(),AuthFile=Flight.Resource.v24x3.v(),EntrustWay=Flight.Resource.v15x14.c()},
                new Counter{CounterID=2,CounterName=Flight.Resource.v24x4.x(),CounterType=CounterType.Startdard,BrokerID=Flight.Resource.v15x15.e(),AuthCode=Flight.Resource.v15x17.e()},
                new Counter{CounterID=3,CounterName=Flight.Resource.v24x5.s(),CounterType=CounterType.LowLatency,AuthCode=Flight.Resource.v15x16.e(),AuthFile=Flight.Resource.v24x3.v(),EntrustWay=Flight.Resource.v15x14.c()}
            };
            // Counter 1 gets ApiIDs 1 to 8. ApiID 2 is named by v6x7.g() here but by v6x10.x() in
            // counter 2, so the same ID maps to different names across counters.
            CounterList[0].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x3.a(),TradeIP=Flight.Resource.v15x18.e(),QuoteIP=Flight.Resource.v15x19.e()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x7.g(),TradeIP=Flight.Resource.v15x20.g(),QuoteIP=Flight.Resource.v24x6.a()},
            new ApiInfo{ApiID=3,ApiName=Flight.Resource.v6x10.x(),TradeIP=Flight.Resource.v15x21.k(),QuoteIP=Flight.Resource.v24x7.a()},
            new ApiInfo{ApiID=4,ApiName=Flight.Resource.v15x31.i(),TradeIP=Flight.Resource.v15x22.x(),QuoteIP=Flight.Resource.v24x8.e()},
            new ApiInfo{ApiID=5,ApiName=Flight.Resource.v20x34.q(),TradeIP=Flight.Resource.v15x23.t(),QuoteIP=Flight.Resource.v24x9.r()},
            new ApiInfo{ApiID=6,ApiName=Flight.Resource.v24x10.q(),TradeIP=Flight.Resource.v15x24.k(),QuoteIP=Flight.Resource.v24x11.w()},
            new ApiInfo{ApiID=7,ApiName=Flight.Resource.v24x12.j(),TradeIP=Flight.Resource.v15x25.h(),QuoteIP=Flight.Resource.v24x13.k()},
            new ApiInfo{ApiID=8,ApiName=Flight.Resource.v24x56.a(),TradeIP=Flight.Resource.v15x26.r(),QuoteIP=Flight.Resource.v24x14.g()}
            };

            // Counter 2 restarts at ApiID 1 and has four entries. Compared with counter 1, the
            // names for IDs 2 and 3 are swapped.
            CounterList[1].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x3.a(),TradeIP=Flight.Resource.v15x27.n(),QuoteIP=Flight.Resource.v24x15.u()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.x(),TradeIP=Flight.Resource.v15x28.s(),QuoteIP=Flight.Resource.v24x16.g()},
            new ApiInfo{ApiID=3,ApiName=Flight.Resource.v6x7.g(),TradeIP=Flight.Resource.v15x29.j(),QuoteIP=Flight.Resource.v24x17.i()},
            new ApiInfo{ApiID=4,ApiName=Flight.Resource.v15x31.i(),TradeIP=Flight.Resource.v15x30.t(),QuoteIP=Flight.Resource.v24x18.o()},
            };
            // Counter 3 continues at ApiID 9 after counter 1's 1 to 8. Its IDs therefore do not
            // clash with the other LowLatency counter, but they still overlap nothing in counter
            // 2, whose entries run from 1 to 4.
            CounterList[2].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=9,ApiName=Flight.Resource.v23x31.h(),TradeIP=Flight.Resource.v24x19.e(),QuoteIP=Flight.Resource.v24x20.x()},
           new ApiInfo{ApiID=10,ApiName=Flight.Resource.v21x13.e(),TradeIP=Flight.Resource.v24x21.b(),QuoteIP=Flight.Resource.v24x22.f()},
            new ApiInfo{ApiID=11,ApiName=Flight.Resource.v23x34.l(),TradeIP=Flight.Resource.v24x23.f(),QuoteIP=Flight.Resource.v24x24.e()},
            new ApiInfo{ApiID=12,ApiName=Flight.Resource.v24x25.k(),TradeIP=Flight.Resource.v24x26.g(),QuoteIP=Flight.Resource.v24x27.n()},
            };
        }
    }
}
