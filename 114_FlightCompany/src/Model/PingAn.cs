/*
 * Describes one brokerage as an ICompany. The constructor fills the identity strings from
 * Flight.va.vb calls, then builds a single counter with four ApiInfo endpoints, each with its own
 * trade and quote address calls.
 */
using System.Collections.Generic;

namespace Flight.Company.Model
{
    public class PingAn : ICompany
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

        /// <summary>
        /// Unlike the other backing fields, appID is filled by a field initializer. That runs
        /// before the constructor body, so AppID already holds a value when the constructor starts,
        /// and a caller can still overwrite it.
        /// </summary>
        private string appID = Flight.va.vb.Vm();
        public string AppID
        {
            get { return appID; }
            set { appID = value; }
        }

        /// <summary>
        /// The constructor never assigns this, so CompanyType keeps its type's default until a
        /// caller sets it.
        /// </summary>
        private CompanyType companyType;

        public CompanyType CompanyType
        {
            get { return companyType; }
            set { companyType = value; }
        }

        public PingAn()
        {
            this.CompanyID = Flight.va.vb.VN();
            this.Category = Flight.va.vb.Vn();
            this.CompanyName = Flight.va.vb.VO();

            this.CounterList = new List<Counter>()
            {
               new Counter() { 
                   CounterID = 1, 
                   CounterName = Flight.va.vb.Vo(), 
                   CounterType = Flight.Base.CounterType.强制, 
                   BrokerID = Flight.va.vb.VP(), 
                   AuthCode = Flight.va.vb.Vp() 
               }
            };
            // Index 0 is valid only because the list just above was built with exactly one
            // counter. The ApiIDs run 1 to 4 in list order.
            this.CounterList[0].ApiInfos = new List<ApiInfo>()
            {
               new ApiInfo(){ ApiID = 1, ApiName = Flight.va.vb.e(), TradeIP = Flight.va.vb.VQ(), QuoteIP = Flight.va.vb.Vq()},
               new ApiInfo(){ ApiID = 2, ApiName = Flight.va.vb.G(), TradeIP = Flight.va.vb.VR(), QuoteIP = Flight.va.vb.Vr()},
               new ApiInfo(){ ApiID = 3, ApiName = Flight.va.vb.k(), TradeIP = Flight.va.vb.VS(), QuoteIP = Flight.va.vb.Vs()},
               new ApiInfo(){ ApiID = 4, ApiName = Flight.va.vb.M(), TradeIP = Flight.va.vb.VT(), QuoteIP = Flight.va.vb.Vt()}
            };
        }
    }
}
