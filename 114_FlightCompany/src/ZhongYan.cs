/*
 * Defines the smallest brokerage setup among these classes: one 新版行情 counter with AuthCode and
 * AuthFile but no BrokerID, and a single ApiInfo endpoint. Both are built with collection
 * initializers, while AppID and CompanyType are left unassigned.
 */
using System.Collections.Generic;
namespace Flight.Company
{
    public class ZhongYan : ICompany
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


        public ZhongYan()
        {
            this.CompanyID = Flight.va.vb.uo();
            this.Category = Flight.va.vb.dZ();
            this.CompanyName = Flight.va.vb.uP();

            // The list holds exactly one counter, so CounterList[0] below is the only valid index.
            // An ApiID lookup on that counter has only ApiID 1 to find.
            this.CounterList = new List<Counter>()
            {
                new Counter() { 
                    CounterID = 1, 
                    CounterName = Flight.va.vb.up(), 
                    CounterType = Flight.Base.CounterType.新版行情,
                    AuthCode = Flight.va.vb.uQ(),
                    AuthFile = Flight.va.vb.uq()
                }
            };

            // ApiName e is the same call used for endpoints in PingAn, ZbrisaRen and ZhongZhou, so
            // the name alone does not tell which brokerage an endpoint belongs to.
            this.CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo(){
                    ApiID = 1,
                    ApiName = Flight.va.vb.e(),
                    TradeIP = Flight.va.vb.uR(),
                    QuoteIP = Flight.va.vb.ur()
                }
            };

        }
    }
}
