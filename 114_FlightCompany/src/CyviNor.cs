/*
 * Configures another fixed ICompany with Add calls instead of collection initializers. Two
 * counters are appended, and then each receives a new ApiInfo list filled one entry at a time. The
 * first counter uses CounterType.Quick and the second uses CounterType.CTP, each with its own
 * BrokerID and AuthCode. The properties are unchecked wrappers over private fields, and AppID and
 * CompanyType are left at their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class CyviNor : ICompany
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

        public CyviNor()
        {
            CompanyID = "晨曦_晨曦金融公司编号";
            Category = "简易版";
            CompanyName = "晨曦金融";
            // A new empty list must be assigned here because m_CounterList starts out null, and
            // the Add calls below would otherwise throw NullReferenceException.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter() { CounterID = 1, CounterName = "交易线路", CounterType = CounterType.Quick, BrokerID = "晨曦_CTP交易服务器经纪公司编号", AuthCode = "晨曦_CTP交易服务器授权码" });

            CounterList.Add(new Counter() { CounterID = 2, CounterName = "期权交易线路", CounterType = CounterType.CTP, BrokerID = "晨曦_LOOKING交易服务器经纪公司编号", AuthCode = "晨曦_LOOKING交易服务器授权码" });

            // Indexes follow Add order, so index 0 is the counter with CounterID 1 and index 1 is
            // CounterID 2. Each ApiInfos list is created before its Adds for the same reason
            // CounterList is.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // In all three of the first counter's entries, TradeIP and QuoteIP hold the same
            // string, so trade and quote point at one address.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "晨曦_CTP交易服务器", QuoteIP = "晨曦_CTP交易服务器" });

            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = "未知备用", TradeIP = "晨曦_CTP交易服务器2", QuoteIP = "晨曦_CTP交易服务器2" });

            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = "备用服务器", TradeIP = "晨曦_CTP交易服务器3", QuoteIP = "晨曦_CTP交易服务器3" });

            //交易服务器
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The second counter has four entries, ApiID 1 to 4, and each has separate trade and
            // quote strings.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "晨曦_Looking交易服务器", QuoteIP = "晨曦_Looking行情服务器" });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = "快期服务器", TradeIP = "晨曦_Looking交易服务器2", QuoteIP = "晨曦_Looking行情服务器2" });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = "大品种服务器", TradeIP = "晨曦_Looking交易服务器3", QuoteIP = "晨曦_Looking行情服务器3" });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = "卓创测试服务器", TradeIP = "晨曦_Looking交易服务器4", QuoteIP = "晨曦_Looking行情服务器4" });
        }
    }
}
