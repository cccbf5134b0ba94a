/*
 * Describes one ICompany entry with two Real counters. The first offers eight interfaces with
 * addresses from PelleBex-prefixed resources; the second offers two interfaces from shared
 * resources. The constructor sets the identity strings through the property setters, adds both
 * counters, and then fills each counter's ApiInfos by list index, so the Add order decides which
 * counter receives which interfaces. Callers get plain data that they may read or overwrite.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class PelleBex : ICompany
    {

        private string _Category;

        private string _CompanyID;

        private string _CompanyName;

        private List<Counter> _CounterList;

        private string _AppID;

        /// <summary>
        /// CompanyType and AppID are never assigned here, so they hold default(CompanyType) and
        /// null until a caller sets them.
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

        public PelleBex()
        {
            CompanyID = LangResource.PelleBexCompanyID;
            Category = LangResource.Category;
            CompanyName = LangResource.PelleBexCompanyName;
            CounterList = new List<Counter>();

            CounterList.Add(new Counter() { CounterID = 1, CounterName = LangResource.PelleBexTs, CounterType = CounterType.Real, BrokerID = LangResource.PelleBexBrokerID, AuthCode = LangResource.PelleBexAuthCode });
            // Both counters read the same BrokerID and AuthCode resources and differ only in name
            // and interfaces, so changing either resource affects both counters.
            CounterList.Add(new Counter() { CounterID = 2, CounterName = LangResource.PelleBexDL, CounterType = CounterType.Real, BrokerID = LangResource.PelleBexBrokerID, AuthCode = LangResource.PelleBexAuthCode });

            // Index 0 is the counter added first (CounterID 1), and index 1 below is CounterID 2.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Every entry reads a Trade and a Quote resource with matching suffixes, so each
            // interface can use separate addresses for trading and for quotes.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = LangResource.Ctp, TradeIP = LangResource.PelleBexTsTradeAddress, QuoteIP = LangResource.PelleBexTsQuoteAddress });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.Sgit, TradeIP = LangResource.PelleBexTsTradeAddressSgit, QuoteIP = LangResource.PelleBexTsQuoteAddressSgit });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = LangResource.Lts, TradeIP = LangResource.PelleBexTsTradeAddressLts, QuoteIP = LangResource.PelleBexTsQuoteAddressLts });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = LangResource.Com, TradeIP = LangResource.PelleBexTsTradeAddressCom, QuoteIP = LangResource.PelleBexTsQuoteAddressCom });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = LangResource.Prt, TradeIP = LangResource.PelleBexTsTradeAddressPrt, QuoteIP = LangResource.PelleBexTsQuoteAddressPrt });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = LangResource.QuantOS, TradeIP = LangResource.PelleBexTsTradeAddressQuantOS, QuoteIP = LangResource.PelleBexTsQuoteAddressQuantOS });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = LangResource.Lwt, TradeIP = LangResource.PelleBexTsTradeAddressLwt, QuoteIP = LangResource.PelleBexTsQuoteAddressLwt });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = LangResource.FTdc, TradeIP = LangResource.PelleBexTsTradeAddressFTdc, QuoteIP = LangResource.PelleBexTsQuoteAddressFTdc });


            // ApiIDs continue from the first counter (9 and 10 after 1 to 8), so no two interfaces
            // of this broker share an ID. These addresses come from shared resource names without
            // the PelleBex prefix.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // TestCompany also lists Sgool under its second counter, but there it has ApiID 3 and
            // its own address resources.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 9, ApiName = LangResource.Sgool, TradeIP = LangResource.Sgool_IP, QuoteIP = LangResource.Sgool_QuoteIP });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 10, ApiName = LangResource.DLight, TradeIP = LangResource.DLight_IP, QuoteIP = LangResource.DLight_QuoteIP });
        }
    }
}
