/*
 * Builds the ICompany record for GuanTong with two counters whose API lists are filled by index
 * after the counter list exists. Identifiers, credentials and every API name and address are read
 * from Category_Paraments.GuanTong, while AppID and CompanyType are left unassigned.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 冠通
    /// </summary>
    public class GuanTong : ICompany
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
        /// 冠通
        /// </summary>
        public GuanTong()
        {
            this.CompanyID = Category_Paraments.GuanTong.GuanTongCompanyID;
            this.Category = Category_Paraments.GuanTong.test;
            this.CompanyName = Category_Paraments.GuanTong.GuanTongCompanyName;
            // Both counters are typed CounterType.MobileTrade, including the one whose name comes
            // from GuanTongWindowsCounterName, and both share one BrokerID and AuthCode.
            this.CounterList = new List<Counter>()
            {
                new Counter{
                    // Counter order matters. CounterID 1 sits at CounterList[0] and receives the
                    // first API list below, and CounterID 2 sits at CounterList[1] and receives
                    // the second.
                    CounterID=1,
                    CounterName=Category_Paraments.GuanTong.GuanTongMobileCounterName,
                    CounterType=CounterType.MobileTrade,
                    BrokerID=Category_Paraments.GuanTong.BrokerID,
                    AuthCode=Category_Paraments.GuanTong.GuanTongAuthCode
                },
                new Counter{
                    CounterID = 2,
                    CounterName=Category_Paraments.GuanTong.GuanTongWindowsCounterName,
                    CounterType=CounterType.MobileTrade,
                    BrokerID=Category_Paraments.GuanTong.BrokerID,
                    AuthCode=Category_Paraments.GuanTong.GuanTongAuthCode
                }
            };
            //移动版
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each Add appends, so list position follows call order. ApiID is typed in by hand,
            // and it equals position plus one only because the calls run from 1 to 4.
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID =1, ApiName = Category_Paraments.GuanTong.sopt_50Name, TradeIP=Category_Paraments.GuanTong.sopt_50_GuanTongMobileTradeIP, QuoteIP=Category_Paraments.GuanTong.sopt_50_GuanTongMobileQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = Category_Paraments.GuanTong.sopt_53Name, TradeIP = Category_Paraments.GuanTong.sopt_53_GuanTongMobileTradeIP, QuoteIP = Category_Paraments.GuanTong.sopt_53_GuanTongMobileQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = Category_Paraments.GuanTong.sopt_6522Name, TradeIP = Category_Paraments.GuanTong.sopt_6522_GuanTongMobileTradeIP, QuoteIP = Category_Paraments.GuanTong.sopt_6522_GuanTongMobileQuoteIP });
            this.CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = Category_Paraments.GuanTong.sopt_6519Name, TradeIP = Category_Paraments.GuanTong.sopt_6519_GuanTongMobileTradeIP, QuoteIP = Category_Paraments.GuanTong.sopt_6519_GuanTongMobileQuoteIP });
            // A fresh list replaces whatever ApiInfos the second counter held, so that counter
            // ends with exactly the four entries added below.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            // This counter's address fields carry no Mobile suffix, unlike those of
            // CounterList[0]. Its list mixes ustp entries with one sopt entry at ApiID 4.
            this.CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = Category_Paraments.GuanTong.ustp_1015Name, TradeIP=Category_Paraments.GuanTong.ustp_1015_GuanTongTradeIP, QuoteIP= Category_Paraments.GuanTong.ustp_1015_GuanTongQuoteIP });
            this.CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = Category_Paraments.GuanTong.ustp_py_StarLinkName, TradeIP=Category_Paraments.GuanTong.ustp_py_StarLink_GuanTongTradeIP, QuoteIP=Category_Paraments.GuanTong.ustp_py_StarLink_GuanTongQuoteIP });
            this.CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = Category_Paraments.GuanTong.ustp_qh_py_StarLink_485Name, TradeIP=Category_Paraments.GuanTong.ustp_qh_py_StarLink_485_GuanTongTradeIP, QuoteIP=Category_Paraments.GuanTong.ustp_qh_py_StarLink_485_GuanTongQuoteIP });
            // Both counters have four entries, but ApiID 4 means sopt_6519 on CounterList[0] and
            // sopt_6515_1005 here, so a lookup needs the counter as well as the ApiID.
            this.CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = Category_Paraments.GuanTong.sopt_6515_1005Name, TradeIP=Category_Paraments.GuanTong.sopt_6515_1005_GuanTongTradeIP, QuoteIP=Category_Paraments.GuanTong.sopt_6515_1005_GuanTongQuoteIP });
        }
    }
}
