/*
 * Builds a fixed ICompany setup with two counters, each given a two-entry ApiInfo list, and all
 * values read from LanguagePackage. Counters are added first and then reached by index. No
 * endpoint sets DisplayIP, so that property keeps its default here.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class CaldaVik : ICompany
    {
        /// <summary>
        /// 交易账号分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 交易系统管理账号
        /// </summary>
        public string CompanyID { get; set; }

        /// <summary>
        /// 交易系统管理账号名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 交易通道组
        /// </summary>
        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// 划拨音频设备的认证标识的应用ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 席位类型
        /// </summary>
        public CompanyType CompanyType { get; set; }

        /// <summary>
        /// Creates fresh lists on every call. AppID and CompanyType are not assigned, so they keep
        /// their defaults unless a caller sets them.
        /// </summary>
        public CaldaVik()
        {
            CompanyID = LanguagePackage.CaldaVik_CompanyID;
            Category = LanguagePackage.CaldaVik_Category;
            CompanyName = LanguagePackage.CaldaVik_CompanyName;
            CounterList = new List<Counter>();
            // CounterID 1 uses CounterType SYS_ETI and sets no BrokerID, so that property keeps
            // its Counter default. Only the counter at index 1 reads a BrokerID entry.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LanguagePackage.CaldaVik_CounterName_1,
                CounterType = CounterType.SYS_ETI,
                AuthCode = LanguagePackage.CaldaVik_AuthCode_1
            });

            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LanguagePackage.CaldaVik_CounterName_2,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.CaldaVik_BrokerID_1,
                AuthCode = LanguagePackage.CaldaVik_AuthCode_2
            });

            // For this counter, QuoteIP reads the same TradeIP_n entry as TradeIP, so each
            // endpoint's trade and quote addresses are equal.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.CaldaVik_ApiName_1,
                TradeIP = LanguagePackage.CaldaVik_TradeIP_1,
                QuoteIP = LanguagePackage.CaldaVik_TradeIP_1
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.CaldaVik_ApiName_2,
                TradeIP = LanguagePackage.CaldaVik_TradeIP_2,
                QuoteIP = LanguagePackage.CaldaVik_TradeIP_2
            });

            // Index 1 is CounterID 2, and its ApiIDs start again at 1. QuoteIP comes from separate
            // entries, so ApiID 1 pairs TradeIP_3 with QuoteIP_1.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.CaldaVik_ApiName_3,
                TradeIP = LanguagePackage.CaldaVik_TradeIP_3,
                QuoteIP = LanguagePackage.CaldaVik_QuoteIP_1
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.CaldaVik_ApiName_4,
                TradeIP = LanguagePackage.CaldaVik_TradeIP_4,
                QuoteIP = LanguagePackage.CaldaVik_QuoteIP_2
            });
           
        }
    }
}
