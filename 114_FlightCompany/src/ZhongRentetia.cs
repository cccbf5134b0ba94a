/*
 * Sets up one brokerage with two counters. The first is a 强制 counter identified by BrokerID and
 * AuthCode. The second is a 新版行情 counter with AuthCode, AuthFile and a CounterEx extension holding
 * SafeMode, Password and IsQuoteNeedSafeMode. After both counters are added, the constructor
 * attaches ten ApiInfo entries to index 0 and one to index 1, each with separate trade and quote
 * address calls. AppID and CompanyType are never assigned, so they keep their defaults.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    public class ZhongRentetia : ICompany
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


        public ZhongRentetia()
        {
            this.CompanyID = Flight.va.vb.Uh();
            // This is the same dZ category used by RentaDex, ZhongYan, ZbrisaRen and
            // ZhongZhou.
            this.Category = Flight.va.vb.dZ();
            this.CompanyName = Flight.va.vb.UI();

            this.CounterList = new List<Counter>();
            this.CounterList.Add(
             new Counter()
             {
                 CounterID = 1,
                 CounterName = Flight.va.vb.Ui(),
                 CounterType = Flight.Base.CounterType.强制,
                 BrokerID = Flight.va.vb.UJ(),
                 AuthCode = Flight.va.vb.Uj(),
             });
            // CounterID jumps from 1 to 3, so list position and CounterID differ: CounterList[1]
            // is CounterID 3. A lookup that used CounterID minus one as the index would ask for
            // index 2 of this two-item list and go out of range.
            this.CounterList.Add(
                new Counter()
                {
                    CounterID = 3,
                    CounterName = Flight.va.vb.UK(),
                    CounterType = Flight.Base.CounterType.新版行情,
                    AuthCode = Flight.va.vb.Uk(),
                    AuthFile = Flight.va.vb.UL(),
                    Extension = new CounterEx()
                    {
                        SafeMode = Flight.va.vb.hq(),
                        Password = Flight.va.vb.Ul(),
                        IsQuoteNeedSafeMode = true
                    }
                });

            // Index 0 means CounterID 1 only because that counter was added first. Reordering the
            // Add calls above would attach these ten endpoints to the other counter.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 1,
                    ApiName = Flight.va.vb.aR(),
                    TradeIP = Flight.va.vb.UM(),
                    QuoteIP =Flight.va.vb.Um()
                });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = Flight.va.vb.aS(),
                TradeIP = Flight.va.vb.UN(),
                QuoteIP = Flight.va.vb.Un()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = Flight.va.vb.aX(),
                TradeIP = Flight.va.vb.UO(),
                QuoteIP = Flight.va.vb.Uo()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = Flight.va.vb.aY(),
                TradeIP = Flight.va.vb.UP(),
                QuoteIP = Flight.va.vb.Up()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = Flight.va.vb.DB(),
                TradeIP = Flight.va.vb.UQ(),
                QuoteIP = Flight.va.vb.Uq()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = Flight.va.vb.DC(),
                TradeIP = Flight.va.vb.UR(),
                QuoteIP = Flight.va.vb.Ur()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = Flight.va.vb.BR(),
                TradeIP = Flight.va.vb.US(),
                QuoteIP = Flight.va.vb.Us()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = Flight.va.vb.BS(),
                TradeIP = Flight.va.vb.UT(),
                QuoteIP = Flight.va.vb.Ut()
            });

            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = Flight.va.vb.UU(),
                TradeIP = Flight.va.vb.Uu(),
                QuoteIP = Flight.va.vb.UV()
            });

            // ApiIDs 1 to 10 are added in order, so on this counter ApiID equals list index plus
            // one. For example, ApiID 10 sits at index 9.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = Flight.va.vb.Uv(),
                TradeIP = Flight.va.vb.UW(),
                QuoteIP = Flight.va.vb.Uw()
            });




            // Index 1 is the counter with CounterID 3, so this single endpoint, ApiID 1, belongs
            // to the 新版行情 counter whose Extension sets IsQuoteNeedSafeMode.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = Flight.va.vb.UX(),
                TradeIP = Flight.va.vb.Ux(),
                QuoteIP = Flight.va.vb.UY()
            });

        }
    }
}
