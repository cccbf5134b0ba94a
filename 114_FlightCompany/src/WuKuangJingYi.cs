/*
 * Builds the fixed setup of one ICompany from static WuKuangJingYiParam values. Property
 * initializers set AppID and CompanyType, and the constructor fills the identity strings, two CTP
 * counters and their endpoint lists. The counters are added first and their ApiInfos lists are
 * attached afterwards through indexes 0 and 1, so the order of the two Add calls decides which
 * endpoints each counter receives. Index 0 gets thirteen endpoints and index 1 gets three.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    /// <summary>
    /// Initializers run before the constructor body, so AppID and CompanyType are set by the time
    /// the counters are built. Both stay writable through the public setters.
    /// </summary>
    public class WuKuangJingYi : ICompany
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
        public string AppID { get; set; } = WuKuangJingYiParam.AppID;

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        #endregion

        #region 构造方法

        /// <summary>
        /// Identity strings are copied from WuKuangJingYiParam unchecked, so a null parameter
        /// becomes a null property.
        /// </summary>
        public WuKuangJingYi()
        {
            //公司编号
            CompanyID = WuKuangJingYiParam.CompanyID;
            //分类
            Category = WuKuangJingYiParam.Category;
            //公司全称
            CompanyName = WuKuangJingYiParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();

            // Both counters are CTP and share BrokerID and AuthCode. Only CounterID (1 or 2) and
            // CounterName separate them.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = WuKuangJingYiParam.CounterName1,
                CounterType = CounterType.CTP,
                BrokerID = WuKuangJingYiParam.BrokerID,
                AuthCode = WuKuangJingYiParam.AuthCode
            });


            // This is index 1, the target of the three Capa2 endpoints below.
            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = WuKuangJingYiParam.CounterName2,
                CounterType = CounterType.CTP,
                BrokerID = WuKuangJingYiParam.BrokerID,
                AuthCode = WuKuangJingYiParam.AuthCode
            });



            // ApiID n reads the parameter pair with suffix n-1. ApiID 1 uses the unsuffixed
            // ApiName and ApiIP, and ApiID 13 uses ApiName12 and ApiIP12.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each endpoint uses one address for both trading and quotes and leaves IsFens at its
            // default.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = WuKuangJingYiParam.ApiName, TradeIP = WuKuangJingYiParam.ApiIP, QuoteIP = WuKuangJingYiParam.ApiIP });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = WuKuangJingYiParam.ApiName1, TradeIP = WuKuangJingYiParam.ApiIP1, QuoteIP = WuKuangJingYiParam.ApiIP1 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = WuKuangJingYiParam.ApiName2, TradeIP = WuKuangJingYiParam.ApiIP2, QuoteIP = WuKuangJingYiParam.ApiIP2 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = WuKuangJingYiParam.ApiName3, TradeIP = WuKuangJingYiParam.ApiIP3, QuoteIP = WuKuangJingYiParam.ApiIP3 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = WuKuangJingYiParam.ApiName4, TradeIP = WuKuangJingYiParam.ApiIP4, QuoteIP = WuKuangJingYiParam.ApiIP4 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = WuKuangJingYiParam.ApiName5, TradeIP = WuKuangJingYiParam.ApiIP5, QuoteIP = WuKuangJingYiParam.ApiIP5 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = WuKuangJingYiParam.ApiName6, TradeIP = WuKuangJingYiParam.ApiIP6, QuoteIP = WuKuangJingYiParam.ApiIP6 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = WuKuangJingYiParam.ApiName7, TradeIP = WuKuangJingYiParam.ApiIP7, QuoteIP = WuKuangJingYiParam.ApiIP7 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 9, ApiName = WuKuangJingYiParam.ApiName8, TradeIP = WuKuangJingYiParam.ApiIP8, QuoteIP = WuKuangJingYiParam.ApiIP8 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 10, ApiName = WuKuangJingYiParam.ApiName9, TradeIP = WuKuangJingYiParam.ApiIP9, QuoteIP = WuKuangJingYiParam.ApiIP9 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 11, ApiName = WuKuangJingYiParam.ApiName10, TradeIP = WuKuangJingYiParam.ApiIP10, QuoteIP = WuKuangJingYiParam.ApiIP10 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 12, ApiName = WuKuangJingYiParam.ApiName11, TradeIP = WuKuangJingYiParam.ApiIP11, QuoteIP = WuKuangJingYiParam.ApiIP11 });
            // This is the last of the thirteen; a further entry would take ApiID 14 with suffix 13
            // to keep the pattern.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 13, ApiName = WuKuangJingYiParam.ApiName12, TradeIP = WuKuangJingYiParam.ApiIP12, QuoteIP = WuKuangJingYiParam.ApiIP12 });

            // The second counter's endpoints come from the Capa2 parameters, again with one
            // address for trading and quotes.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = WuKuangJingYiParam.Capa2Name, TradeIP = WuKuangJingYiParam.Capa2IP, QuoteIP = WuKuangJingYiParam.Capa2IP});
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = WuKuangJingYiParam.Capa2Name1, TradeIP = WuKuangJingYiParam.Capa2IP1, QuoteIP = WuKuangJingYiParam.Capa2IP1 });
            // ApiID 3 reads Capa2Name3 and Capa2IP3, so here the suffix equals the ID instead of
            // trailing it by one, and no suffix-2 Capa2 field is read.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = WuKuangJingYiParam.Capa2Name3, TradeIP = WuKuangJingYiParam.Capa2IP3, QuoteIP = WuKuangJingYiParam.Capa2IP3});
        }

        #endregion 构造方法

        #region 方法
        #endregion
    }
}
