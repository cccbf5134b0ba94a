/*
 * Builds an ICompany with three Real counters and fills all of their API lists from vb values in
 * the constructor. Unlike the other company classes here, it sets AppID (vb.aK()) and CompanyType
 * (Crack) through property initializers, which run before the constructor body. Every API entry
 * uses the same vb value for TradeIP and QuoteIP. ApiIDs restart at 1 on each counter, so an entry
 * is identified only by its counter and ApiID together.
 */
#region

using System.Collections.Generic;
using Flight.Base;
using Flight.va;

#endregion

namespace Flight.Company
{
    public class ValvoLinGuoJi : ICompany
    {
        public string Category { get; set; }
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public List<Counter> CounterList { get; set; }
        public string AppID { get; set; } = vb.aK();

        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        public ValvoLinGuoJi()
        {
            CompanyID = vb.Gi();
            Category = vb.dZ();
            CompanyName = vb.GJ();

            CounterList = new List<Counter>();

            // All three counters share BrokerID vb.GK() and AuthCode vb.Gk(), differing only in
            // CounterID and CounterName.
            CounterList.Add(new Counter()
            {
                CounterID = 1, CounterName = vb.Gj(),
                CounterType = CounterType.Real, BrokerID = vb.GK(), AuthCode = vb.Gk()
            });
            CounterList.Add(new Counter()
            {
                CounterID = 2, CounterName = vb.GL(),
                CounterType = CounterType.Real, BrokerID = vb.GK(), AuthCode = vb.Gk()
            });
            CounterList.Add(new Counter()
            {
                CounterID = 3, CounterName = vb.Gl(),
                CounterType = CounterType.Real, BrokerID = vb.GK(), AuthCode = vb.Gk()
            });

            // Counter 1 gets twelve APIs, IDs 1 to 12, with names in the order e, G, h, J, DX, DY,
            // k, M, n, P, GR, GS.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.e(), TradeIP = vb.GM(), QuoteIP = vb.GM()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.G(), TradeIP = vb.Gm(), QuoteIP = vb.Gm()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.h(), TradeIP = vb.GN(), QuoteIP = vb.GN()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.J(), TradeIP = vb.Gn(), QuoteIP = vb.Gn()
            });
            // APIs 5 and 6 use vb.DX() and vb.DY(). Like h, J, n, P, GR and GS, these two names
            // are absent from counter 2.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5, ApiName = vb.DX(), TradeIP = vb.GO(), QuoteIP = vb.GO()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6, ApiName = vb.DY(), TradeIP = vb.Go(), QuoteIP = vb.Go()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7, ApiName = vb.k(), TradeIP = vb.GP(), QuoteIP = vb.GP()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8, ApiName = vb.M(), TradeIP = vb.Gp(), QuoteIP = vb.Gp()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9, ApiName = vb.n(), TradeIP = vb.GQ(), QuoteIP = vb.GQ()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10, ApiName = vb.P(), TradeIP = vb.Gq(), QuoteIP = vb.Gq()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11, ApiName = vb.GR(), TradeIP = vb.Gr(), QuoteIP = vb.Gr()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12, ApiName = vb.GS(), TradeIP = vb.Gs(), QuoteIP = vb.Gs()
            });
            // Counter 2 carries only four APIs, IDs 1 to 4, reusing counter 1's names e, G, k and
            // M. The names k and M sit at IDs 7 and 8 on counter 1 but at 3 and 4 here, so the
            // same ApiID means a different API depending on the counter.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.e(), TradeIP = vb.GT(), QuoteIP = vb.GT()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.G(), TradeIP = vb.Gt(), QuoteIP = vb.Gt()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.k(), TradeIP = vb.GU(), QuoteIP = vb.GU()
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.M(), TradeIP = vb.Gu(), QuoteIP = vb.Gu()
            });
            // Counter 3 repeats counter 1's twelve names in the same ID order, each with its own
            // address, so a given ApiID names the same API on counters 1 and 3.
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1, ApiName = vb.e(), TradeIP = vb.GV(), QuoteIP = vb.GV()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2, ApiName = vb.G(), TradeIP = vb.Gv(), QuoteIP = vb.Gv()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3, ApiName = vb.h(), TradeIP = vb.GW(), QuoteIP = vb.GW()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4, ApiName = vb.J(), TradeIP = vb.Gw(), QuoteIP = vb.Gw()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5, ApiName = vb.DX(), TradeIP = vb.GX(), QuoteIP = vb.GX()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6, ApiName = vb.DY(), TradeIP = vb.Gx(), QuoteIP = vb.Gx()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7, ApiName = vb.k(), TradeIP = vb.GY(), QuoteIP = vb.GY()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8, ApiName = vb.M(), TradeIP = vb.Gy(), QuoteIP = vb.Gy()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9, ApiName = vb.n(), TradeIP = vb.GZ(), QuoteIP = vb.GZ()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10, ApiName = vb.P(), TradeIP = vb.Gz(), QuoteIP = vb.Gz()
            });
            // The last two APIs use vb.GR() and vb.GS(), matching IDs 11 and 12 on counter 1, with
            // addresses from vb.gA() and vb.ga().
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11, ApiName = vb.GR(), TradeIP = vb.gA(), QuoteIP = vb.gA()
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12, ApiName = vb.GS(), TradeIP = vb.ga(), QuoteIP = vb.ga()
            });
        }
    }
}
