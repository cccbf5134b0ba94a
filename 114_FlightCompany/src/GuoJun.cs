/*
 * Builds the ICompany record for GuoJun with two counters, attaching a long API list to the first
 * and a short one to the second. The constructor reads every identifier, credential, API name and
 * address from Category_Paraments.GuoJun and only arranges them. It does no checking, so whatever
 * those members hold is passed through as is. API lists are attached by index after the counter
 * list is built, which ties each list to the counter at that position.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 国君
    /// </summary>
    public class GuoJun : ICompany
    {
        /// <summary>
        /// 期货公司分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 公司编码
        /// </summary>
        public string CompanyID { get; set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 柜台设置
        /// </summary>
        public List<Counter> CounterList { get; set; }

        /// <summary>
        /// API账号AppID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 公司类型
        /// </summary>
        public CompanyType CompanyType { get; set; }

        /// <summary>
        /// 国君
        /// </summary>
        public GuoJun()
        {
            // AppID and CompanyType are never set here and are left for callers to assign.
            this.CompanyID = Category_Paraments.GuoJun.GuoJunCompanyID;
            // Category and CompanyName are copied as read, with no null or empty check.
            this.Category = Category_Paraments.GuoJun.test;
            this.CompanyName = Category_Paraments.GuoJun.GuoJunCompanyName;
            // Both counters are CounterType.WindowsTrade, including the one named from
            // GuoJunMobileCounterName. Both take the same BrokerID and the AuthCode member, which
            // is named without the GuoJun prefix used by the other fields.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    // CounterID 1 is at index 0 and CounterID 2 at index 1. The ApiInfos
                    // assignments below index by position, so reordering these initializers would
                    // swap the two API lists between the counters.
                    CounterID = 1,
                    CounterName = Category_Paraments.GuoJun.GuoJunPCCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GuoJun.BrokerID,
                    AuthCode = Category_Paraments.GuoJun.AuthCode
                },
                new Counter{
                    CounterID = 2,
                    CounterName = Category_Paraments.GuoJun.GuoJunMobileCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GuoJun.BrokerID,
                    AuthCode = Category_Paraments.GuoJun.AuthCode
                }
            };
            // The first counter gets nineteen entries with ApiID 1 to 19 in list order. ApiIDs 1
            // to 10 use sopt members, 11 to 18 use members containing ustp, and 19 uses
            // wszx_StarLink_1022_round2. An entry's ApiID is therefore its index plus one; for
            // example, ApiID 11 is at index 10. The ApiID values are typed in, not computed, so
            // inserting an entry mid-list without renumbering would break that match.
            this.CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo { ApiID = 1, ApiName = Category_Paraments.GuoJun.sopt_50Name, TradeIP = Category_Paraments.GuoJun.sopt_50_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_50_GuoJunQuoteIP},
                new ApiInfo { ApiID = 2, ApiName = Category_Paraments.GuoJun.sopt_53Name, TradeIP = Category_Paraments.GuoJun.sopt_53_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_53_GuoJunQuoteIP},
                new ApiInfo { ApiID = 3, ApiName = Category_Paraments.GuoJun.sopt_54Name, TradeIP = Category_Paraments.GuoJun.sopt_54_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_54_GuoJunQuoteIP },
                new ApiInfo { ApiID = 4, ApiName = Category_Paraments.GuoJun.sopt_6522Name, TradeIP = Category_Paraments.GuoJun.sopt_6522_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6522_GuoJunQuoteIP},
                new ApiInfo { ApiID = 5, ApiName = Category_Paraments.GuoJun.sopt_6519Name, TradeIP = Category_Paraments.GuoJun.sopt_6519_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6519_GuoJunQuoteIP },
                new ApiInfo { ApiID = 6, ApiName = Category_Paraments.GuoJun.sopt_6515_CPName, TradeIP = Category_Paraments.GuoJun.sopt_6515_CP_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6515_CP_GuoJunQuoteIP},
                new ApiInfo { ApiID = 7, ApiName = Category_Paraments.GuoJun.sopt_6515Name, TradeIP = Category_Paraments.GuoJun.sopt_6515_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6515_GuoJunQuoteIP },
                new ApiInfo { ApiID = 8, ApiName = Category_Paraments.GuoJun.sopt_RZRKName, TradeIP = Category_Paraments.GuoJun.sopt_RZRK_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_RZRK_GuoJunQuoteIP},
                new ApiInfo { ApiID = 9, ApiName = Category_Paraments.GuoJun.sopt_6534_SP2Name, TradeIP = Category_Paraments.GuoJun.sopt_6534_SP2_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6534_SP2_GuoJunQuoteIP},
                new ApiInfo { ApiID = 10, ApiName = Category_Paraments.GuoJun.sopt_6534Name, TradeIP = Category_Paraments.GuoJun.sopt_6534_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.sopt_6534_GuoJunQuoteIP },
                new ApiInfo { ApiID = 11, ApiName = Category_Paraments.GuoJun.ustp_1015Name, TradeIP = Category_Paraments.GuoJun.ustp_1015_GGuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ustp_1015_GGuoJunQuoteIP },
                new ApiInfo { ApiID = 12, ApiName = Category_Paraments.GuoJun.ustp_py_StarLinkName, TradeIP = Category_Paraments.GuoJun.ustp_py_StarLink_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ustp_py_StarLink_GuoJunQuoteIP },
                new ApiInfo { ApiID = 13, ApiName = Category_Paraments.GuoJun.fm_ustp_py_StarLink_485Name, TradeIP = Category_Paraments.GuoJun.fm_ustp_py_StarLink_485_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.fm_ustp_py_StarLink_485_GuoJunQuoteIP},
                new ApiInfo { ApiID = 14, ApiName = Category_Paraments.GuoJun.ustp_1022Name, TradeIP = Category_Paraments.GuoJun.ustp_1022_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ustp_1022_GuoJunQuoteIP},
                new ApiInfo { ApiID = 15, ApiName = Category_Paraments.GuoJun.ustp_RZRKName, TradeIP = Category_Paraments.GuoJun.ustp_RZRK_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ustp_RZRK_GuoJunQuoteIP},
                new ApiInfo { ApiID = 16, ApiName = Category_Paraments.GuoJun.ustp_6534_SP2Name, TradeIP = Category_Paraments.GuoJun.ustp_6534_SP2_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ustp_6534_SP2_GuoJunQuoteIP},
                new ApiInfo { ApiID = 17, ApiName = Category_Paraments.GuoJun.wszx_ustp_py_StarLink_845Name, TradeIP = Category_Paraments.GuoJun.wszx_ustp_py_StarLink_845_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.wszx_ustp_py_StarLink_845_GuoJunQuoteIP},
                new ApiInfo { ApiID = 18, ApiName = Category_Paraments.GuoJun.wszx_fm_ustp_py_StarLink_946_570Name, TradeIP = Category_Paraments.GuoJun.wszx_fm_ustp_py_StarLink_946_570_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.wszx_fm_ustp_py_StarLink_946_570_GuoJunQuoteIP},
                new ApiInfo { ApiID = 19, ApiName = Category_Paraments.GuoJun.wszx_StarLink_1022_round2Name, TradeIP = Category_Paraments.GuoJun.wszx_StarLink_1022_round2_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.wszx_StarLink_1022_round2_GuoJunQuoteIP}
            };

            // The second counter gets only two ctp entries, numbered again from 1. ApiID 1 here is
            // ctp_py_StarLink, while ApiID 1 on CounterList[0] is sopt_50, so a lookup needs both
            // CounterID and ApiID.
            this.CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo { ApiID = 1, ApiName = Category_Paraments.GuoJun.ctp_py_StarLinkName, TradeIP = Category_Paraments.GuoJun.ctp_py_StarLink_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ctp_py_StarLink_GuoJunQuoteIP},
                new ApiInfo { ApiID = 2, ApiName = Category_Paraments.GuoJun.ctp_StarLink_RZRKName, TradeIP = Category_Paraments.GuoJun.ctp_StarLink_RZRK_GuoJunTradeIP, QuoteIP = Category_Paraments.GuoJun.ctp_StarLink_RZRK_GuoJunQuoteIP}
            };
        }
    }
}
