/*
 * Describes one ICompany entry with three counters, one Real and two Simulate, each with two
 * interfaces. The counters are created in a collection initializer, and their ApiInfos are
 * assigned by list index. Element order therefore ties CounterID 1, 2 and 3 to indexes 0, 1 and 2.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class WelriVel : ICompany
    {
        private string _Category;

        private string _CompanyID;

        private string _CompanyName;

        private List<Counter> _CounterList;

        private string _AppID;

        /// <summary>
        /// CompanyType and AppID are never assigned here and remain default(CompanyType) and null
        /// until set from outside.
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

        public WelriVel()
        {
            CompanyID = LangResource.WelriVelCompanyID;
            Category =  LangResource.Category;
            CompanyName = LangResource.WelriVelCompanyName;
            CounterList = new List<Counter>() 
            {   
                new Counter() { CounterID =1, CounterName=LangResource.WelriVelTs, CounterType=CounterType.Real, BrokerID=LangResource.WelriVelTsBrokerId, AuthCode=LangResource.WelriVelTsAuthCode },
                new Counter() { CounterID =2, CounterName=LangResource.WelriVelDl, CounterType=CounterType.Simulate, BrokerID=LangResource.WelriVelDlBrokerId, AuthCode=LangResource.WelriVelDlAuthCode },
                new Counter() { CounterID =3, CounterName=LangResource.WelriVelDlHk, CounterType=CounterType.Simulate, BrokerID=LangResource.WelriVelDlBrokerId, AuthCode=LangResource.WelriVelDlAuthCode }
            };

            // Only this counter reads separate Trade and Quote resources; counters 2 and 3 use
            // their trade resource for both TradeIP and QuoteIP.
            CounterList[0].ApiInfos = new List<ApiInfo>() 
            { 
                new ApiInfo() { ApiID = 1, ApiName = LangResource.Ctp, TradeIP = LangResource.WelriVelTsTICTradeAddress, QuoteIP = LangResource.WelriVelTsTICQuoteAddress },
                new ApiInfo() { ApiID = 2, ApiName = LangResource.Lts, TradeIP = LangResource.WelriVelTsLTSTradeAddress, QuoteIP = LangResource.WelriVelTsLTSQuoteAddress }
            };
            // IDs restart at 1 in each counter, and the order differs: ApiID 1 is Ctp in counter 1
            // but Sgit in counters 2 and 3, so a lookup needs the counter as well as the ApiID.
            CounterList[1].ApiInfos = new List<ApiInfo>() 
            { 
                new ApiInfo() { ApiID = 1, ApiName = LangResource.Sgit, TradeIP = LangResource.WelriVelDlSgitTradeAddress, QuoteIP = LangResource.WelriVelDlSgitTradeAddress },
                new ApiInfo() { ApiID = 2, ApiName = LangResource.Ctp, TradeIP = LangResource.WelriVelDlCtpTradeAddress, QuoteIP = LangResource.WelriVelDlCtpTradeAddress }
            };
            // Same interfaces and IDs as counter 2; only the address resources change to their Hk
            // versions.
            CounterList[2].ApiInfos = new List<ApiInfo>() 
            { 
                new ApiInfo() { ApiID = 1, ApiName = LangResource.Sgit, TradeIP = LangResource.WelriVelDlSgitTradeAddressHk, QuoteIP = LangResource.WelriVelDlSgitTradeAddressHk },
                new ApiInfo() { ApiID = 2, ApiName = LangResource.Ctp, TradeIP = LangResource.WelriVelDlCtpTradeAddressHk, QuoteIP = LangResource.WelriVelDlCtpTradeAddressHk }
            };
        }
    }
}
