/*
 * Builds the ICompany record for TorlaRio: one WindowsTrade counter whose API list is filled by
 * fourteen sequential Add calls. Counter identity, credentials and every trade and quote address
 * come from Category_Paraments.TorlaRio, while the fourteen ApiName values are literals written in
 * the constructor. AppID and CompanyType are not assigned.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 光大证券
    /// </summary>
    public class TorlaRio : ICompany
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
        /// 光大
        /// </summary>
        public TorlaRio()
        {
            // All identifying values come from Category_Paraments.TorlaRio, so changing an ID, name
            // or address there changes it for every TorlaRio instance. This constructor only picks
            // and arranges those values.
            this.CompanyID = Category_Paraments.TorlaRio.TorlaRioCompanyID;
            this.Category = Category_Paraments.TorlaRio.test;
            this.CompanyName = Category_Paraments.TorlaRio.TorlaRioCompanyName;
            // Because there is a single counter, CounterList[0] is the only index the ApiInfos
            // code below can use.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    CounterID=1,
                    CounterName=Category_Paraments.TorlaRio.TorlaRioCounterName,
                    CounterType=CounterType.WindowsTrade,
                    BrokerID=Category_Paraments.TorlaRio.BrokerID,
                    AuthCode=Category_Paraments.TorlaRio.TorlaRioAuthCode
                }
            };
            // The empty list is created first so that the Add calls which follow fill it in order.
            // Each entry's position in the list is its ApiID minus one; for example, ApiID 6 lands
            // at index 5.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // ApiName here is a literal, so changing the displayed name means editing this line.
            // Only the two addresses are read from Category_Paraments.TorlaRio.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName="SOPT_5.0", TradeIP = Category_Paraments.TorlaRio.sopt_50_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_50_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = "SOPT_6.3", TradeIP = Category_Paraments.TorlaRio.sopt_63_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_63_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = "SOPT_6.5", TradeIP = Category_Paraments.TorlaRio.sopt_65_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_65_TorlaRioQuoteIP });
            // Entries 4, 5 and 7 share the SOPT_6.5 prefix and differ only by the bracketed
            // suffix, so code matching on ApiName has to compare the full string, not a prefix.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = "SOPT_6.5(1.0.22)", TradeIP = Category_Paraments.TorlaRio.sopt_6522_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_6522_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 5, ApiName = "SOPT_6.5(1.0.19)", TradeIP = Category_Paraments.TorlaRio.sopt_6519_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_6519_TorlaRioQuoteIP });
            // This entry's name and address fields carry Test, but it goes into the same list as
            // the others, between ApiID 5 and ApiID 7.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 6, ApiName = "SOPT_6.5测试", TradeIP = Category_Paraments.TorlaRio.sopt_65Test_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_65Test_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 7, ApiName = "SOPT_6.5(1.0.15)", TradeIP = Category_Paraments.TorlaRio.sopt_6515_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.sopt_6515_TorlaRioQuoteIP });
            // From ApiID 8 the entries switch from sopt members to ustp members; ApiID 8 to 11 use
            // ustp_ fields.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 8, ApiName = "上期USTP_1.0.15", TradeIP = Category_Paraments.TorlaRio.ustp_1015_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.ustp_1015_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 9, ApiName = "上期USTP_1.0.19", TradeIP = Category_Paraments.TorlaRio.ustp_1019_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.ustp_1019_TorlaRioQuoteIP });
            // ApiID 10 differs from ApiID 9 only by the CP suffix in its name and by its own
            // ustp_1019CP address fields.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 10, ApiName = "上期USTP_1.0.19(CP)", TradeIP = Category_Paraments.TorlaRio.ustp_1019CP_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.ustp_1019CP_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 11, ApiName = "上期USTP_1.0.22", TradeIP = Category_Paraments.TorlaRio.ustp_1022_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.ustp_1022_TorlaRioQuoteIP });
            // ApiID 12 to 14 read fmustp_ fields and form the last group. A new entry appended
            // after them takes the next position, so it would need ApiID 15 for the index pattern
            // to hold.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 12, ApiName = "飞马USTP_1.0.15", TradeIP = Category_Paraments.TorlaRio.fmustp_1015_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.fmustp_1015_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 13, ApiName = "飞马USTP_1.0.19", TradeIP = Category_Paraments.TorlaRio.fmustp_1019_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.fmustp_1019_TorlaRioQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 14, ApiName = "飞马USTP_1.0.15(CP)", TradeIP = Category_Paraments.TorlaRio.fmustp_1015CP_TorlaRioTradeIP, QuoteIP = Category_Paraments.TorlaRio.fmustp_1015CP_TorlaRioQuoteIP });
        }
    }
}
