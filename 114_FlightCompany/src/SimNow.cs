/*
 * Configures a fixed ICompany with two CTP counters that share one BrokerID and set no AuthCode.
 * Four ApiInfo entries are attached to the first counter and two to the second, by list position.
 * The accessors are plain field wrappers, and AppID and CompanyType stay at their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// Only the constructor is specific to this company; the member region matches the other
    /// ICompany implementations field for field.
    /// </summary>
    public class SimNow : ICompany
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
        /// Null until the constructor runs its assignment; a caller that replaces it later also
        /// discards every counter and address list set up here.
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

        /// <summary>
        /// SimNow
        /// simnow.com.cn
        /// </summary>
        public SimNow()
        {
            CompanyID = "SimNow_SimNow公司编号";
            Category = "简易版";
            CompanyName = "SimNow测试环境";
            // Both counters are given CounterID 1, so the ApiInfos assignments below find them
            // only by position in Add order: index 0 for the first and 1 for the second. The first
            // counter's four entries run from ApiID 1 to 4 and the second counter's two use 5 and
            // 6, so every ApiID within this company is distinct.
            CounterList = new List<Counter>();

            //电信1
            CounterList.Add(new Counter() { CounterID = 1, CounterName = "SimNow交易线路", CounterType = CounterType.CTP, BrokerID = "SimNow_交易服务器经纪公司编号" });

            //移动
            CounterList.Add(new Counter() { CounterID = 1, CounterName = "SimNow交易线路2", CounterType = CounterType.CTP, BrokerID = "SimNow_交易服务器经纪公司编号" });

            //SimNow交易线路
            CounterList[0].ApiInfos = new List<ApiInfo>();
            //电信1
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "SimNow_交易服务器", QuoteIP = "SimNow_行情服务器"});
            //电信2
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = "交易服务器2", TradeIP = "SimNow_交易服务器2", QuoteIP = "SimNow_行情服务器2" });
            //移动
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = "交易服务器3", TradeIP = "SimNow_交易服务器3", QuoteIP = "SimNow_行情服务器3" });
            //联通
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = "交易服务2器4", TradeIP = "SimNow_交易服务器4", QuoteIP = "SimNow_行情服务器4" });

            //交易服务器
            CounterList[1].ApiInfos = new List<ApiInfo>();
            //电信1
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = "交易服务器", TradeIP = "SimNow_交易服务器通道2", QuoteIP = "SimNow_行情服务器通道2" });
            //电信2
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = "交易服务器3", TradeIP = "SimNow_交易服务器通道3", QuoteIP = "SimNow_行情服务器通道3" });
        }
    }
}
