/*
 * Builds an ICompany that comes preloaded with one fixed configuration. The constructor fills in
 * the ID, category and name, then adds a single counter carrying four API entries, each with a
 * trade address and a quote address. Every property is a plain get/set over its backing field, so
 * callers can replace any value after construction. The constructor never sets AppID or
 * CompanyType, so they keep their defaults: null and the enum's zero value.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    class PresetCompany : ICompany
    {
        string category;
        public string Category { get => category; set => category = value; }

        string company_id;
        public string CompanyID { get => company_id; set => company_id = value; }

        string company_name;
        public string CompanyName { get => company_name; set => company_name = value; }

        List<Counter> counter_list;
        public List<Counter> CounterList { get => counter_list; set => counter_list = value; }

        string app_id;
        public string AppID { get => app_id; set => app_id = value; }

        CompanyType type;
        public CompanyType CompanyType { get => type; set => type = value; }

        public PresetCompany()
        {
            CompanyID = va.vb.VU();
            Category = va.vb.dZ();
            CompanyName = va.vb.Vu();
            // The list must exist before the Add below, or that call throws a
            // NullReferenceException.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = va.vb.VV(),
                CounterType = Base.CounterType.HS,
                BrokerID = va.vb.Vv(),
                AuthCode = va.vb.VW()
            });
            // Index 0 is the counter just added, since the new list holds only that one entry;
            // this line must run after that Add.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = va.vb.e(),
                TradeIP = va.vb.Vw(),
                QuoteIP = va.vb.VX()
            });
            // ApiIDs run 1 to 4 in the order the entries are added.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = va.vb.G(),
                TradeIP = va.vb.Vx(),
                QuoteIP = va.vb.VY()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = va.vb.k(),
                TradeIP = va.vb.Vy(),
                QuoteIP = va.vb.VZ()
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = va.vb.M(),
                TradeIP = va.vb.Vz(),
                QuoteIP = va.vb.vA()
            });
        }
    }
}
