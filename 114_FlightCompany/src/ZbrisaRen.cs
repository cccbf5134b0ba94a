/*
 * Describes one brokerage with two counters of different CounterType. The first counter carries
 * AuthCode, AuthFile and EntrustWay but no BrokerID, and the second carries BrokerID and AuthCode.
 * After both counters are in the list, the constructor attaches eight ApiInfo entries to index 0
 * and four to index 1. Each entry on the first counter uses one call for both TradeIP and QuoteIP
 * and sets IsFens, while the second counter's entries take separate trade and quote address calls.
 * AppID and CompanyType are left unassigned.
 */
using System.Collections.Generic;


namespace Flight.Company
{
    public class ZbrisaRen : ICompany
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

        public ZbrisaRen()
        {
            this.CompanyID = Flight.va.vb.uS();
            this.Category = Flight.va.vb.dZ();
            this.CompanyName = Flight.va.vb.us();

            this.CounterList = new List<Counter>();
            // No BrokerID is assigned on this counter, so BrokerID stays at Counter's default
            // here, unlike on the second counter.
            this.CounterList.Add(
             new Counter()
             {
                 CounterID = 1,
                 CounterName = Flight.va.vb.uT(),
                 CounterType = Flight.Base.CounterType.新版行情,
                 AuthCode = Flight.va.vb.ut(),
                 AuthFile = Flight.va.vb.uU(),
                 EntrustWay = Flight.va.vb.Cu()
             });
            // This counter gets a BrokerID from uV and no AuthFile or EntrustWay. That matches
            // every 强制 counter in these classes, all of which set BrokerID, while the 新版行情
            // counters set AuthFile instead.
            this.CounterList.Add(
                new Counter()
                {
                    CounterID = 2,
                    CounterName = Flight.va.vb.uu(),
                    CounterType = Flight.Base.CounterType.强制,
                    BrokerID = Flight.va.vb.uV(),
                    AuthCode = Flight.va.vb.uv()
                });

            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // TradeIP and QuoteIP both call uW, so trade and quote point to the same address. The
            // other seven entries on this counter follow the same pattern, each with its own
            // single call.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = Flight.va.vb.k(),
                TradeIP = Flight.va.vb.uW(),
                QuoteIP = Flight.va.vb.uW(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = Flight.va.vb.M(),
                TradeIP = Flight.va.vb.uw(),
                QuoteIP = Flight.va.vb.uw(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = Flight.va.vb.n(),
                TradeIP = Flight.va.vb.uX(),
                QuoteIP = Flight.va.vb.uX(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = Flight.va.vb.P(),
                TradeIP = Flight.va.vb.ux(),
                QuoteIP = Flight.va.vb.ux(),
                IsFens = true
            });

            // Names and IDs do not line up across the two counters. e is ApiID 5 here but ApiID 3
            // on the second counter, and G is 6 here but 4 there, while k and M are 1 and 2 on
            // both.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = Flight.va.vb.e(),
                TradeIP = Flight.va.vb.uY(),
                QuoteIP = Flight.va.vb.uY(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = Flight.va.vb.G(),
                TradeIP = Flight.va.vb.uy(),
                QuoteIP = Flight.va.vb.uy(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = Flight.va.vb.h(),
                TradeIP = Flight.va.vb.uZ(),
                QuoteIP = Flight.va.vb.uZ(),
                IsFens = true
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = Flight.va.vb.J(),
                TradeIP = Flight.va.vb.uz(),
                QuoteIP = Flight.va.vb.uz(),
                IsFens = true
            });

            // The second counter's ApiIDs restart at 1, and its entries leave IsFens unset, so it
            // keeps ApiInfo's default. Trade and quote addresses come from different calls, such
            // as VA and Va for ApiID 1.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = Flight.va.vb.k(),
                TradeIP = Flight.va.vb.VA(),
                QuoteIP = Flight.va.vb.Va()
            });

            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = Flight.va.vb.M(),
                TradeIP = Flight.va.vb.VB(),
                QuoteIP = Flight.va.vb.Vb()
            });

            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = Flight.va.vb.e(),
                TradeIP = Flight.va.vb.VC(),
                QuoteIP = Flight.va.vb.Vc()
            });

            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = Flight.va.vb.G(),
                TradeIP = Flight.va.vb.VD(),
                QuoteIP = Flight.va.vb.Vd()
            });
        }
    }
}
