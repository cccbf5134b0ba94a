/*
 * Builds the ICompany record for one firm. The constructor sets its ID, category and name from
 * Flight.Resource getters, creates two standard counters and then attaches an ApiInfo list to each
 * by index. When InnerUser.IsInner() returns true, two more counters with their own endpoint lists
 * are appended, so the company has four counters for inner users and two otherwise. AppID and
 * CompanyType are never assigned and keep their default values.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    public class GuoTouAnRentetia : ICompany
    {
        public string Category { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public List<Counter> CounterList { get; set; }

        public string AppID { get; set; }

        public CompanyType CompanyType { get; set; }

        public GuoTouAnRentetia()
        {
            CompanyID = Flight.Resource.v6x1.z();
            Category = Flight.Resource.v6x2.n();
            CompanyName = Flight.Resource.v6x3.h();
            // Both counters use the same BrokerID and AuthCode getters and differ only in ID and
            // name.
            CounterList = new List<Counter> { 
                new Counter { 
                    CounterID = 1 , 
                    CounterName = Flight.Resource.v6x4.m(), 
                    CounterType = CounterType.Startdard, 
                    BrokerID = Flight.Resource.v6x5.j(), 
                    AuthCode = Flight.Resource.v6x6.g() } , 
                new Counter { 
                    CounterID = 2 , 
                    CounterName = Flight.Resource.v6x26.a(), 
                    CounterType = CounterType.Startdard , 
                    BrokerID = Flight.Resource.v6x5.j(), 
                    AuthCode = Flight.Resource.v6x6.g() } } ;
      
            // Indexing CounterList[0] needs the list above to exist first; assigning ApiInfos
            // before creating the list would throw a NullReferenceException.
            CounterList[0].ApiInfos =new List<ApiInfo>() { 
               
                new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x3.a(),TradeIP=Flight.Resource.v6x8.a(),QuoteIP=Flight.Resource.v6x9.v()},
                new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.x(),TradeIP=Flight.Resource.v6x11.r(),QuoteIP=Flight.Resource.v6x12.s()},
                new ApiInfo{ApiID=3,ApiName=Flight.Resource.v6x7.g(),TradeIP=Flight.Resource.v6x14.t(),QuoteIP=Flight.Resource.v6x15.y()},
                new ApiInfo{ApiID=4,ApiName=Flight.Resource.v15x31.i(),TradeIP=Flight.Resource.v6x17.r(),QuoteIP=Flight.Resource.v6x18.k()},
               
                new ApiInfo{ApiID=5,ApiName=Flight.Resource.v6x7.l(),TradeIP=Flight.Resource.v6x7.j(),QuoteIP=Flight.Resource.v6x27.a()},
                new ApiInfo{ApiID=6,ApiName=Flight.Resource.v6x7.o(),TradeIP=Flight.Resource.v6x7.p(),QuoteIP=Flight.Resource.v6x7.q()},
                new ApiInfo{ApiID=7,ApiName=Flight.Resource.v6x7.n(),TradeIP=Flight.Resource.v6x28.a(),QuoteIP=Flight.Resource.v6x29.a()},
                new ApiInfo{ApiID=8,ApiName=Flight.Resource.v6x7.m(),TradeIP=Flight.Resource.v6x11.y(),QuoteIP=Flight.Resource.v6x13.c()},
                new ApiInfo{ApiID=9,ApiName=Flight.Resource.v6x30.a(),TradeIP=Flight.Resource.v6x22.q(),QuoteIP=Flight.Resource.v6x16.w()},
            };

            // This counter's only entry uses ApiID 10, continuing after the first counter's 1 to
            // 9, and reuses the QuoteIP getter of that counter's ApiID 9.
            CounterList[1].ApiInfos = new List<ApiInfo>() { 
               
                new ApiInfo{ApiID=10,ApiName=Flight.Resource.v6x20.y(),TradeIP=Flight.Resource.v6x21.w(),QuoteIP=Flight.Resource.v6x16.w()},
        
            };
            // IsInner is checked once, during construction; if its result changes later, this
            // object does not gain or lose these counters.
            if (InnerUser.IsInner())
            {
                // CounterID 3 uses its own BrokerID getter, unlike counters 1, 2 and 4, though all
                // four share one AuthCode getter.
                CounterList.Add(new Counter
                {
                    CounterID = 3,
                    CounterName = Flight.Resource.v6x19.f(),
                    CounterType = CounterType.Startdard,
                    BrokerID = Flight.Resource.v6x22.w(),
                    AuthCode = Flight.Resource.v6x6.g()
                });
                // Index 2 is right only because exactly two counters exist before this Add. Its
                // ApiIDs restart at 1, so an ApiID is unique within a counter but not across the
                // company.
                CounterList[2].ApiInfos = new List<ApiInfo>() { 
                    new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x20.x(),TradeIP=Flight.Resource.v6x21.y(),QuoteIP=Flight.Resource.v6x24.e()},
                    new ApiInfo{ApiID=2,ApiName=Flight.Resource.v6x10.o(),TradeIP=Flight.Resource.v6x22.a(),QuoteIP=Flight.Resource.v6x23.g()}
                };
                CounterList.Add(new Counter
                {
                    CounterID = 4,
                    CounterName = Flight.Resource.v6x23.o(),
                    CounterType = CounterType.Startdard,
                    BrokerID = Flight.Resource.v6x5.j(),
                    AuthCode = Flight.Resource.v6x6.g()
                });
                // Index 3 depends on the two Adds running in this order; counter 4 ends up with a
                // single entry, ApiID 1.
                CounterList[3].ApiInfos=new List<ApiInfo>(){
                   
                     new ApiInfo{ApiID=1,ApiName=Flight.Resource.v6x20.x(),TradeIP=Flight.Resource.v6x25.p(),QuoteIP=Flight.Resource.v6x31.a()}
                };
            }
        }
    }
}
