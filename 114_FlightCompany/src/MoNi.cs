/*
 * Describes a simulated ICompany entry. Its identity strings and CompanyType.Moni come from field
 * initializers, which run before the constructor body. The constructor builds one Demonstration
 * counter with an auto-assign interface, and adds a second interface only when InnerUser.IsInner()
 * returns true at construction time.
 */
using Flight.Base;
using Flight.Util;
using System.Collections.Generic;

namespace Flight.Company
{
    public class MoNi : ICompany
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
        string _CompanyID = LangResource.MoNiCompanyID;
        string _CompanyName = LangResource.MoNiCompanyName;
        CompanyType _CompanyType = CompanyType.Moni;
        public MoNi()
        {
            CounterList = new List<Counter>(); 
            // No BrokerID or AuthCode is set, so those Counter properties keep their default
            // values.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = LangResource.MoNi, CounterType = CounterType.Demonstration });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = LangResource.AutoAssign, TradeIP = LangResource.MoNiTsTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            // The check runs once per construction, so an object built while IsInner() was false
            // keeps a single interface even if the result changes later. Both interfaces share the
            // same quote address resource; only the trade address differs.
            if (InnerUser.IsInner())
            {
                CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.MoNiQh, TradeIP = LangResource.MonIQhTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            }

        }
    }
}
