/*
 * Builds one fixed ICompany setup by reading every value from LanguagePackage entries. The
 * constructor sets the identity strings, adds two counters, and then attaches a list of ApiInfo
 * endpoints to each counter by its list position. Nothing is computed. Changing a name, address or
 * code means editing LanguagePackage. Changing how many counters or endpoints there are, or their
 * IDs and types, means editing the constructor. Counters are reached by insertion order, so
 * CounterList[0] is CounterID 1 and CounterList[1] is CounterID 2.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// Exposes settable properties that the constructor preloads, so callers can overwrite any of
    /// them after construction, including replacing CounterList as a whole.
    /// </summary>
    public class BelsaVik : ICompany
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
        /// Builds new lists and objects on each call, so two instances share no Counter or ApiInfo
        /// objects, though their strings come from the same LanguagePackage entries. AppID and
        /// CompanyType are not assigned here: AppID stays null and CompanyType holds its enum
        /// default unless a caller sets them.
        /// </summary>
        public BelsaVik()
        {
            CompanyID = LanguagePackage.BelsaVik_CompanyID;
            Category = LanguagePackage.BelsaVik_Category;
            CompanyName = LanguagePackage.BelsaVik_CompanyName;
            // Both counters must be added before the blocks below index CounterList[0] and
            // CounterList[1]. With fewer entries those index reads throw
            // ArgumentOutOfRangeException.
            CounterList = new List<Counter>();
            // CounterID 1, type SYS_REAL_M, has its own _1 broker and auth entries, separate from
            // the second counter's _2 entries.
            CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LanguagePackage.BelsaVik_CounterName_1,
                CounterType = CounterType.SYS_REAL_M,
                BrokerID = LanguagePackage.BelsaVik_BrokerID_1,
                AuthCode = LanguagePackage.BelsaVik_AuthCode_1
            });

            // CounterID 2, type SYS_REAL_S, sits at index 1 and receives the two endpoints at the
            // end of the constructor.
            CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LanguagePackage.BelsaVik_CounterName_2,
                CounterType = CounterType.SYS_REAL_S,
                BrokerID = LanguagePackage.BelsaVik_BrokerID_2,
                AuthCode = LanguagePackage.BelsaVik_AuthCode_2
            });

            // Assigning a new list replaces any ApiInfos the counter held. The thirteen entries
            // that follow are its whole endpoint set, in ApiID order 1 to 13.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each entry here uses the same n for ApiID, ApiName_n and TradeIP_n. QuoteIP reads
            // the same TradeIP_n entry, so trade and quote addresses are equal. Every entry takes
            // DisplayIP from DispalyIP_1.
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.BelsaVik_ApiName_1,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_1,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_1,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.BelsaVik_ApiName_2,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_2,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_2,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LanguagePackage.BelsaVik_ApiName_3,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_3,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_3,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LanguagePackage.BelsaVik_ApiName_4,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_4,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_4,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LanguagePackage.BelsaVik_ApiName_5,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_5,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_5,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LanguagePackage.BelsaVik_ApiName_6,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_6,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_6,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LanguagePackage.BelsaVik_ApiName_7,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_7,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_7,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LanguagePackage.BelsaVik_ApiName_8,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_8,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_8,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LanguagePackage.BelsaVik_ApiName_9,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_9,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_9,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LanguagePackage.BelsaVik_ApiName_10,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_10,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_10,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LanguagePackage.BelsaVik_ApiName_11,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_11,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_11,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LanguagePackage.BelsaVik_ApiName_12,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_12,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_12,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });
            CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 13,
                ApiName = LanguagePackage.BelsaVik_ApiName_13,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_13,
                QuoteIP = LanguagePackage.BelsaVik_TradeIP_13,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });


            // ApiID restarts at 1 for this counter, so an ApiID identifies an endpoint only
            // together with its counter. The LanguagePackage suffixes keep counting instead: ApiID
            // 1 reads ApiName_14 and TradeIP_14.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // These entries take QuoteIP from separate QuoteIP_n entries (QuoteIP_2, then
            // QuoteIP_3), so the quote address can differ from the trade address.
            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LanguagePackage.BelsaVik_ApiName_14,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_14,
                QuoteIP = LanguagePackage.BelsaVik_QuoteIP_2,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });

            CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LanguagePackage.BelsaVik_ApiName_15,
                TradeIP = LanguagePackage.BelsaVik_TradeIP_15,
                QuoteIP = LanguagePackage.BelsaVik_QuoteIP_3,
                DisplayIP = LanguagePackage.BelsaVik_DispalyIP_1
            });

        }
    }
}
