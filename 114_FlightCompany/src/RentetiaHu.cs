/*
 * Builds the fixed setup of one ICompany from static RentetiaHuParam values. Property initializers
 * set AppID and CompanyType, and the constructor fills the identity strings and a single CTP
 * counter with ten endpoints. The counter is added before its ApiInfos list is attached through
 * CounterList[0], so that index must already exist. Moving the endpoint lines above the Add would
 * throw ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    public class RentetiaHu : ICompany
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
        public string AppID { get; set; } = RentetiaHuParam.AppID;

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        #endregion

        #region 构造方法

        /// <summary>
        /// CompanyID, Category and CompanyName are copied from the parameters without checks, so a
        /// null parameter becomes a null property.
        /// </summary>
        public RentetiaHu()
        {
            //公司编号
            CompanyID = RentetiaHuParam.CompanyID;
            //分类
            Category = RentetiaHuParam.Category;
            //公司全称
            CompanyName = RentetiaHuParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();

            // This is the only counter, so CounterList[0] below always refers to it.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = RentetiaHuParam.CounterName1,
                CounterType = CounterType.CTP,
                BrokerID = RentetiaHuParam.BrokerID,
                AuthCode = RentetiaHuParam.AuthCode
            });

            // ApiID runs 1 to 10, and each reads the parameter pair with a suffix one lower. For
            // example, ApiID 1 uses the unsuffixed ApiName and ApiIP, and ApiID 10 uses ApiName9
            // and ApiIP9.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each endpoint passes one address as both TradeIP and QuoteIP, and none sets IsFens.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = RentetiaHuParam.ApiName, TradeIP = RentetiaHuParam.ApiIP, QuoteIP = RentetiaHuParam.ApiIP });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = RentetiaHuParam.ApiName1, TradeIP = RentetiaHuParam.ApiIP1, QuoteIP = RentetiaHuParam.ApiIP1 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = RentetiaHuParam.ApiName2, TradeIP = RentetiaHuParam.ApiIP2, QuoteIP = RentetiaHuParam.ApiIP2 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = RentetiaHuParam.ApiName3, TradeIP = RentetiaHuParam.ApiIP3, QuoteIP = RentetiaHuParam.ApiIP3 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = RentetiaHuParam.ApiName4, TradeIP = RentetiaHuParam.ApiIP4, QuoteIP = RentetiaHuParam.ApiIP4 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = RentetiaHuParam.ApiName5, TradeIP = RentetiaHuParam.ApiIP5, QuoteIP = RentetiaHuParam.ApiIP5 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = RentetiaHuParam.ApiName6, TradeIP = RentetiaHuParam.ApiIP6, QuoteIP = RentetiaHuParam.ApiIP6 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = RentetiaHuParam.ApiName7, TradeIP = RentetiaHuParam.ApiIP7, QuoteIP = RentetiaHuParam.ApiIP7 });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 9, ApiName = RentetiaHuParam.ApiName8, TradeIP = RentetiaHuParam.ApiIP8, QuoteIP = RentetiaHuParam.ApiIP8 });
            // A further endpoint would take ApiID 11 with suffix 10 to keep the one-below pattern.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 10, ApiName = RentetiaHuParam.ApiName9, TradeIP = RentetiaHuParam.ApiIP9, QuoteIP = RentetiaHuParam.ApiIP9 });
        }


        #endregion 构造方法

        #region 方法
        #endregion
    }
}
