/*
 * Builds the fixed setup of one ICompany from static ZhongJinParam values. Property initializers
 * set AppID and CompanyType, and the constructor fills the identity strings and two UFX counters
 * with two endpoints each. The ApiInfos lists are attached by index after both counters are added.
 * Index 0 receives the unsuffixed addresses and index 1 the ones suffixed 1.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    public class ZhongJin : ICompany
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
        public string AppID { get; set; } = ZhongJinParam.AppID;

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        #endregion

        #region 构造方法

        /// <summary>
        /// Identity strings come unchecked from ZhongJinParam, so null or empty values pass through
        /// as they are.
        /// </summary>
        public ZhongJin()
        {
            //公司编号
            CompanyID = ZhongJinParam.CompanyID;
            //分类
            Category = ZhongJinParam.Category;
             //公司全称
            CompanyName = ZhongJinParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();
            // Both UFX counters carry only AuthCode, with no BrokerID, and both use CounterID 1.
            // They differ only by CounterName and position in the list.
            CounterList.Add(new Counter()
            {
                 CounterID= 1,
                 CounterName=ZhongJinParam.CounterName1,
                 CounterType=CounterType.UFX,
                 AuthCode=ZhongJinParam.AuthCode
            });

            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = ZhongJinParam.CounterName2,
                CounterType = CounterType.UFX,
                AuthCode = ZhongJinParam.AuthCode
            });
                 
            // Within each list both endpoints have ApiID 1, so the pair is told apart by ApiName,
            // not by ID.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName =ZhongJinParam.YlsuApiName , TradeIP =ZhongJinParam.YlsuIP, QuoteIP = ZhongJinParam.YlsuIP });
            // The PapiName endpoint takes its address from ScalpApiIP, and that one address serves
            // both trading and quotes.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = ZhongJinParam.PapiName, TradeIP = ZhongJinParam.ScalpApiIP, QuoteIP = ZhongJinParam.ScalpApiIP });

            CounterList[1].ApiInfos = new List<ApiInfo>();
            // Index 1 repeats index 0's names, YlsuApiName and PapiName, but uses YlsuIP1 and
            // ScalpApiIP1. Each name therefore resolves to a different address on each counter.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = ZhongJinParam.YlsuApiName, TradeIP = ZhongJinParam.YlsuIP1, QuoteIP = ZhongJinParam.YlsuIP1 });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = ZhongJinParam.PapiName, TradeIP = ZhongJinParam.ScalpApiIP1, QuoteIP =ZhongJinParam.ScalpApiIP1 });
        }


        #endregion 构造方法

        #region 方法
        #endregion
    }
}
