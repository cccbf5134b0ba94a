/*
 * Builds a fixed ICompany setup of three SYS_REAL_S counters, each with its own ApiInfo list,
 * reading every value from LanguagePackage. The counters are added first and their endpoint lists
 * are attached afterwards by index, holding 8, 4 and 2 entries. TradeIP and QuoteIP suffixes run
 * from 1 to 14 in order across all endpoints. ApiName suffixes do not follow ApiID and repeat
 * between counters.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    public class ValsaLio : ICompany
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
        /// Allocates fresh objects per instance. AppID and CompanyType are not assigned, and no
        /// endpoint sets DisplayIP, so those keep their defaults unless a caller sets them.
        /// </summary>
        public ValsaLio()
        {
            CompanyID = LanguagePackage.ValsaLio_CompanyID;
            Category = LanguagePackage.ValsaLio_Category;
            CompanyName = LanguagePackage.ValsaLio_CompanyName;
            CounterList = new List<Counter>();
            // All three counters read BrokerID_1 and AuthCode_1 and share one CounterType. They
            // differ only in CounterID and the CounterName entry.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LanguagePackage.ValsaLio_CounterName_1,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.ValsaLio_BrokerID_1,
                AuthCode = LanguagePackage.ValsaLio_AuthCode_1
            });

            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LanguagePackage.ValsaLio_CounterName_2,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.ValsaLio_BrokerID_1,
                AuthCode = LanguagePackage.ValsaLio_AuthCode_1
            });

            CounterList.Add(new Counter()
            {
                CounterID = 3,
                CounterName = LanguagePackage.ValsaLio_CounterName_3,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.ValsaLio_BrokerID_1,
                AuthCode = LanguagePackage.ValsaLio_AuthCode_1
            });

            // Index 0 is CounterID 1. Here the TradeIP and QuoteIP suffix equals ApiID, while
            // ApiName is picked out of order: ApiIDs 1 to 8 read ApiName_9, 1, 2, 4, 10, 5, 11 and
            // 6.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // ApiName_9 is used again for ApiID 1 of the second counter, so an ApiName alone does
            // not pick out one endpoint across counters.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.ValsaLio_ApiName_9,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_1,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.ValsaLio_ApiName_1,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_2,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_2
            });
           
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.ValsaLio_ApiName_2,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_3,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_3
            });
            
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.ValsaLio_ApiName_4,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_4,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_4
            });
            
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LanguagePackage.ValsaLio_ApiName_10,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_5,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_5
            });

            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LanguagePackage.ValsaLio_ApiName_5,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_6,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_6
            });
            
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LanguagePackage.ValsaLio_ApiName_11,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_7,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_7
            });
            
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LanguagePackage.ValsaLio_ApiName_6,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_8,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_8
            });

            // Index 1 is CounterID 2. Its address suffix is ApiID plus 8, so ApiID 1 reads
            // TradeIP_9 and QuoteIP_9, and ApiID 4 reads the _12 entries. Its names 9, 1, 10 and 5
            // match those of the first counter's ApiIDs 1, 2, 5 and 6.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.ValsaLio_ApiName_9,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_9,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_9
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.ValsaLio_ApiName_1,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_10,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_10
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.ValsaLio_ApiName_10,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_11,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_11
            });
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.ValsaLio_ApiName_5,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_12,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_12
            });

            // Index 2 is CounterID 3. Its address suffix is ApiID plus 12, giving 13 and 14.
            // ApiName_3 and ApiName_7 appear only on this counter.
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.ValsaLio_ApiName_3,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_13,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_13
            });
            CounterList[2].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.ValsaLio_ApiName_7,
                TradeIP = LanguagePackage.ValsaLio_TradeIP_14,
                QuoteIP = LanguagePackage.ValsaLio_QuoteIP_14
            });

        }
    }
}
