/*
 * Builds a fixed ICompany setup holding a single counter with twelve ApiInfo endpoints, every
 * value read from LanguagePackage. Each endpoint uses one TradeIP_n entry for both its trade and
 * quote address, and none sets DisplayIP. The counter is added before its endpoint list is
 * attached, because that list is reached through CounterList[0].
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class EvleLor : ICompany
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
        /// Allocates new Counter and ApiInfo objects on each call, so instances share only the
        /// strings that LanguagePackage returns. AppID and CompanyType are not assigned, so they
        /// keep their defaults unless a caller sets them.
        /// </summary>
        public EvleLor()
        {
            CompanyID = LanguagePackage.EvleLor_CompanyID;
            Category = LanguagePackage.EvleLor_Category;
            CompanyName = LanguagePackage.EvleLor_CompanyName;
            // Only one counter is added, so 0 is the only valid index. Reading CounterList[1] on
            // an instance of this class throws ArgumentOutOfRangeException.
            CounterList = new List<Counter>();
            // CounterID 1 has type SYS_REAL_S and reads the _1 broker and auth entries.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LanguagePackage.EvleLor_CounterName_1,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.EvleLor_BrokerID_1,
                AuthCode = LanguagePackage.EvleLor_AuthCode_1
            });

            // Assigning a new list replaces any earlier ApiInfos. The entries that follow pair
            // ApiID n with ApiName_n and TradeIP_n: for example, ApiID 7 reads ApiName_7 and uses
            // TradeIP_7 for both TradeIP and QuoteIP.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.EvleLor_ApiName_1,
                TradeIP = LanguagePackage.EvleLor_TradeIP_1,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_1
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.EvleLor_ApiName_2,
                TradeIP = LanguagePackage.EvleLor_TradeIP_2,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_2,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.EvleLor_ApiName_3,
                TradeIP = LanguagePackage.EvleLor_TradeIP_3,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_3,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.EvleLor_ApiName_4,
                TradeIP = LanguagePackage.EvleLor_TradeIP_4,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_4,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LanguagePackage.EvleLor_ApiName_5,
                TradeIP = LanguagePackage.EvleLor_TradeIP_5,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_5,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LanguagePackage.EvleLor_ApiName_6,
                TradeIP = LanguagePackage.EvleLor_TradeIP_6,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_6,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LanguagePackage.EvleLor_ApiName_7,
                TradeIP = LanguagePackage.EvleLor_TradeIP_7,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_7,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LanguagePackage.EvleLor_ApiName_8,
                TradeIP = LanguagePackage.EvleLor_TradeIP_8,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_8,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LanguagePackage.EvleLor_ApiName_9,
                TradeIP = LanguagePackage.EvleLor_TradeIP_9,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_9,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LanguagePackage.EvleLor_ApiName_10,
                TradeIP = LanguagePackage.EvleLor_TradeIP_10,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_10,
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LanguagePackage.EvleLor_ApiName_11,
                TradeIP = LanguagePackage.EvleLor_TradeIP_11,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_11,
            });

            // This is the last entry, so the endpoint list ends with Count 12 and ApiIDs running 1
            // to 12 with no gaps.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LanguagePackage.EvleLor_ApiName_12,
                TradeIP = LanguagePackage.EvleLor_TradeIP_12,
                QuoteIP = LanguagePackage.EvleLor_TradeIP_12,
            });

        }
    }
}
