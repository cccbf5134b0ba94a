/*
 * Builds a fixed ICompany description in the constructor, filling the identity fields and every
 * counter and API entry from values returned by vb. Each Counter is appended to CounterList and
 * then reached by its position to attach its ApiInfos, so the order of the Add calls and the index
 * lookups must stay in step. Three counters are always built, and two more are appended only when
 * InnerUser.IsInner() returns true.
 */
#region

using System.Collections.Generic;
using Flight.Base;
using Flight.Util;
using Flight.va;

#endregion

namespace Flight.Company
{
    public class BaoCheng : ICompany
    {
        public string Category { get; set; }
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public List<Counter> CounterList { get; set; }
        /// <summary>
        /// AppID and CompanyType are never assigned here, so they keep their defaults: null and the
        /// zero value of CompanyType.
        /// </summary>
        public string AppID { get; set; }
        public CompanyType CompanyType { get; set; }

        public BaoCheng()
        {
            // Category comes from the same vb.gB() call that RalriVik uses.
            Category = vb.gB();
            CompanyName = vb.gb();

            CompanyID = vb.gC();

            CounterList = new List<Counter>();
            // All three base counters are Real and share one BrokerID (vb.dO()) and one AuthCode
            // (vb.gD()), differing only in CounterID and CounterName.
            CounterList.Add(new Counter()
            {
                CounterID = 1, CounterName = vb.gc(),
                CounterType = CounterType.Real, BrokerID = vb.dO(), AuthCode = vb.gD()
            });
            CounterList.Add(new Counter()
            {
                CounterID = 2, CounterName = vb.gd(),
                CounterType = CounterType.Real, BrokerID = vb.dO(), AuthCode = vb.gD()
            });
            CounterList.Add(new Counter()
            {
                CounterID = 3, CounterName = vb.gE(),
                CounterType = CounterType.Real, BrokerID = vb.dO(), AuthCode = vb.gD()
            });

            // CounterList[0] is the counter with CounterID 1 only because it was added first.
            // Reordering the Add calls above would attach these eight APIs, IDs 1 to 8, to a
            // different counter.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.aR(), TradeIP = vb.ge(), QuoteIP = vb.gF()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.aS(), TradeIP = vb.gf(), QuoteIP = vb.gG()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.aX(), TradeIP = vb.gg(), QuoteIP = vb.gH()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.aY(), TradeIP = vb.gh(), QuoteIP = vb.gI()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5, ApiName = vb.ep(), TradeIP = vb.gi(), QuoteIP = vb.gJ()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6, ApiName = vb.eq(), TradeIP = vb.gj(), QuoteIP = vb.gK()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7, ApiName = vb.er(), TradeIP = vb.gk(), QuoteIP = vb.gL()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8, ApiName = vb.es(), TradeIP = vb.gl(), QuoteIP = vb.gM()
            });
            // ApiIDs keep climbing across counters (10 and 11 here, 20 and 21 next, then 30, 31,
            // 40 and 41), so no two entries in this company share an ApiID.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10, ApiName = vb.gm(), TradeIP = vb.gN(), QuoteIP = vb.gn()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11, ApiName = vb.gO(), TradeIP = vb.go(), QuoteIP = vb.gP()
            });
            CounterList[2].ApiInfos = new List<ApiInfo>();
            // Counter 3 uses the API names vb.Fn() and vb.FP(), and the optional counters below
            // reuse the same two names with their own addresses.
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 20, ApiName = vb.Fn(), TradeIP = vb.gp(), QuoteIP = vb.gQ()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 21, ApiName = vb.FP(), TradeIP = vb.gq(), QuoteIP = vb.gR()
            });

            // When InnerUser.IsInner() is false this block is skipped and CounterList keeps three
            // entries, so indices 3 and 4 do not exist in that case.
            if (InnerUser.IsInner())
            {
                CounterList.Add(new Counter()
                {
                    CounterID = 4, CounterName = vb.gr(),
                    CounterType = CounterType.Real, BrokerID = vb.dO(), AuthCode = vb.gD()
                });
                // Index 3 is valid only because exactly three counters were added before it.
                // Counter 4's APIs are numbered 30 and 31.
                CounterList[3].ApiInfos = new List<ApiInfo>();
                CounterList[3].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 30, ApiName = vb.Fn(), TradeIP = vb.gS(), QuoteIP = vb.gs()
                });
                CounterList[3].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 31, ApiName = vb.FP(), TradeIP = vb.gT(), QuoteIP = vb.gt()
                });

                CounterList.Add(new Counter()
                {
                    CounterID = 5, CounterName = vb.gU(),
                    CounterType = CounterType.Real, BrokerID = vb.dO(), AuthCode = vb.gD()
                });
                // Counter 5 sits at index 4 and gets APIs 40 and 41, again named by vb.Fn() and
                // vb.FP().
                CounterList[4].ApiInfos = new List<ApiInfo>();
                CounterList[4].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 40, ApiName = vb.Fn(), TradeIP = vb.gu(), QuoteIP = vb.gV()
                });
                CounterList[4].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 41, ApiName = vb.FP(), TradeIP = vb.gv(), QuoteIP = vb.gW()
                });
            }
        }
    }
}
