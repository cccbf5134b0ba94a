/*
 * Builds the configuration of one brokerage: identity strings, then two counters that take
 * BrokerID and AuthCode from the same calls, each with its own list of ApiInfo endpoints. The
 * counters are created first and their ApiInfos are attached afterwards by list index. Index 0 is
 * CounterID 1 with nine endpoints, and index 1 is CounterID 2 with two. Every property is a plain
 * field wrapper with no checks. AppID and CompanyType are never set here, so they keep their
 * defaults.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    public class RentaDex : ICompany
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

        /// <summary>
        /// The list is exposed by reference, and the setter accepts any value, including null.
        /// Replacing it detaches the company from the counters and ApiInfos built in the
        /// constructor.
        /// </summary>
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


        public RentaDex()
        {
            this.CompanyID = Flight.va.vb.Uy();
            // This category value is the same dZ value shared with ZhongRentetia and the other Zhong
            // brokerages.
            this.Category = Flight.va.vb.dZ();
            this.CompanyName = Flight.va.vb.UZ();

            this.CounterList = new List<Counter>();
            // Both counters take BrokerID from uA and AuthCode from ua. Of the values set here,
            // they differ only in CounterID and CounterName.
            this.CounterList.Add(
             new Counter()
             {
                 CounterID = 1,
                 CounterName = Flight.va.vb.Uz(),
                 CounterType = Flight.Base.CounterType.强制,
                 BrokerID = Flight.va.vb.uA(),
                 AuthCode = Flight.va.vb.ua(),
             });
            this.CounterList.Add(
                new Counter()
                {
                    CounterID = 2,
                    CounterName = Flight.va.vb.uB(),
                    CounterType = Flight.Base.CounterType.强制,
                    BrokerID = Flight.va.vb.uA(),
                    AuthCode = Flight.va.vb.ua()
                });

            // ApiInfos is attached only after both counters are in the list, so these indexes must
            // follow the Add order above: index 0 is the counter with CounterID 1.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = Flight.va.vb.ub(),
                TradeIP = Flight.va.vb.uC(),
                QuoteIP = Flight.va.vb.uc()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = Flight.va.vb.uD(),
                TradeIP = Flight.va.vb.ud(),
                QuoteIP = Flight.va.vb.uE()
            });

            // ApiNames BR, BS, aR and aS also label ZhongRentetia's servers under different ApiIDs, so
            // a name alone identifies neither the brokerage nor the address.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = Flight.va.vb.BR(),
                TradeIP = Flight.va.vb.ue(),
                QuoteIP = Flight.va.vb.uF()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = Flight.va.vb.BS(),
                TradeIP = Flight.va.vb.uf(),
                QuoteIP = Flight.va.vb.uG()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = Flight.va.vb.aR(),
                TradeIP = Flight.va.vb.ug(),
                QuoteIP = Flight.va.vb.uH()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = Flight.va.vb.aS(),
                TradeIP = Flight.va.vb.uh(),
                QuoteIP = Flight.va.vb.uI()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = Flight.va.vb.aT(),
                TradeIP = Flight.va.vb.ui(),
                QuoteIP = Flight.va.vb.uJ()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = Flight.va.vb.uj(),
                TradeIP = Flight.va.vb.uK(),
                QuoteIP = Flight.va.vb.uk()
            });

            // ApiIDs 1 through 9 are added in ascending order, so on this counter each ApiID
            // equals its list index plus one. For example, ApiID 9 sits at index 8.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = Flight.va.vb.Jm(),
                TradeIP = Flight.va.vb.uL(),
                QuoteIP = Flight.va.vb.ul()
            });

            // ApiIDs restart at 1 on this counter, so an ApiID identifies an endpoint only
            // together with its counter. For example, ApiID 2 means the uD entry under counter 0
            // but the bK entry here.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = Flight.va.vb.bJ(),
                TradeIP = Flight.va.vb.uM(),
                QuoteIP = Flight.va.vb.um()
            });

            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = Flight.va.vb.bK(),
                TradeIP = Flight.va.vb.uN(),
                QuoteIP = Flight.va.vb.un()
            });

        }
    }
}
