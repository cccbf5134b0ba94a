/*
 * Builds a fixed ICompany description with four trading counters, each carrying its own list of
 * API entries that pair a name with a trade address and a quote address. The constructor is the
 * only logic. It copies the company identifiers from Category_Paraments.GaldaTia, builds the
 * counter list, then attaches an ApiInfo list to each counter by list index. No value is checked;
 * each one is passed through as read. Callers get a fully populated object once construction
 * returns, and every property stays publicly settable afterward.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 国金
    /// </summary>
    public class GaldaTia : ICompany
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
        /// 国金
        /// </summary>
        public GaldaTia()
        {
            // Values come from Category_Paraments.GaldaTia. AppID and CompanyType are not assigned.
            this.CompanyID = Category_Paraments.GaldaTia.GaldaTiaCompanyID;
            this.Category = Category_Paraments.GaldaTia.test;
            this.CompanyName = Category_Paraments.GaldaTia.GaldaTiaCompanyName;
            // All four counters are typed CounterType.WindowsTrade and share one BrokerID and
            // AuthCode, even those whose names come from the Mobile, AppleDashi and AndroidDashi
            // fields. Code that filters counters by CounterType therefore sees all four as
            // WindowsTrade, and a credential change in Category_Paraments reaches all four.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    // CounterIDs run from 1 to 4 in list order, so CounterList[i] has CounterID i
                    // + 1. The ApiInfos assignments below rely on that order.
                    CounterID = 1,
                    CounterName = Category_Paraments.GaldaTia.GaldaTiaPCCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GaldaTia.BrokerID,
                    AuthCode = Category_Paraments.GaldaTia.GaldaTiaAuthCode
                },
                new Counter{
                    CounterID = 2,
                    CounterName = Category_Paraments.GaldaTia.GaldaTiaMobileCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GaldaTia.BrokerID,
                    AuthCode = Category_Paraments.GaldaTia.GaldaTiaAuthCode
                },
                new Counter{
                    CounterID = 3,
                    CounterName = Category_Paraments.GaldaTia.GaldaTiaAppleDashiCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GaldaTia.BrokerID,
                    AuthCode = Category_Paraments.GaldaTia.GaldaTiaAuthCode
                },
                new Counter{
                    CounterID = 4,
                    CounterName = Category_Paraments.GaldaTia.GaldaTiaAndroidDashiCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.GaldaTia.BrokerID,
                    AuthCode = Category_Paraments.GaldaTia.GaldaTiaAuthCode
                }
            };
            // The PC counter gets six APIs with ApiID 1 to 6. ApiID restarts at 1 for each
            // counter, so an ApiID is unique only together with its CounterID.
            this.CounterList[0].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName = Category_Paraments.GaldaTia.sopt_63Name, TradeIP=Category_Paraments.GaldaTia.sopt_63_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_63_GaldaTiaPCQuoteIP },
                new ApiInfo{ ApiID = 2, ApiName = Category_Paraments.GaldaTia.sopt_65Name, TradeIP=Category_Paraments.GaldaTia.sopt_65_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_65_GaldaTiaPCQuoteIP  },
                new ApiInfo{ ApiID = 3, ApiName = Category_Paraments.GaldaTia.sopt_6520Name, TradeIP=Category_Paraments.GaldaTia.sopt_6520_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6520_GaldaTiaPCQuoteIP  },
                new ApiInfo{ ApiID = 4, ApiName = Category_Paraments.GaldaTia.ctp_py_StarLinkName, TradeIP=Category_Paraments.GaldaTia.ctp_py_StarLink_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.ctp_py_StarLink_GaldaTiaPCQuoteIP },
                new ApiInfo{ ApiID = 5, ApiName = Category_Paraments.GaldaTia.sopt_6515_ystName, TradeIP=Category_Paraments.GaldaTia.sopt_6515_yst_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6515_yst_GaldaTiaPCQuoteIP  },
                new ApiInfo{ ApiID = 6, ApiName = Category_Paraments.GaldaTia.sopt_6534Name, TradeIP=Category_Paraments.GaldaTia.sopt_6534_GaldaTiaPCTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6534_GaldaTiaPCQuoteIP  }
            };
            // The mobile counter repeats four of the PC APIs but in a different order, so the same
            // ApiID names different APIs across counters. ApiID 3 here is the sopt_6534 entry,
            // while ApiID 3 on CounterList[0] is sopt_6520.
            this.CounterList[1].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName = Category_Paraments.GaldaTia.sopt_63Name, TradeIP=Category_Paraments.GaldaTia.sopt_63_GaldaTiaMobileTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_63_GaldaTiaMobileQuoteIP },
                new ApiInfo{ ApiID = 2, ApiName = Category_Paraments.GaldaTia.sopt_65Name, TradeIP=Category_Paraments.GaldaTia.sopt_65_GaldaTiaMobileTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_65_GaldaTiaMobileQuoteIP },
                new ApiInfo{ ApiID = 3, ApiName = Category_Paraments.GaldaTia.sopt_6534Name, TradeIP=Category_Paraments.GaldaTia.sopt_6534_GaldaTiaMobileTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6534_GaldaTiaMobileQuoteIP },
                new ApiInfo{ ApiID = 4, ApiName = Category_Paraments.GaldaTia.sopt_6515_ystName, TradeIP=Category_Paraments.GaldaTia.sopt_6515_yst_GaldaTiaMobileTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6515_yst_GaldaTiaMobileQuoteIP }
            };
            // CounterList[2] holds CounterID 3. Its StarLink entry takes its name from
            // ctp_py_StarLink_AppleDashiName rather than the ctp_py_StarLinkName used on the PC
            // counter, so the two names are set independently.
            this.CounterList[2].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName = Category_Paraments.GaldaTia.ctp_py_StarLink_AppleDashiName, TradeIP=Category_Paraments.GaldaTia.ctp_py_StarLink_GaldaTiaAppleDashiTradeIP, QuoteIP=Category_Paraments.GaldaTia.ctp_py_StarLink_GaldaTiaAppleDashiQuoteIP  },
                new ApiInfo{ ApiID = 2, ApiName = Category_Paraments.GaldaTia.sopt_6515Name, TradeIP=Category_Paraments.GaldaTia.sopt_6515_GaldaTiaAppleDashiTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_6515_GaldaTiaAppleDashiQuoteIP  }
            };
            // CounterList[3] is the last index. No loop fills these lists, so a fifth counter
            // added to the initializer above would need its own assignment here.
            this.CounterList[3].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName = Category_Paraments.GaldaTia.sopt_LiteName, TradeIP=Category_Paraments.GaldaTia.sopt_Lite_GaldaTiaAndroidDashiTradeIP, QuoteIP=Category_Paraments.GaldaTia.sopt_Lite_GaldaTiaAndroidDashiQuoteIP },
                new ApiInfo{ ApiID = 2, ApiName = Category_Paraments.GaldaTia.ctp_py_StarLink_LiteName, TradeIP=Category_Paraments.GaldaTia.ctp_py_StarLink_Lite_GaldaTiaAndroidDashiTradeIP, QuoteIP=Category_Paraments.GaldaTia.ctp_py_StarLink_Lite_GaldaTiaAndroidDashiQuoteIP }
            };
        }
    }
}
