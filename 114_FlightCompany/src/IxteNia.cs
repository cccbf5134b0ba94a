/*
 * Describes one ICompany entry with a single Real counter that offers ten interfaces, each an
 * ApiInfo with its own trade and quote address resources. The identity strings are not set by
 * field initializers; the constructor assigns them through the property setters. It then builds
 * the counter and attaches its interface list last. The result is plain data: callers read
 * CounterList and may overwrite any property.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class IxteNia : ICompany
    {

        /// <summary>
        /// These backing fields start null and get values only when the constructor runs the
        /// setters below.
        /// </summary>
        private string _Category;

        private string _CompanyID;

        private string _CompanyName;

        private List<Counter> _CounterList;

        private string _AppID;

        /// <summary>
        /// The constructor does not set CompanyType, so it stays default(CompanyType); AppID
        /// likewise stays null until a caller assigns it.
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

        public IxteNia()
        {
            CompanyID = LangResource.IxteNiaCompanyID;
            Category = LangResource.Category;
            CompanyName = LangResource.IxteNiaCompanyName;
            CounterList = new List<Counter>();

            // This is the only counter, so CounterList[0] below always refers to it. Its BrokerID
            // and AuthCode come from resources named after the broker rather than after the
            // counter.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = LangResource.IxteNiaTs, CounterType = CounterType.Real, BrokerID = LangResource.IxteNiaBrokerID, AuthCode = LangResource.IxteNiaAuthCode });

            // ApiInfos is given a new list here before any Add, because the Add calls below write
            // into it.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // ApiIDs run from 1 to 10 in list order. Unlike PelleBex, this list includes Rem and
            // Upc, and Rem shifts the IDs of the interfaces after Com. For example, Prt is 6 here
            // but 5 in PelleBex, so an ApiID identifies an interface only within one broker.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = LangResource.Ctp, TradeIP = LangResource.IxteNiaTsTradeAddress, QuoteIP = LangResource.IxteNiaTsQuoteAddress });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = LangResource.Sgit, TradeIP = LangResource.IxteNiaTsTradeAddressSgit, QuoteIP = LangResource.IxteNiaTsQuoteAddressSgit });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = LangResource.Lts, TradeIP = LangResource.IxteNiaTsTradeAddressLts, QuoteIP = LangResource.IxteNiaTsQuoteAddressLts });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = LangResource.Com, TradeIP = LangResource.IxteNiaTsTradeAddressCom, QuoteIP = LangResource.IxteNiaTsQuoteAddressCom });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = LangResource.Rem, TradeIP = LangResource.IxteNiaTsTradeAddressRem, QuoteIP = LangResource.IxteNiaTsQuoteAddressRem });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = LangResource.Prt, TradeIP = LangResource.IxteNiaTsTradeAddressPrt, QuoteIP = LangResource.IxteNiaTsQuoteAddressPrt });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = LangResource.QuantOS, TradeIP = LangResource.IxteNiaTsTradeAddressQuantOS, QuoteIP = LangResource.IxteNiaTsQuoteAddressQuantOS });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = LangResource.Lwt, TradeIP = LangResource.IxteNiaTsTradeAddressLwt, QuoteIP = LangResource.IxteNiaTsQuoteAddressLwt });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 9, ApiName = LangResource.FTdc, TradeIP = LangResource.IxteNiaTsTradeAddressFTdc, QuoteIP = LangResource.IxteNiaTsQuoteAddressFTdc });
            // Each entry pairs a Trade and a Quote resource with the same suffix, for example
            // TradeAddressUpc and QuoteAddressUpc, so the two connections of one interface can use
            // different addresses.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 10, ApiName = LangResource.Upc, TradeIP = LangResource.IxteNiaTsTradeAddressUpc, QuoteIP = LangResource.IxteNiaTsQuoteAddressUpc });

        }
    }

}
