/*
 * Builds the ICompany record for GuoFu: one WindowsTrade counter holding two API entries, with
 * identifiers and addresses read from Category_Paraments.GuoFu.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 国富
    /// </summary>
    public class GuoFu : ICompany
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
        /// 国富
        /// </summary>
        public GuoFu()
        {
            this.CompanyID = Category_Paraments.GuoFu.GuoFuCompanyID;
            this.Category = Category_Paraments.GuoFu.test;
            this.CompanyName = Category_Paraments.GuoFu.GuoFuCompanyName;
            // With only one counter, CounterList[0] is the only valid index. AppID and CompanyType
            // are left unassigned.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    // CounterID 1 matches its position at index 0.
                    CounterID=1,
                    CounterName=Category_Paraments.GuoFu.GuoFuCounterName,
                    CounterType=CounterType.WindowsTrade,
                    BrokerID=Category_Paraments.GuoFu.BrokerID,
                    AuthCode=Category_Paraments.GuoFu.GuoFuAuthCode
                }
            };
            // The two ApiName values are string literals written here, while the trade and quote
            // addresses come from Category_Paraments.GuoFu, so renaming an API means editing this
            // constructor. ApiID 1 and 2 follow list order.
            this.CounterList[0].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName="SOPT_5.0", TradeIP=Category_Paraments.GuoFu.sopt_50_GuoFuTradeIP, QuoteIP=Category_Paraments.GuoFu.sopt_50_GuoFuQuoteIP },
                new ApiInfo{ ApiID = 2, ApiName="USTP_1.0.15", TradeIP=Category_Paraments.GuoFu.ustp_1015_GuoFuTradeIP, QuoteIP=Category_Paraments.GuoFu.ustp_1015_GuoFuQuoteIP  }
            };
        }
    }
}
