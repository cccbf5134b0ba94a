/*
 * Builds an entry with the same shape as MoNi, with its own company ID, company name and counter
 * name resources. CompanyType.Moni is set by a field initializer, and there is one Demonstration
 * counter. Its first interface reads the same trade and quote resources as MoNi's first interface,
 * so both entries point at the same addresses.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class MoNiContest : ICompany
    {
        private List<Counter> _CounterList;

        private string _AppID;

        public string Category
        {
            get { return this._Category; }

            set { this._Category = value; }
        }

        public string CompanyID
        {
            get { return _CompanyID; }

            set { _CompanyID = value; }
        }

        public string CompanyName
        {
            get { return _CompanyName; }

            set { _CompanyName = value; }
        }

        public List<Counter> CounterList
        {
            get { return _CounterList; }

            set { _CounterList = value; }
        }

        public string AppID
        {
            get { return _AppID; }
            set { _AppID = value; }
        }

        public CompanyType CompanyType
        {
            get { return _CompanyType; }

            set { _CompanyType = value; }
        }
        string _Category = LangResource.Category;
        string _CompanyID = LangResource.MoNiContestCompanyID;
        string _CompanyName = LangResource.MoniContestCompanyName;
        CompanyType _CompanyType = CompanyType.Moni;
        public MoNiContest()
        {
            CounterList = new List<Counter>();
            // As in MoNi, the counter carries no BrokerID or AuthCode, which keep their defaults.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = LangResource.MoNiContestCounterName, CounterType = CounterType.Demonstration });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = LangResource.AutoAssign, TradeIP = LangResource.MoNiTsTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            // Util is found by searching the enclosing namespaces, so no using directive is needed
            // for it. The extra interface is added only when IsInner() is true while this
            // constructor runs.
            if (Util.InnerUser.IsInner())
            {
                CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.MoNiQh, TradeIP = LangResource.MonIQhTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            }
        }
    }
}
