using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 国联
    /// </summary>
    public class DormeRen : ICompany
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
        /// 国联
        /// </summary>
        public DormeRen()
        {
            // Values come from Category_Paraments.DormeRen. AppID and CompanyType are not assigned.
            this.CompanyID = Category_Paraments.DormeRen.DormeRenCompanyID;
            this.Category = Category_Paraments.DormeRen.test;
            this.CompanyName = Category_Paraments.DormeRen.DormeRenCompanyName;
            // Unlike the other companies, these two counters do not share credentials. The mobile
            // counter has its own MobileBrokerID and DormeRenMobileAuthCode, so changing the PC
            // values leaves the mobile counter's values untouched.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    CounterID = 1,
                    CounterName = Category_Paraments.DormeRen.DormeRenPCCounterName,
                    CounterType = CounterType.WindowsTrade,
                    BrokerID = Category_Paraments.DormeRen.BrokerID,
                    AuthCode = Category_Paraments.DormeRen.DormeRenAuthCode
                },
                new Counter{
                    CounterID = 2,
                    CounterName = Category_Paraments.DormeRen.DormeRenMobileCounterName,
                    CounterType = CounterType.MobileTrade,
                    BrokerID = Category_Paraments.DormeRen.MobileBrokerID,
                    AuthCode = Category_Paraments.DormeRen.DormeRenMobileAuthCode
                }
            };
            // The PC counter has a single SOPT 5.0 entry at ApiID 1.
            this.CounterList[0].ApiInfos = new List<ApiInfo> {
                new ApiInfo{ ApiID = 1, ApiName=Category_Paraments.DormeRen.sopt_50Name, TradeIP=Category_Paraments.DormeRen.sopt_50_DormeRenPCTradeIP, QuoteIP=Category_Paraments.DormeRen.sopt_50_DormeRenPCQuoteIP  }
            };
            // The mobile counter's list starts empty and is filled by Add, with the same result as
            // the initializer form above. Its one entry is SOPT 6.3 at ApiID 1.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            this.CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName=Category_Paraments.DormeRen.sopt_63Name, TradeIP=Category_Paraments.DormeRen.sopt_63_DormeRenMobileTradeIP, QuoteIP=Category_Paraments.DormeRen.sopt_63_DormeRenMobileQuoteIP  });
        }
    }
}
