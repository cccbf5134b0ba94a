/*
 * Constructs the company in one pass. It sets the Category, name and ID strings, adds two counters
 * with single-line initialisers, and then adds ten API entries for counter 1 and four for counter
 * 2, all read from LoginStr.Instance getters. Unlike the other company classes here, ApiIDs run on
 * across counters, 1 to 10 on the first and 11 to 14 on the second, so within this company each
 * ApiID belongs to exactly one entry. The ApiInfos blocks reach the counters by list index and
 * must stay after the two Adds. AppID and CompanyType are not assigned.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// Preset firm with two futures counters that share one broker ID and one authorisation code.
    /// Every address comes from VelsaTo-prefixed entries of the shared text source.
    /// </summary>
    public class VelsaTo : ICompany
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
            // Returns the list instance built by the constructor, not a copy; changes made through
            // it are seen by every holder of this object.
            get { return counterList; }
            set { counterList = value; }
        }

        private string _appID;
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            // No step of the constructor writes _appID, so this returns null until a caller sets
            // AppID.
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
            // Returns default(CompanyType) unless assigned, since construction leaves it
            // untouched.
            get { return companyType; }
            set { companyType = value; }
        }
        /// <summary>
        /// Each call builds new Counter and ApiInfo objects from fresh getter calls, so separate
        /// VelsaTo instances never share lists.
        /// </summary>
        public VelsaTo()
        {
            this.Category = LoginStr.Instance.CommonCategory();
            this.CompanyName = LoginStr.Instance.VelsaTo_CompanyName();
            this.CompanyID = LoginStr.Instance.VelsaTo_CompanyID();
          
            this.CounterList = new List<Counter>();
            // Counter 1 lands at index 0 and counter 2 at index 1; both take CounterType.Futures
            // and differ only in CounterID and name.
            this.CounterList.Add(new Counter() { CounterID = 1, CounterName = LoginStr.Instance.VelsaTo_1_CounterName(), CounterType = CounterType.Futures, BrokerID = LoginStr.Instance.VelsaTo_BrokerID(), AuthCode = LoginStr.Instance.VelsaTo_AuthCode() });
            this.CounterList.Add(new Counter() { CounterID = 2, CounterName = LoginStr.Instance.VelsaTo_2_CounterName(), CounterType = CounterType.Futures, BrokerID = LoginStr.Instance.VelsaTo_BrokerID(), AuthCode = LoginStr.Instance.VelsaTo_AuthCode() });
            // Counter leaves ApiInfos null, so the list is created before the first Add; reversing
            // these steps would throw NullReferenceException.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // On counter 1 the list index is ApiID - 1: ETP, with ApiID 1, is at index 0, and
            // XSPEED, with ApiID 10, is at index 9.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName =  LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_ETP_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName =  LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_CTP_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_FEMAS(),
                TradeIP =LoginStr.Instance.VelsaTo_Counter_1_API_FEMAS_IP_Trade(),
                QuoteIP =LoginStr.Instance.VelsaTo_Counter_1_API_FEMAS_IP_MarketData()
            });
            // ESUNNY, ApiID 4, is at index 3; each block adds one ApiInfo with a name, a trade
            // address and a market-data address.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName =LoginStr.Instance.API_ESUNNY(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_ESUNNY_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_ESUNNY_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LoginStr.Instance.API_SIT(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_SIT_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_SIT_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LoginStr.Instance.API_HUNDSUM(),
                TradeIP =LoginStr.Instance.VelsaTo_Counter_1_API_HUNDSUM_IP_Trade(),
                QuoteIP =LoginStr.Instance.VelsaTo_Counter_1_API_HUNDSUM_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LoginStr.Instance.API_KSGOLD(),
                TradeIP =LoginStr.Instance.VelsaTo_Counter_1_API_KSGOLD_IP_Trade(),
                QuoteIP =LoginStr.Instance.VelsaTo_Counter_1_API_KSGOLD_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LoginStr.Instance.API_LTS(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_LTS_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_LTS_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LoginStr.Instance.API_QDP(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_QDP_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_QDP_IP_MarketData()
            });
            // Tenth and last entry for counter 1; nothing later adds to CounterList[0].
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LoginStr.Instance.API_XSPEED(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_1_API_XSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_1_API_XSPEED_IP_MarketData()
            });
           
            
            // Counter 2's list starts at ApiID 11 instead of restarting at 1, so its index is
            // ApiID - 11: KSGOLD, ApiID 13, sits at ApiInfos[2].
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_2_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_2_API_ETP_IP_MarketData()
            });
            // The CTP entry here is ApiID 12, while the CTP entry on counter 1 is ApiID 2, so the
            // same API name maps to a different ID on each counter.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_2_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_2_API_CTP_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 13,
                ApiName = LoginStr.Instance.API_KSGOLD(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_2_API_KSGOLD_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_2_API_KSGOLD_IP_MarketData()
            });
            // Last entry: counter 2 ends with four entries, IDs 11 to 14, and the company as a
            // whole uses each of IDs 1 to 14 once.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 14,
                ApiName =LoginStr.Instance.API_LTS(),
                TradeIP = LoginStr.Instance.VelsaTo_Counter_2_API_LTS_IP_Trade(),
                QuoteIP = LoginStr.Instance.VelsaTo_Counter_2_API_LTS_IP_MarketData()
            });

        }
    }
}
