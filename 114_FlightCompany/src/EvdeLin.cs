/*
 * Configures another fixed ICompany through object and collection initializers. The constructor
 * sets the identity strings, builds two CTP counters that share one BrokerID and AuthCode, and
 * then attaches an ordered ApiInfo list to each by index. The property accessors just read and
 * write their backing fields with no checks. AppID and CompanyType are not assigned and keep their
 * type defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class EvdeLin : ICompany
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
        /// Starts null; the indexing in the constructor is valid only because the list is assigned
        /// first.
        /// </summary>
        private List<Counter> m_CounterList;
        /// <summary>
        /// Exposes the live list, not a copy, so a caller that edits it changes what every later
        /// reader of this instance sees.
        /// </summary>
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

        /// <summary>
        /// The first counter gets ten entries, ApiID 1 to 10, whose ApiName, TradeIP and QuoteIP
        /// strings all carry the matching number. The second counter gets only two entries, and
        /// their strings equal those of the first counter's entries 1 and 2, so the two counters
        /// share those two addresses.
        /// </summary>
        public EvdeLin()
        {
            CompanyID = "北岭_北岭公司编号";
            Category = "简易版";
            CompanyName = "北岭";
            // CounterList[0] and CounterList[1] below refer to these two counters in initializer
            // order, which here also matches CounterID 1 and 2.
            CounterList = new List<Counter>() 
            {
                new Counter() { CounterID = 1, CounterName = "交易线路1", CounterType = CounterType.CTP, BrokerID = "北岭_交易服务器经纪公司编号", AuthCode = "北岭_交易服务器授权码" },
                new Counter() { CounterID = 2, CounterName = "交易线路2", CounterType = CounterType.CTP, BrokerID = "北岭_交易服务器经纪公司编号", AuthCode = "北岭_交易服务器授权码" }
            };

            //交易线路1
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器1", TradeIP = "北岭_交易服务器1_前置地址1", QuoteIP = "北岭_行情服务器_前置地址1"},
                new ApiInfo() { ApiID = 2, ApiName = "交易服务器2", TradeIP = "北岭_交易服务器2_前置地址2", QuoteIP = "北岭_行情服务器_前置地址2"},
                new ApiInfo() { ApiID = 3, ApiName = "交易服务器3", TradeIP = "北岭_交易服务器3_前置地址3", QuoteIP = "北岭_行情服务器_前置地址3"},
                new ApiInfo() { ApiID = 4, ApiName = "交易服务器4", TradeIP = "北岭_交易服务器4_前置地址4", QuoteIP = "北岭_行情服务器_前置地址4"},
                new ApiInfo() { ApiID = 5, ApiName = "交易服务器5", TradeIP = "北岭_交易服务器5_前置地址5", QuoteIP = "北岭_行情服务器_前置地址5"},
                new ApiInfo() { ApiID = 6, ApiName = "交易服务器6", TradeIP = "北岭_交易服务器6_前置地址6", QuoteIP = "北岭_行情服务器_前置地址6"},
                new ApiInfo() { ApiID = 7, ApiName = "交易服务器7", TradeIP = "北岭_交易服务器7_前置地址7", QuoteIP = "北岭_行情服务器_前置地址7"},
                new ApiInfo() { ApiID = 8, ApiName = "交易服务器8", TradeIP = "北岭_交易服务器8_前置地址8", QuoteIP = "北岭_行情服务器_前置地址8"},
                new ApiInfo() { ApiID = 9, ApiName = "交易服务器9", TradeIP = "北岭_交易服务器9_前置地址9", QuoteIP = "北岭_行情服务器_前置地址9"},
                new ApiInfo() { ApiID = 10, ApiName = "交易服务器10", TradeIP = "北岭_交易服务器10_前置地址10", QuoteIP = "北岭_行情服务器_前置地址10"}
            };

            //交易线路2
            CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器1", TradeIP = "北岭_交易服务器1_前置地址1", QuoteIP = "北岭_行情服务器_前置地址1"},
                new ApiInfo() { ApiID = 2, ApiName = "交易服务器2", TradeIP = "北岭_交易服务器2_前置地址2", QuoteIP = "北岭_行情服务器_前置地址2"}
            };
        }
    }
}
