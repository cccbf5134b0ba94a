/*
 * Sets up one firm's ICompany data. The constructor assigns the ID, category and name from
 * Flight.Resource getters, creates three standard counters and then gives each one its ApiInfo
 * endpoint list by list index. Counters 1 and 2 share a BrokerID getter, counter 3 has its own,
 * and all three share one AuthCode getter.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class HengTai : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// The constructor never assigns AppID, so it stays null unless a caller sets it.
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// Also unassigned, so it holds the enum's zero value.
        /// </summary>
        public CompanyType CompanyType { get; set; }

        public HengTai()
        {
            CompanyID = Flight.Resource.v24x28.t();
            // This Category getter differs from the one GuoTouAnRentetia, GuoRentetia and TorbeVel use and
            // matches HongTa and HongYe, so those three land in the same category.
            Category = Flight.Resource.v1x15.s();
            CompanyName = Flight.Resource.v24x29.n();
            CounterList = new List<Counter> { 
            new Counter{CounterID=1,CounterName=Flight.Resource.v12x23.w(),CounterType=CounterType.Startdard, AuthCode=Flight.Resource.v24x30.t(),BrokerID=Flight.Resource.v24x31.g()},
            new Counter{CounterID=2,CounterName=Flight.Resource.v24x57.a(),CounterType=CounterType.Startdard,AuthCode=Flight.Resource.v24x30.t(),BrokerID=Flight.Resource.v24x31.g()},
            new Counter{CounterID=3,CounterName=Flight.Resource.v25x1.v(),CounterType=CounterType.Startdard,AuthCode=Flight.Resource.v24x30.t(),BrokerID=Flight.Resource.v25x2.a()}
            };

            // ApiIDs run from 1 to 8 here. Several ApiName getters are shared with other firms,
            // for example v6x3.a() for ApiID 1 and v6x10.x() for ApiID 2.
            CounterList[0].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x3.a(),TradeIP=Flight.Resource.v24x32.j(),QuoteIP=Flight.Resource.v24x33.n()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.x(),TradeIP=Flight.Resource.v24x34.s(),QuoteIP=Flight.Resource.v24x35.j()},
            new ApiInfo{ApiID=3,ApiName=Flight.Resource.v20x34.q(),TradeIP=Flight.Resource.v24x36.q(),QuoteIP=Flight.Resource.v24x37.k()},
            new ApiInfo{ApiID=4,ApiName=Flight.Resource.v24x12.j(),TradeIP=Flight.Resource.v24x38.p(),QuoteIP=Flight.Resource.v24x39.o()},
            new ApiInfo{ApiID=5,ApiName=Flight.Resource.v6x7.g(),TradeIP=Flight.Resource.v24x40.p(),QuoteIP=Flight.Resource.v24x41.y()},
            new ApiInfo{ApiID=6,ApiName=Flight.Resource.v15x31.i(),TradeIP=Flight.Resource.v24x42.q(),QuoteIP=Flight.Resource.v24x43.y()},
            new ApiInfo{ApiID=7,ApiName=Flight.Resource.v24x10.q(),TradeIP=Flight.Resource.v24x44.d(),QuoteIP=Flight.Resource.v24x45.f()},
            new ApiInfo{ApiID=8,ApiName=Flight.Resource.v24x56.a(),TradeIP=Flight.Resource.v24x46.g(),QuoteIP=Flight.Resource.v24x47.y()},
            };
            // Counters 2 and 3 each get two entries whose ApiIDs restart at 1. They use the same
            // two ApiName getters but different address getters, so an ApiID identifies an
            // endpoint only together with its counter.
            CounterList[1].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x20.x(),TradeIP=Flight.Resource.v24x48.o(),QuoteIP=Flight.Resource.v24x49.n()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.o(),TradeIP=Flight.Resource.v24x50.u(),QuoteIP=Flight.Resource.v24x51.o()}
            };
            // Indices 0 to 2 match the three counters created above; adding or removing a counter
            // there means updating these indices.
            CounterList[2].ApiInfos = new List<ApiInfo>() { 
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x20.x(),TradeIP=Flight.Resource.v24x52.t(),QuoteIP=Flight.Resource.v24x53.e()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.o(),TradeIP=Flight.Resource.v24x54.s(),QuoteIP=Flight.Resource.v24x55.p()}
            };
        }
    }
}
