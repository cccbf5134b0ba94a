/*
 * Builds the fixed setup of one ICompany from static JianRentetiaParam values. Property
 * initializers set AppID and CompanyType, and the constructor fills the identity strings, three
 * CTP counters and their endpoint lists. Initializers run before the constructor body, so AppID
 * and CompanyType are already set when the counters are built. The counters are created first and
 * their ApiInfos lists are attached afterwards through indexes 0, 1 and 2, so the add order fixes
 * which endpoints belong to which counter.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    /// <summary>
    /// The initializer marks this company as CompanyType.Crack. Callers can still overwrite AppID
    /// or CompanyType through the public setters.
    /// </summary>
    public class JianRentetia : ICompany
    {

        #region 字段
        #endregion

        #region 属性

        /// <summary>
        /// 公司的分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 公司的编码
        /// </summary>
        public string CompanyID { get; set; }


        /// <summary>
        /// 公司全称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 运营柜台集合
        /// </summary>
        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// AppID
        /// </summary>
        public string AppID { get; set; } = JianRentetiaParam.AppID;

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        #endregion

        #region 构造方法

        /// <summary>
        /// No parameter is checked, so a null or empty JianRentetiaParam value lands unchanged in
        /// the properties and counters.
        /// </summary>
        public JianRentetia()
        {
            //公司编号
            CompanyID = JianRentetiaParam.CompanyID;
            //分类
            Category = JianRentetiaParam.Category;
             //公司全称
            CompanyName = JianRentetiaParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();
           
            // All three counters share CounterType CTP, BrokerID, AuthCode and CounterID 1. Only
            // CounterName and list position separate them, not CounterID.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = JianRentetiaParam.CounterName2,
                CounterType = CounterType.CTP,
                BrokerID = JianRentetiaParam.BrokerID,
                AuthCode = JianRentetiaParam.AuthCode 
            });


            // Index 1, named from CounterName3, receives the four Capa2 endpoints below.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = JianRentetiaParam.CounterName3,
                CounterType = CounterType.CTP,
                BrokerID = JianRentetiaParam.BrokerID,
                AuthCode = JianRentetiaParam.AuthCode
            });

            // Index 2, named from CounterName4, receives the two Papi endpoints below.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = JianRentetiaParam.CounterName4,
                CounterType = CounterType.CTP,
                BrokerID = JianRentetiaParam.BrokerID,
                AuthCode = JianRentetiaParam.AuthCode
            });

            // Index 0 gets eight endpoints, each using one address for both trading and quotes.
            // ApiID n reads the parameters with suffix n-1; for example, ApiID 5 uses ApiName4 and
            // ApiIP4.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JianRentetiaParam.ApiName, TradeIP = JianRentetiaParam.ApiIP, QuoteIP = JianRentetiaParam.ApiIP });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JianRentetiaParam.ApiName1, TradeIP = JianRentetiaParam.ApiIP1, QuoteIP = JianRentetiaParam.ApiIP1 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = JianRentetiaParam.ApiName2, TradeIP = JianRentetiaParam.ApiIP2, QuoteIP = JianRentetiaParam.ApiIP2 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = JianRentetiaParam.ApiName3, TradeIP = JianRentetiaParam.ApiIP3, QuoteIP = JianRentetiaParam.ApiIP3 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = JianRentetiaParam.ApiName4, TradeIP = JianRentetiaParam.ApiIP4, QuoteIP = JianRentetiaParam.ApiIP4 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = JianRentetiaParam.ApiName5, TradeIP = JianRentetiaParam.ApiIP5, QuoteIP = JianRentetiaParam.ApiIP5 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = JianRentetiaParam.ApiName6, TradeIP = JianRentetiaParam.ApiIP6, QuoteIP = JianRentetiaParam.ApiIP6 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = JianRentetiaParam.ApiName7, TradeIP = JianRentetiaParam.ApiIP7, QuoteIP = JianRentetiaParam.ApiIP7 });

            // Index 1 draws all four addresses from Capa2IP through Capa2IP3, but only its first
            // two names come from Capa2Name fields.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JianRentetiaParam.Capa2Name, TradeIP = JianRentetiaParam.Capa2IP, QuoteIP = JianRentetiaParam.Capa2IP });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JianRentetiaParam.Capa2Name1, TradeIP = JianRentetiaParam.Capa2IP1, QuoteIP = JianRentetiaParam.Capa2IP1 });
            // Entries 3 and 4 reuse ApiName4 and ApiName5, the same names as index 0's ApiID 5 and
            // 6, but pair them with Capa2 addresses. A name alone therefore does not identify a
            // single address.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = JianRentetiaParam.ApiName4, TradeIP = JianRentetiaParam.Capa2IP2, QuoteIP = JianRentetiaParam.Capa2IP2 });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = JianRentetiaParam.ApiName5, TradeIP = JianRentetiaParam.Capa2IP3, QuoteIP = JianRentetiaParam.Capa2IP3 });

            // Index 2 gets two endpoints whose names and addresses both come from the Papi
            // parameters.
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JianRentetiaParam.PapiName, TradeIP = JianRentetiaParam.PapiIP, QuoteIP = JianRentetiaParam.PapiIP });
            CounterList[2].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JianRentetiaParam.PapiName1, TradeIP = JianRentetiaParam.PapiIP1, QuoteIP = JianRentetiaParam.PapiIP1 });
        }

        #endregion 构造方法

        #region 方法
        #endregion
    }
}
