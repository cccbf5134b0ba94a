/*
 * Builds a fixed description of one company when constructed: three identity strings, two futures
 * counters, then a list of API entries for each counter, with every value read from a
 * LoginStr.Instance getter. The counters go into CounterList first and their ApiInfos lists are
 * filled afterwards by list index, so the Adds must stay ahead of any CounterList[0] or
 * CounterList[1] access. The result is exposed through plain get/set properties that a caller can
 * overwrite later. AppID and CompanyType are never assigned here and keep their default values.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class BrisaRen : ICompany
    {
        /// <summary>
        /// 类型
        /// </summary>
        private string category;
        /// <summary>
        /// 类型
        /// </summary>
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        /// <summary>
        /// CompanyID
        /// </summary>
        private string companyID;
        /// <summary>
        /// CompanyID
        /// </summary>
        public string CompanyID
        {
            get { return companyID; }
            set { companyID = value; }
        }

        /// <summary>
        /// CompanyName
        /// </summary>
        private string companyName;
        /// <summary>
        /// CompanyName
        /// </summary>
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        /// <summary>
        /// CounterList
        /// </summary>
        private List<Counter> counterList;
        /// <summary>
        /// CounterList
        /// </summary>
        public List<Counter> CounterList
        {
            // The getter hands out the list itself, not a copy, so a caller that adds or removes
            // counters through it changes this object's state.
            get { return counterList; }
            set { counterList = value; }
        }

        /// <summary>
        /// Backing field for AppID; nothing in the constructor writes it, so AppID reads null until
        /// a caller sets it.
        /// </summary>
        private string _appID;
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            get { return _appID; }
            set { _appID = value; }
        }
        /// <summary>
        /// 柜台类型
        /// </summary>
        private CompanyType companyType;
        /// <summary>
        /// 柜台类型
        /// </summary>
        public CompanyType CompanyType
        {
            // The constructor skips this property, so it returns default(CompanyType), the enum's
            // zero value, unless a caller assigns it.
            get { return companyType; }
            set { companyType = value; }
        }
        /// <summary>
        /// Each call reads every getter afresh and builds new Counter and ApiInfo objects, so two
        /// BrisaRen instances never share lists.
        /// </summary>
        public BrisaRen()
        {
            this.CompanyID = LoginStr.Instance.BrisaRen_CompanyID();
            this.Category = LoginStr.Instance.CommonCategory();
            this.CompanyName = LoginStr.Instance.BrisaRen_CompanyName();
            this.CounterList = new List<Counter>();
            // CounterID is 1-based while the list is 0-based: this counter, CounterID 1, is
            // CounterList[0], and the next one is CounterList[1].
            this.CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LoginStr.Instance.BrisaRen_1_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.BrisaRen_1_BrokerID(),
                AuthCode = LoginStr.Instance.BrisaRen_1_AuthCode()
            });
            this.CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LoginStr.Instance.BrisaRen_2_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.BrisaRen_2_BrokerID(),
                AuthCode = LoginStr.Instance.BrisaRen_1_AuthCode()
            });
            // Counter declares no constructor, so ApiInfos is null at this point; the list has to
            // be assigned before the first Add, or that Add throws NullReferenceException.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // Entries are added with ApiID 1 to 12 in order, so on this counter ApiInfos[i].ApiID
            // equals i + 1; for example, the CTP entry is at index 1 with ApiID 2.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.Counter_1_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_ETP_IP_MarketData()
            });
            // Each entry pairs a trade address with a market-data address, and both come from
            // getters named for counter 1 and the same API.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.Counter_1_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_CTP_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_FEMAS(),
                TradeIP = LoginStr.Instance.Counter_1_API_FEMAS_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_FEMAS_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName =  LoginStr.Instance.API_ESUNNY(),
                TradeIP = LoginStr.Instance.Counter_1_API_ESUNNY_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_ESUNNY_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LoginStr.Instance.API_SIT(),
                TradeIP = LoginStr.Instance.Counter_1_API_SIT_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_SIT_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName =  LoginStr.Instance.API_HUNDSUM(),
                TradeIP = LoginStr.Instance.Counter_1_API_HUNDSUM_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_HUNDSUM_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LoginStr.Instance.API_KSGOLD(),
                TradeIP = LoginStr.Instance.Counter_1_API_KSGOLD_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_KSGOLD_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LoginStr.Instance.API_LTS(),
                TradeIP = LoginStr.Instance.Counter_1_API_LTS_IP_Trade(),
                QuoteIP =LoginStr.Instance.Counter_1_API_LTS_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName =LoginStr.Instance.API_QDP(),
                TradeIP = LoginStr.Instance.Counter_1_API_QDP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_QDP_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LoginStr.Instance.API_XSPEED(),
                TradeIP = LoginStr.Instance.Counter_1_API_XSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_XSPEED_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LoginStr.Instance.API_MSTAR(),
                TradeIP = LoginStr.Instance.Counter_1_API_MSTAR_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_MSTAR_IP_MarketData()

            });
            // Twelfth and last entry; counter 1's ApiInfos.Count is 12 after this Add.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LoginStr.Instance.API_MINI(),
                TradeIP = LoginStr.Instance.Counter_1_API_MINI_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_MINI_IP_MarketData()

            });
            // Counter 2 gets its own list whose ApiIDs restart at 1, so an ApiID identifies an
            // entry only together with its counter.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.Counter_2_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ETP_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.Counter_2_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_CTP_IP_MarketData()
            });
            // ApiID 3 here is KSGOLD, while ApiID 3 on counter 1 is FEMAS, so a lookup must select
            // the counter before matching the ApiID.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_KSGOLD(),
                TradeIP = LoginStr.Instance.Counter_2_API_KSGOLD_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_KSGOLD_IP_MarketData()
            });
            // Fourth and last entry: counter 2 ends with ApiIDs 1 to 4, and ApiInfos[i].ApiID
            // equals i + 1.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName =LoginStr.Instance.API_LTS(),
                TradeIP = LoginStr.Instance.Counter_2_API_LTS_IP_Trade(),
                QuoteIP =LoginStr.Instance.Counter_2_API_LTS_IP_MarketData()
            });
            
     
        }
    }
}
