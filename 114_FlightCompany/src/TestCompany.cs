/*
 * Describes an ICompany entry with two counters, a Security one and a Real one, built with
 * collection initializers instead of Add calls. The first counter carries AuthFile and EntrustWay
 * but no BrokerID. All eleven of its interfaces set IsFens to true and use one resource for both
 * trade and quote. The second counter has a BrokerID and an AuthCode, and three interfaces with
 * separate trade and quote resources.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// With no access modifier the class is internal, so only code in the same assembly can name
    /// it, unlike the public entries.
    /// </summary>
    class TestCompany:ICompany
    {

        private string _Category;

        private string _CompanyID;

        private string _CompanyName;

        private List<Counter> _CounterList;

        private string _AppID;

        /// <summary>
        /// The constructor does not set CompanyType or AppID, so they keep default(CompanyType) and
        /// null.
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
        public TestCompany()
        {
            CompanyID = LangResource.TestCompanyID;
            Category = LangResource.Category;
            CompanyName = LangResource.TestCompanyName;
            // A collection initializer calls Add for each element in order, so index 0 is
            // CounterID 1 and index 1 is CounterID 2. The ApiInfos assignments below rely on that
            // order.
            CounterList = new List<Counter>() 
            {   new Counter() { CounterID = 1, CounterName = LangResource.TestCounterName, CounterType = CounterType.Security, AuthCode = LangResource.TestAuthCode , AuthFile = LangResource.TestAuthFile, EntrustWay = LangResource.TestEntrustWay},
                new Counter() { CounterID = 2, CounterName = LangResource.TestCounterName2, CounterType = CounterType.Real, BrokerID = LangResource.TestBrokerId, AuthCode = LangResource.TestAuthCode2}
            };
            // IsFens is set to true on every entry of this counter and on none of the second
            // counter's entries, where it keeps its default value.
            CounterList[0].ApiInfos = new List<ApiInfo>() 
            {
                new ApiInfo() { ApiID = 1, ApiName = LangResource.Ctp, TradeIP = LangResource.TestTradeAddressCtp, QuoteIP =LangResource.TestTradeAddressCtp, IsFens=true},
                new ApiInfo() { ApiID = 2, ApiName = LangResource.Sgit, TradeIP = LangResource.TestTradeAddressSgit, QuoteIP = LangResource.TestTradeAddressSgit, IsFens=true},
                new ApiInfo() { ApiID = 3, ApiName = LangResource.Prt, TradeIP = LangResource.TestTradeAddressPrt, QuoteIP = LangResource.TestTradeAddressPrt, IsFens=true},
                new ApiInfo() { ApiID = 4, ApiName = LangResource.Man, TradeIP = LangResource.TestTradeAddressMan, QuoteIP = LangResource.TestTradeAddressMan, IsFens=true},
                new ApiInfo() { ApiID = 5, ApiName = LangResource.Rem, TradeIP = LangResource.TestTradeAddressRem, QuoteIP = LangResource.TestTradeAddressRem, IsFens=true},
                new ApiInfo() { ApiID = 6, ApiName = LangResource.QuantOS, TradeIP = LangResource.TestTradeAddressQuantOS, QuoteIP = LangResource.TestTradeAddressQuantOS, IsFens=true},
                new ApiInfo() { ApiID = 7, ApiName = LangResource.Lts, TradeIP = LangResource.TestTradeAddressLts, QuoteIP = LangResource.TestTradeAddressLts, IsFens=true},
                new ApiInfo() { ApiID = 8, ApiName = LangResource.Lwt, TradeIP = LangResource.TestTradeAddressLwt, QuoteIP = LangResource.TestTradeAddressLwt, IsFens=true},
                new ApiInfo() { ApiID = 9, ApiName = LangResource.Upc, TradeIP = LangResource.TestTradeAddressUpc, QuoteIP = LangResource.TestTradeAddressUpc, IsFens=true},
                new ApiInfo() { ApiID = 10, ApiName = LangResource.Toit, TradeIP = LangResource.TestTradeAddressToit, QuoteIP = LangResource.TestTradeAddressToit, IsFens=true},
                new ApiInfo() { ApiID = 11, ApiName = LangResource.FTdc, TradeIP = LangResource.TestTradeAddressFTdc, QuoteIP = LangResource.TestTradeAddressFTdc, IsFens=true}
            };
            // IDs restart at 1 in this counter, so ApiID 1 names Ctp in both counters, and the
            // counter and ApiID are needed together to tell entries apart. Here the trade and
            // quote resources differ, for example Ctp5 for trade and Ctp6 for quote.
            CounterList[1].ApiInfos = new List<ApiInfo>() 
            {
                new ApiInfo() { ApiID = 1, ApiName = LangResource.Ctp, TradeIP = LangResource.TestTradeAddressCtp5, QuoteIP = LangResource.TestTradeAddressCtp6},
                new ApiInfo() { ApiID = 2, ApiName = LangResource.Sgit, TradeIP = LangResource.TestTradeAddressSgit3, QuoteIP = LangResource.TestTradeAddressSgit5},
                new ApiInfo() { ApiID = 3, ApiName = LangResource.Sgool, TradeIP = LangResource.TestTradeAddressSgool, QuoteIP = LangResource.TestTradeAddressSgool2}
            };
        }
    }
}
