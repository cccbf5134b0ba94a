/*
 * Describes one ICompany entry. Field initializers fill its identity strings from LangResource,
 * and the constructor builds two counters, a Simulate one and a Real one. Each counter gets two
 * ApiInfo entries that pair an interface name with trade and quote address resources. Nothing here
 * is computed: callers read the prebuilt CounterList, and because every property has a public
 * setter they may also replace any part of it.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class AlvoTra : ICompany
    {
        private string _Category = LangResource.Category;

        private string _CompanyID = LangResource.AlvoTraCompanyID;

        private string _CompanyName = LangResource.AlvoTraCompanyName;

        private List<Counter> _CounterList;

        /// <summary>
        /// Left null here; it gets a value only when a caller assigns AppID.
        /// </summary>
        private string _AppID;

        /// <summary>
        /// Never assigned in this class, so it holds default(CompanyType) unless a caller sets
        /// CompanyType.
        /// </summary>
        private CompanyType _CompanyType;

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

        public AlvoTra()
        {

            CounterList = new List<Counter>();

            CounterList.Add(new Counter() { CounterID = 1, CounterName = LangResource.AlvoTraTs, CounterType = CounterType.Simulate, BrokerID = LangResource.AlvoTraTsBrokerID, AuthCode = LangResource.AlvoTraTsAuthCode });
            CounterList.Add(new Counter() { CounterID = 2, CounterName = LangResource.AlvoTraDl, CounterType = CounterType.Real, BrokerID = LangResource.AlvoTraDlBrokerID, AuthCode = LangResource.AlvoTraDlAuthCode });

            // The index is list position, not CounterID. [0] is the counter added first (CounterID
            // 1), so reordering the Add calls above changes which counter gets these interfaces.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.Sgit, TradeIP = LangResource.AlvoTraTsTradeAddressSgit, QuoteIP = LangResource.AlvoTraTsTradeAddressSgit });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = LangResource.Ctp, TradeIP = LangResource.AlvoTraTsTradeAddressCtp, QuoteIP = LangResource.AlvoTraTsTradeAddressCtp });


            CounterList[1].ApiInfos = new List<ApiInfo>();
            // ApiIDs here are 13 and 14 rather than restarting at 1, so no ID repeats across this
            // broker's two counters (2, 3, 13, 14).
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 13, ApiName = LangResource.Sgit, TradeIP = LangResource.AlvoTraDlTradeAddressSgit, QuoteIP = LangResource.AlvoTraDlQuoteAddressSgit });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 14, ApiName = LangResource.Ctp, TradeIP = LangResource.AlvoTraDlTradeAddressCtp, QuoteIP = LangResource.AlvoTraDlQuoteAddressCtp });
        }
        
    }
}
