/*
 * Describes one firm as an ICompany whose identity, single counter and that counter's API
 * endpoints are all filled in by the constructor from Flight.Resource getter calls. Every property
 * has a public setter, so callers can overwrite any of these values after construction.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    public class GuoRentetia : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// The constructor never assigns AppID, so it stays null until a caller sets it.
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// Also unassigned, so it holds default(CompanyType), the enum's zero value.
        /// </summary>
        public CompanyType CompanyType { get; set; }

        public GuoRentetia()
        {
            CompanyID = Flight.Resource.v17x1.f();
            Category = Flight.Resource.v6x2.n();
            CompanyName = Flight.Resource.v17x2.k();
            CounterList = new List<Counter>() { 
                new Counter{CounterID=1,CounterName=Flight.Resource.v17x3.k(),CounterType=CounterType.Startdard,BrokerID=Flight.Resource.v17x4.c(),AuthCode=Flight.Resource.v17x5.e()} };
            // This must run after CounterList is created, or indexing [0] throws. ApiIDs here skip
            // 5 and 6, so an ID is not its list index plus one: ApiID 7 sits at index 4, so look
            // entries up by ApiID, not by position.
            CounterList[0].ApiInfos = new List<ApiInfo>(){
            new ApiInfo{ApiID=1,ApiName=Flight.Resource.v15x31.k(),TradeIP=Flight.Resource.v17x6.c(),QuoteIP=Flight.Resource.v17x7.d()},
            new ApiInfo{ApiID=2,ApiName=Flight.Resource.v17x25.a(),TradeIP=Flight.Resource.v17x8.e(),QuoteIP=Flight.Resource.v17x9.g()},
            new ApiInfo{ApiID=3,ApiName=Flight.Resource.v17x10.g(),TradeIP=Flight.Resource.v17x11.i(),QuoteIP=Flight.Resource.v17x12.j()},
            new ApiInfo{ApiID=4,ApiName=Flight.Resource.v17x13.g(),TradeIP=Flight.Resource.v17x14.h(),QuoteIP=Flight.Resource.v17x15.k()},
            new ApiInfo{ApiID=7,ApiName=Flight.Resource.v17x16.f(),TradeIP=Flight.Resource.v17x17.h(),QuoteIP=Flight.Resource.v17x18.k()},
            new ApiInfo{ApiID=8,ApiName=Flight.Resource.v17x19.h(),TradeIP=Flight.Resource.v17x20.d(),QuoteIP=Flight.Resource.v17x21.i()},
            new ApiInfo{ApiID=9,ApiName=Flight.Resource.v17x22.o(),TradeIP=Flight.Resource.v17x23.l(),QuoteIP=Flight.Resource.v17x24.h()}
            };
        }
    }
}
