/*
 * Builds a futures company whose counters depend on InnerUser.IsInner(). Counter 1, with two API
 * entries, is always added; counter 2, with one entry, is added only when that check returns true.
 * Identity strings, names, broker IDs, the shared auth code and all addresses come from
 * LoginStr.Instance getters during construction. AppID and CompanyType are left at their defaults.
 */
using System.Collections.Generic;
using Flight.Util;
using Flight.Base;


namespace Flight.Company
{
    public class CydaNor : ICompany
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
            // The getter returns the stored list itself, which holds one or two counters depending
            // on the IsInner check made at construction.
            get { return counterList; }
            set { counterList = value; }
        }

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
            get { return companyType; }
            set { companyType = value; }
        }
        /// <summary>
        /// IsInner is checked once, here; if its answer changes later, an existing CydaNor keeps
        /// the counter set it was built with.
        /// </summary>
        public CydaNor()
        {
            this.CompanyID = LoginStr.Instance.CydaNor_CompanyID();
            this.Category = LoginStr.Instance.CommonCategory();
            this.CompanyName = LoginStr.Instance.CydaNor_CompanyName();
            this.CounterList = new List<Counter>();
            this.CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LoginStr.Instance.CydaNor_1_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.CydaNor_1_BrokerID(),
                AuthCode = LoginStr.Instance.CydaNor_AuthCode()
            });
            // ApiIDs on counter 1 start at 2, not 1, so entries must be found by ApiID rather than
            // by using ApiID - 1 as an index: ApiID 2 is at ApiInfos[0] and ApiID 3 is at
            // ApiInfos[1].
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_CTP_2(),
                TradeIP = LoginStr.Instance.CydaNor_Counter_1_API_CTP_IP_Trade(),
                QuoteIP = LoginStr.Instance.CydaNor_Counter_1_API_CTP_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_LTS_2(),
                TradeIP = LoginStr.Instance.CydaNor_Counter_1_API_LTS_IP_Trade(),
                QuoteIP = LoginStr.Instance.CydaNor_Counter_1_API_LTS_IP_MarketData()
            });

            // When this is false, CounterList.Count stays 1, so any code reading CounterList[1] on
            // this company must check Count first.
            if (InnerUser.IsInner())
            {
                // Both counters share CydaNor_AuthCode but have separate broker IDs. This Add
                // must come before CounterList[1] is used, because index 1 does not exist until it
                // runs.
                this.CounterList.Add(new Counter()
                {
                    CounterID = 2,
                    CounterName = LoginStr.Instance.CydaNor_2_CounterName(),
                    CounterType = CounterType.Futures,
                    BrokerID = LoginStr.Instance.CydaNor_2_BrokerID(),
                    AuthCode = LoginStr.Instance.CydaNor_AuthCode()
                });
                // Counter 2 gets a separate list; its single entry takes ApiID 1, which is not
                // used on counter 1's list, so the two lists hold no shared ID.
                this.CounterList[1].ApiInfos = new List<ApiInfo>();
                this.CounterList[1].ApiInfos.Add(new ApiInfo()
                {
                    ApiID = 1,
                    ApiName = LoginStr.Instance.CydaNor_API_ETP(),
                    TradeIP = LoginStr.Instance.CydaNor_Counter_2_API_ETP_IP_Trade(),
                    QuoteIP = LoginStr.Instance.CydaNor_Counter_2_API_ETP_IP_MarketData()
                });

            }
        }
    }
}
