/*
 * Builds the fixed setup of one ICompany in its constructor from static DalteNoLiangShiParam
 * values: first the identity strings, then two counters, then each counter's endpoint list. Unlike
 * the sibling company classes, AppID and CompanyType have no initializer here. AppID therefore
 * stays null and CompanyType holds the enum's default value unless a caller sets them. The
 * endpoint lists are attached by list index after both counters are added, so the add order
 * decides which counter owns which endpoints.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    /// <summary>
    /// Fixed setup for one firm, built entirely in the constructor from DalteNoLiangShiParam values.
    /// </summary>
    public class DalteNoLiangShi : ICompany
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
        public string AppID { get; set; }

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; }

        #endregion

        #region 构造方法

        /// <summary>
        /// Every value is copied from DalteNoLiangShiParam without checks, so null or empty
        /// parameters pass straight into the properties and counters.
        /// </summary>
        public DalteNoLiangShi()
        {
            //公司编号
            CompanyID = DalteNoLiangShiParam.CompanyID;
            //分类
            Category = DalteNoLiangShiParam.Category;
             //公司全称
            CompanyName = DalteNoLiangShiParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();
            // Index 0 is the FIX counter. It carries AuthCode, AuthFile and EntrustWay but no
            // BrokerID, which only the CTP counter sets.
            CounterList.Add(new Counter()
            {
                 CounterID= 1,
                 CounterName=DalteNoLiangShiParam.CounterName1,
                 CounterType=CounterType.FIX,
                 AuthCode=DalteNoLiangShiParam.AuthCode,
                 AuthFile=DalteNoLiangShiParam.AuthFile,
                 EntrustWay=DalteNoLiangShiParam.EntrustWay
            });

            // Index 1 is the CTP counter, identified by BrokerID. It authenticates with the
            // separate AuthCode2, so the two counters use different codes.
            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = DalteNoLiangShiParam.CounterName2,
                CounterType = CounterType.CTP,
                BrokerID = DalteNoLiangShiParam.BrokerID,
                AuthCode = DalteNoLiangShiParam.AuthCode2
            });
                 
            // ApiInfos gets a fresh list before any Add. CounterList[0] and [1] rely on the two
            // Add calls above having run in this order; swapping them would attach the FIX
            // endpoints to the CTP counter.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each FIX endpoint uses one address for both trading and quotes and sets IsFens.
            // ApiID runs 1 to 4 in insertion order.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID =1, ApiName =DalteNoLiangShiParam.PapiName , TradeIP =DalteNoLiangShiParam.PapiIP, QuoteIP = DalteNoLiangShiParam.PapiIP,IsFens=true });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = DalteNoLiangShiParam.PapiNamet, TradeIP =DalteNoLiangShiParam.PapiIPt, QuoteIP =  DalteNoLiangShiParam.PapiIPt,IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName =DalteNoLiangShiParam.PapiName1 , TradeIP = DalteNoLiangShiParam.PapiIP1, QuoteIP = DalteNoLiangShiParam.PapiIP1 ,IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID =4, ApiName =DalteNoLiangShiParam.PapiName1t , TradeIP =DalteNoLiangShiParam.PapiIP1t, QuoteIP = DalteNoLiangShiParam.PapiIP1t,IsFens=true });
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The CTP endpoints have separate quote addresses: entry 1 pairs Cap1IP with
            // Cap1QuoteIP, and entry 2 pairs Cap1IP1 with Cap1IP2. Neither sets IsFens, so it
            // keeps its default.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = DalteNoLiangShiParam.Cap1Name, TradeIP = DalteNoLiangShiParam.Cap1IP, QuoteIP = DalteNoLiangShiParam.Cap1QuoteIP });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = DalteNoLiangShiParam.Cap1Name1, TradeIP = DalteNoLiangShiParam.Cap1IP1, QuoteIP = DalteNoLiangShiParam.Cap1IP2 });
        }


        #endregion 构造方法

        #region 方法
        #endregion
    }
}
