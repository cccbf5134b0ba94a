/*
 * Builds its counters at construction from LoginStr.Instance getters. It sets the identity
 * strings, adds all four counters, and then creates and fills an ApiInfos list for each, using
 * indices 0 to 3. The Adds must stay ahead of the indexing, since CounterList[3] exists only after
 * the fourth Add. Each counter's ApiIDs restart at 1: the two stock counters receive two entries
 * each and the two futures counters three each, ten in total. AppID and CompanyType are never
 * assigned here.
 */
using System.Collections.Generic;
using Flight.Util;
using Flight.Base;


namespace Flight.Company
{
    /// <summary>
    /// Preset firm with four counters. The first two are Stock counters sharing LanveZo_AuthCode,
    /// and the last two are Futures counters sharing LanveZo_FQ_AuthCode.
    /// </summary>
    public class LanveZo : ICompany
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
            // Returns the stored list itself; after construction it holds four counters, each with
            // a non-null ApiInfos.
            get { return counterList; }
            set { counterList = value; }
        }

        private string _appID;
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            // Nothing in the constructor writes _appID, so AppID reads null on a fresh LanveZo.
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
            get { return companyType; }
            set { companyType = value; }
        }
        /// <summary>
        /// CounterID minus one gives the list index: CounterList[2] is counter 3, the first futures
        /// counter, and CounterList[3] is counter 4.
        /// </summary>
        public LanveZo()
        {
            this.CompanyID = LoginStr.Instance.LanveZo_CompanyID();
            this.Category = LoginStr.Instance.CommonCategory();
            this.CompanyName = LoginStr.Instance.LanveZo_CompanyName();
            this.CounterList = new List<Counter>();
            // Counters are appended in CounterID order 1 to 4, which keeps the index-plus-one
            // relation that the later blocks rely on.
            this.CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName =LoginStr.Instance. LanveZo_1_CounterName(),
                CounterType = CounterType.Stock,
                BrokerID = LoginStr.Instance.LanveZo_1_BrokerID(),
                AuthCode = LoginStr.Instance.LanveZo_AuthCode()
            });
            this.CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LoginStr.Instance.LanveZo_2_CounterName(),
                CounterType = CounterType.Stock,
                BrokerID = LoginStr.Instance.LanveZo_1_BrokerID(),
                AuthCode = LoginStr.Instance.LanveZo_AuthCode()
            });
            // Both futures counters read the same broker ID getter, and it is a different getter
            // from the one the stock counters use.
            this.CounterList.Add(new Counter()
            {
                CounterID = 3,
                CounterName = LoginStr.Instance.LanveZo_3_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.CydaNor_1_BrokerID(),
                AuthCode = LoginStr.Instance.LanveZo_FQ_AuthCode()
            });

            this.CounterList.Add(new Counter()
            {
                CounterID = 4,
                CounterName = LoginStr.Instance.LanveZo_4_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.CydaNor_1_BrokerID(),
                AuthCode = LoginStr.Instance.LanveZo_FQ_AuthCode()
            });
            // Stock counter 1 receives two entries, ApiIDs 1 and 2, at indices 0 and 1.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName =LoginStr.Instance.API_YINHUAYINFENG(),
                TradeIP = LoginStr.Instance.Counter_1_API_YINHUAYINFENG_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_YINHUAYINFENG_IP_Trade()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_FT(),
                TradeIP = LoginStr.Instance.Counter_1_API_FT_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_FT_IP_Trade()
            });
            // Counter 2 has the same two-entry shape as counter 1, but its first entry uses the _2
            // name variant, and both entries read counter-2 address getters.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName =LoginStr.Instance.API_YINHUAYINFENG_2(),
                TradeIP = LoginStr.Instance.Counter_2_API_YINHUAYINFENG_2_IP_Trade(),
                QuoteIP =LoginStr.Instance.Counter_2_API_YINHUAYINFENG_2_IP_Trade()
            });
            // This FT entry uses the same API_FT name as on counter 1; only the address getters
            // tell the two apart.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_FT(),
                TradeIP = LoginStr.Instance.Counter_2_API_FT_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_FT_IP_Trade()
            });
            // Futures counters 3 and 4 get the same three names in the same order (ETP, CTP, then
            // LTS_2) with IDs 1 to 3; they differ only in the counter-numbered address getters.
            this.CounterList[2].ApiInfos = new List<ApiInfo>();
            this.CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName =  LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.Counter_3_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_3_API_ETP_IP_MarketData()

            });

            this.CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.Counter_3_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_3_API_CTP_IP_MarketData()
            });
            this.CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_LTS_2(),
                TradeIP = LoginStr.Instance.Counter_3_API_FEMAS_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_3_API_FEMAS_IP_MarketData()
            });
            // This is the last list; after its three Adds, every counter has a non-null ApiInfos,
            // with counts 2, 2, 3 and 3.
            this.CounterList[3].ApiInfos = new List<ApiInfo>();
            this.CounterList[3].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LoginStr.Instance.API_ETP(),
                TradeIP = LoginStr.Instance.Counter_4_API_ETP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_4_API_ETP_IP_MarketData()

            });

            this.CounterList[3].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_CTP(),
                TradeIP = LoginStr.Instance.Counter_4_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_4_API_CTP_IP_MarketData()
            });
            // Final entry; CounterList[3].ApiInfos[2].ApiID is 3, matching index plus one, as on
            // every counter of this company.
            this.CounterList[3].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_LTS_2(),
                TradeIP = LoginStr.Instance.Counter_4_API_FEMAS_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_4_API_FEMAS_IP_MarketData()
            });
        }
    }
}
