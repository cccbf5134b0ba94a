/*
 * Configures one brokerage with a single 强制 counter, identified by BrokerID and AuthCode, that
 * offers six ApiInfo endpoints with separate trade and quote address calls. Everything is set in
 * the constructor, and AppID and CompanyType keep their defaults.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    public class ZhongZhou : ICompany
    {
        private string category;
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        private string companyID;
        public string CompanyID
        {
            get { return companyID; }
            set { companyID = value; }
        }

        private string companyName;
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        private List<Counter> counterList;
        public List<Counter> CounterList
        {
            get { return counterList; }
            set { counterList = value; }
        }

        private string appID;
        public string AppID
        {
            get { return appID; }
            set { appID = value; }
        }

        private CompanyType companyType;

        public CompanyType CompanyType
        {
            get { return companyType; }
            set { companyType = value; }
        }


        public ZhongZhou()
        {
            // The setters only store values, so assigning Category and CompanyName before
            // CompanyID, in a different order from the other classes, changes nothing.
            this.Category = Flight.va.vb.dZ();
            this.CompanyName = Flight.va.vb.VE();
            this.CompanyID = Flight.va.vb.Ve();

            this.CounterList = new List<Counter>()
            {
               new Counter() { 
                   CounterID = 1, 
                   CounterName = Flight.va.vb.VF(), 
                   CounterType = Flight.Base.CounterType.强制, 
                   BrokerID = Flight.va.vb.Vf(), 
                   AuthCode = Flight.va.vb.VG() 
               }
            };
            // Index 0 exists because the list above was created with one counter. The six
            // endpoints reuse ApiName calls e, G, h, k, M and n. PingAn uses e, G, k and M with
            // ApiIDs 1 to 4, so k is ApiID 4 here but ApiID 3 there.
            this.CounterList[0].ApiInfos = new List<ApiInfo>()
            {
               new ApiInfo(){ ApiID = 1, ApiName = Flight.va.vb.e(), TradeIP = Flight.va.vb.Vg(), QuoteIP = Flight.va.vb.VH()},
               new ApiInfo(){ ApiID = 2, ApiName = Flight.va.vb.G(), TradeIP = Flight.va.vb.Vh(), QuoteIP = Flight.va.vb.VI()},
               new ApiInfo(){ ApiID = 3, ApiName = Flight.va.vb.h(), TradeIP = Flight.va.vb.Vi(), QuoteIP = Flight.va.vb.VJ()},
               new ApiInfo(){ ApiID = 4, ApiName = Flight.va.vb.k(), TradeIP = Flight.va.vb.Vj(), QuoteIP = Flight.va.vb.VK()},
               new ApiInfo(){ ApiID = 5, ApiName = Flight.va.vb.M(), TradeIP = Flight.va.vb.Vk(), QuoteIP = Flight.va.vb.VL()},
               new ApiInfo(){ ApiID = 6, ApiName = Flight.va.vb.n(), TradeIP = Flight.va.vb.Vl(), QuoteIP = Flight.va.vb.VM()}
            };
        }
    }
}
