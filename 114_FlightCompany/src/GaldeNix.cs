/*
 * Configures a fixed ICompany with two counters of different kinds, one CounterType.Quick and one
 * CounterType.CTP. Each has its own BrokerID and AuthCode and a single ApiInfo entry. The
 * accessors are plain field wrappers, and AppID and CompanyType stay at their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class GaldeNix : ICompany
    {

        #region ICompany 成员

        private string m_Category;
        public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        private string m_CompanyID;
        public string CompanyID
        {
            get
            {
                return m_CompanyID;
            }
            set
            {
                m_CompanyID = value;
            }
        }

        private string m_CompanyName;
        public string CompanyName
        {
            get
            {
                return m_CompanyName;
            }
            set
            {
                m_CompanyName = value;
            }
        }

        /// <summary>
        /// Null until the constructor assigns the two-counter list.
        /// </summary>
        private List<Counter> m_CounterList;
        public List<Counter> CounterList
        {
            get
            {
                return m_CounterList;
            }
            set
            {
                m_CounterList = value;
            }
        }

        private string m_AppID;
        public string AppID
        {
            get
            {
                return m_AppID;
            }
            set
            {
                m_AppID = value;
            }
        }

        private CompanyType m_CompanyType;
        public CompanyType CompanyType
        {
            get
            {
                return m_CompanyType;
            }
            set
            {
                m_CompanyType = value;
            }
        }
        #endregion

        public GaldeNix()
        {
            CompanyID = "青石_青石金融公司编号";
            Category = "快期版";
            CompanyName = "青石金融";

            // Both counters must be in the list before the two index assignments below run, or
            // CounterList[1] would throw ArgumentOutOfRangeException.
            CounterList = new List<Counter>() 
            {
                new Counter() { CounterID = 1, CounterName = "快期交易线路", CounterType = CounterType.Quick, BrokerID = "青石_快期交易服务器经纪公司编号", AuthCode = "青石_快期交易服务器授权码" },
                new Counter() { CounterID = 2, CounterName = "大连飞创线路", CounterType = CounterType.CTP, BrokerID = "青石_大连飞创交易服务器经纪公司编号", AuthCode = "青石_大连飞创交易服务器授权码" }
            };

            // The Quick counter's only entry, ApiID 1, uses the same string for TradeIP and
            // QuoteIP.
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "青石_快期交易服务器_交易服务器", QuoteIP = "青石_快期交易服务器_交易服务器"}
            };

            // The CTP counter's only entry, also ApiID 1, has distinct TradeIP and QuoteIP
            // strings, so each counter's list holds exactly one ApiInfo.
            CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "青石_大连飞创交易服务器_交易服务器", QuoteIP = "青石_大连飞创交易服务器_行情服务器"}
            };
        }
    }
}
