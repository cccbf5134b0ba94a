/*
 * Builds a fixed ICompany setup with three counters and their ApiInfo endpoint lists, reading
 * every value from LanguagePackage. Counters are added first and then reached by index (0, 1, 2),
 * so the counter adds must stay ahead of the endpoint blocks. The endpoint lists hold 3, 12 and 6
 * entries. ApiID restarts at 1 in each list, while the ApiName and TradeIP suffixes run on from 1
 * to 21 across all three counters.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class LanteNia : ICompany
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
        /// Creates new objects on each call. AppID and CompanyType are not assigned, and no
        /// endpoint sets DisplayIP, so those keep their defaults.
        /// </summary>
        public LanteNia()
        {
            CompanyID = LanguagePackage.LanteNia_CompanyID;
            Category = LanguagePackage.LanteNia_Category;
            CompanyName = LanguagePackage.LanteNia_CompanyName;
            CounterList = new List<Counter>();
            // CounterID 1 has type SYS_REAL_M and reads the _1 broker, auth and name entries.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LanguagePackage.LanteNia_CounterName_1,
                CounterType = CounterType.SYS_REAL_M,
                BrokerID = LanguagePackage.LanteNia_BrokerID_1,
                AuthCode = LanguagePackage.LanteNia_AuthCode_1
            });

            // CounterID 2 reads the same BrokerID_1 and AuthCode_1 entries as CounterID 1, so both
            // carry equal broker and auth values. Only CounterID and CounterName_2 set them apart.
            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LanguagePackage.LanteNia_CounterName_2,
                CounterType = CounterType.SYS_REAL_M,
                BrokerID = LanguagePackage.LanteNia_BrokerID_1,
                AuthCode = LanguagePackage.LanteNia_AuthCode_1
            });

            // CounterID 3 has type SYS_REAL_S and reads the _3 broker and auth entries. It sits at
            // index 2.
            CounterList.Add(new Counter()
            {
                CounterID = 3,
                CounterName = LanguagePackage.LanteNia_CounterName_3,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.LanteNia_BrokerID_3,
                AuthCode = LanguagePackage.LanteNia_AuthCode_3
            });

            // Index 0 is CounterID 1. Its three entries use suffix n equal to ApiID, and each
            // QuoteIP reads the same TradeIP_n entry as TradeIP.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.LanteNia_ApiName_1,
                TradeIP = LanguagePackage.LanteNia_TradeIP_1,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.LanteNia_ApiName_2,
                TradeIP = LanguagePackage.LanteNia_TradeIP_2,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_2
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.LanteNia_ApiName_3,
                TradeIP = LanguagePackage.LanteNia_TradeIP_3,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_3
            });


            // Index 1 is CounterID 2. ApiID restarts at 1 while the suffix continues, so the
            // suffix equals ApiID plus 3: ApiID 1 reads ApiName_4 and TradeIP_4. QuoteIP again
            // reads the TradeIP entry.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.LanteNia_ApiName_4,
                TradeIP = LanguagePackage.LanteNia_TradeIP_4,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_4
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.LanteNia_ApiName_5,
                TradeIP = LanguagePackage.LanteNia_TradeIP_5,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_5
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.LanteNia_ApiName_6,
                TradeIP = LanguagePackage.LanteNia_TradeIP_6,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_6
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.LanteNia_ApiName_7,
                TradeIP = LanguagePackage.LanteNia_TradeIP_7,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_7
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LanguagePackage.LanteNia_ApiName_8,
                TradeIP = LanguagePackage.LanteNia_TradeIP_8,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_8
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LanguagePackage.LanteNia_ApiName_9,
                TradeIP = LanguagePackage.LanteNia_TradeIP_9,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_9
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LanguagePackage.LanteNia_ApiName_10,
                TradeIP = LanguagePackage.LanteNia_TradeIP_10,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_10
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LanguagePackage.LanteNia_ApiName_11,
                TradeIP = LanguagePackage.LanteNia_TradeIP_11,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_11
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LanguagePackage.LanteNia_ApiName_12,
                TradeIP = LanguagePackage.LanteNia_TradeIP_12,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_12
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LanguagePackage.LanteNia_ApiName_13,
                TradeIP = LanguagePackage.LanteNia_TradeIP_13,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_13
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LanguagePackage.LanteNia_ApiName_14,
                TradeIP = LanguagePackage.LanteNia_TradeIP_14,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_14
            });
            // Last entry of the second counter: ApiID 12 plus 3 gives suffix 15, which closes its
            // twelve endpoints.
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LanguagePackage.LanteNia_ApiName_15,
                TradeIP = LanguagePackage.LanteNia_TradeIP_15,
                QuoteIP = LanguagePackage.LanteNia_TradeIP_15
            });

            // Index 2 is CounterID 3. Here ApiName and TradeIP use ApiID plus 15 as the suffix,
            // while QuoteIP reads separate QuoteIP_n entries with n equal to ApiID. So ApiID 1
            // pairs TradeIP_16 with QuoteIP_1.
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.LanteNia_ApiName_16,
                TradeIP = LanguagePackage.LanteNia_TradeIP_16,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_1
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.LanteNia_ApiName_17,
                TradeIP = LanguagePackage.LanteNia_TradeIP_17,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_2
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.LanteNia_ApiName_18,
                TradeIP = LanguagePackage.LanteNia_TradeIP_18,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_3
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.LanteNia_ApiName_19,
                TradeIP = LanguagePackage.LanteNia_TradeIP_19,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_4
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LanguagePackage.LanteNia_ApiName_20,
                TradeIP = LanguagePackage.LanteNia_TradeIP_20,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_5
            });
            // This is the final entry: ApiID 6 reads ApiName_21, TradeIP_21 and QuoteIP_6.
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LanguagePackage.LanteNia_ApiName_21,
                TradeIP = LanguagePackage.LanteNia_TradeIP_21,
                QuoteIP = LanguagePackage.LanteNia_QuoteIP_6
            });
        }
    }
}
