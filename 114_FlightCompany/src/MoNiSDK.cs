/*
 * Describes another CompanyType.Moni entry. Its company name reuses LangResource.MoNi, and its
 * single counter has CounterType.Moni instead of Demonstration. Its interfaces read their own
 * trade resources, MoNiSdkTradeAddress and MoNiQqTradeAddress, together with the quote resource
 * shared by the other Moni-type entries.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class MoNiSDK : ICompany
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
        string _CompanyID = LangResource.MoniSdkCompanyId;
        string _CompanyName =LangResource.MoNi;
        CompanyType _CompanyType = CompanyType.Moni;

        public MoNiSDK()
        {
            CounterList = new List<Counter>();
            // IsInner() picks the counter name here and is called again below to decide on the
            // second interface, so each call is a separate evaluation. For a non-inner user the
            // counter is named LangResource.MoNi, the same as the company.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = Util.InnerUser.IsInner() ? LangResource.MoNiSDk : LangResource.MoNi, CounterType = CounterType.Moni });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = LangResource.AutoAssign, TradeIP = LangResource.MoNiSdkTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            if (Util.InnerUser.IsInner())
            {
                // The trade resource here is MoNiQqTradeAddress, not the MonIQhTradeAddress used
                // by MoNi and MoNiContest.
                CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.MoNiQh, TradeIP = LangResource.MoNiQqTradeAddress, QuoteIP = LangResource.MoniTsQuoteAddress });
            }
        }
    }
}
