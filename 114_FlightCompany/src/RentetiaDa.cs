/*
 * Builds the fixed setup of one ICompany from static RentetiaDaParam values. Property initializers
 * set AppID and CompanyType, and the constructor sets the identity strings, one FIX counter, one
 * CTP counter and their endpoint lists. Both counters are added before their ApiInfos lists are
 * attached by index, so index 0 is the FIX counter and index 1 the CTP one.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.Util;

namespace Flight.Company
{
    public class RentetiaDa : ICompany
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
        public string AppID { get; set; } = RentetiaDaParam.AppID;

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public CompanyType CompanyType { get; set; } = CompanyType.Crack;

        #endregion

        #region 构造方法

        /// <summary>
        /// Nothing here validates the parameters; null or empty values are copied as they are.
        /// </summary>
        public RentetiaDa()
        {
            //公司编号
            CompanyID = RentetiaDaParam.CompanyID;
            //分类
            Category = RentetiaDaParam.Category;
             //公司全称
            CompanyName = RentetiaDaParam.CompanyName;
            //运营柜台
            CounterList = new List<Counter>();
            // The FIX counter sets BrokerID1 and AuthFile in addition to AuthCode, which it shares
            // with the CTP counter.
            CounterList.Add(new Counter()
            {
                 CounterID= 1,
                 CounterName=RentetiaDaParam.CounterName1,
                 CounterType=CounterType.FIX,
                 BrokerID=RentetiaDaParam.BrokerID1,
                 AuthCode=RentetiaDaParam.AuthCode,
                 AuthFile = RentetiaDaParam.AuthFile 
            });

            // The CTP counter uses its own BrokerID2 but the same AuthCode as index 0.
            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = RentetiaDaParam.CounterName2,
                CounterType = CounterType.CTP,
                BrokerID = RentetiaDaParam.BrokerID2,
                AuthCode = RentetiaDaParam.AuthCode,
            });
                 
            // All four FIX endpoints set IsFens and use one address for trading and quotes. ApiID
            // n maps to parameter suffix n-1, so ApiID 1 reads the unsuffixed ApiName and ApiIP.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = RentetiaDaParam.ApiName, TradeIP = RentetiaDaParam.ApiIP, QuoteIP = RentetiaDaParam.ApiIP,IsFens=true });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = RentetiaDaParam.ApiName1, TradeIP = RentetiaDaParam.ApiIP1, QuoteIP = RentetiaDaParam.ApiIP1,IsFens=true });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = RentetiaDaParam.ApiName2, TradeIP = RentetiaDaParam.ApiIP2, QuoteIP = RentetiaDaParam.ApiIP2,IsFens=true});
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = RentetiaDaParam.ApiName3, TradeIP = RentetiaDaParam.ApiIP3, QuoteIP = RentetiaDaParam.ApiIP3,IsFens=true });
           
            // The CTP endpoints leave IsFens at its default value.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // ApiName2 and ApiName3 also label index 0's ApiID 3 and 4, but here they point at
            // Capa2IP and Capa2IP1. The same name therefore resolves to a different address on
            // each counter.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = RentetiaDaParam.ApiName2, TradeIP = RentetiaDaParam.Capa2IP, QuoteIP = RentetiaDaParam.Capa2IP });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = RentetiaDaParam.ApiName3, TradeIP = RentetiaDaParam.Capa2IP1, QuoteIP = RentetiaDaParam.Capa2IP1 });
            // The third CTP entry pairs ApiName4 with ApiIP4 rather than with a Capa2 address.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = RentetiaDaParam.ApiName4, TradeIP = RentetiaDaParam.ApiIP4, QuoteIP = RentetiaDaParam.ApiIP4 });

        }


        #endregion 构造方法

        #region 方法
        #endregion
    }
}
