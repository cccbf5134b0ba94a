/*
 * Builds a two-counter futures company at construction. It sets the identity strings, adds both
 * counters, adds fifteen ordered API entries for counter 1 and ten for counter 2, and finally
 * appends one more entry to counter 1. Every string comes from a LoginStr.Instance getter, and
 * both counters read their broker ID and auth code from the same pair of getters. The last append
 * follows counter 2's block, so counter 1's list order follows insertion rather than the grouping
 * in the source. AppID and CompanyType are left at their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class GalreBex : ICompany
    {
        /// <summary>
        /// 类型
        /// </summary>
        private string category;
        /// <summary>
        /// 类型
        /// </summary>
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        /// <summary>
        /// CompanyID
        /// </summary>
        private string companyID;
        /// <summary>
        /// CompanyID
        /// </summary>
        public string CompanyID
        {
            get { return companyID; }
            set { companyID = value; }
        }

        /// <summary>
        /// CompanyName
        /// </summary>
        private string companyName;
        /// <summary>
        /// CompanyName
        /// </summary>
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        /// <summary>
        /// CounterList
        /// </summary>
        private List<Counter> counterList;
        /// <summary>
        /// CounterList
        /// </summary>
        public List<Counter> CounterList
        {
            // Returns the stored list by reference; the constructor leaves two counters in it,
            // each with a non-null ApiInfos.
            get { return counterList; }
            set { counterList = value; }
        }

        private string _appID;
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            get { return _appID; }
            // The constructor never assigns _appID, so this getter returns null on a fresh
            // GalreBex.
            set { _appID = value; }
        }
        /// <summary>
        /// 柜台类型
        /// </summary>
        private CompanyType companyType;
        /// <summary>
        /// 柜台类型
        /// </summary>
        public CompanyType CompanyType
        {
            // The constructor does not set this property, so it yields the enum's zero value until
            // assigned.
            get { return companyType; }
            set { companyType = value; }
        }
        /// <summary>
        /// Both counters are added before either ApiInfos list is created, because the later steps
        /// reach them by CounterList index and an index past Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public GalreBex()
        {
            // Category comes from the common getter that the other company classes also use; only
            // the ID and name are specific to this company.
            this.CompanyID = LoginStr.Instance.GalreBex_CompanyID();
            this.Category = LoginStr.Instance.CommonCategory();
            this.CompanyName = LoginStr.Instance.GalreBex_CompanyName();
          
            this.CounterList = new List<Counter>();
            // Counter 1 and counter 2 differ only in CounterID and name getter; both read their
            // broker ID and auth code from the same getters.
            this.CounterList.Add(new Counter()
            {
                CounterID = 1,
                CounterName = LoginStr.Instance.GalreBex_1_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.GalreBex_BrokerID(),
                AuthCode = LoginStr.Instance.GalreBex_AuthCode()
            });
            this.CounterList.Add(new Counter()
            {
                CounterID = 2,
                CounterName = LoginStr.Instance.GalreBex_2_CounterName(),
                CounterType = CounterType.Futures,
                BrokerID = LoginStr.Instance.GalreBex_BrokerID(),
                AuthCode = LoginStr.Instance.GalreBex_AuthCode()
            });
            // Counter has no constructor of its own, so ApiInfos is null until this assignment; an
            // Add before it would throw NullReferenceException.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // Entries 1 to 15 go in ascending ApiID order, so until the final append,
            // ApiInfos[i].ApiID on counter 1 equals i + 1.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LoginStr.Instance.API_ESUNNY_2(),
                TradeIP = LoginStr.Instance.GalreBex_Counter_1_API_ESUNNY_IP_Trade(),
                QuoteIP = LoginStr.Instance.GalreBex_Counter_1_API_ESUNNY_IP_MarketData()
            });
            // From here on, the address getters carry a Counter_1_ prefix without the company
            // name, unlike the ESUNNY_2 entry above.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID=2,
                ApiName =LoginStr.Instance.API_UFX(),
                TradeIP = LoginStr.Instance.Counter_1_API_UFX_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_UFX_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_SHH(),
                TradeIP = LoginStr.Instance.Counter_1_API_SHH_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_SHH_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LoginStr.Instance.API_SJLT(),
                TradeIP = LoginStr.Instance.Counter_1_API_SJLT_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_SJLT_IP_MarketData()
            });
            // ApiID 5 is at index 4; each of these blocks adds exactly one ApiInfo, holding a
            // name, a trade address and a quote address.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LoginStr.Instance.API_GMD(),
                TradeIP = LoginStr.Instance.Counter_1_API_GMD_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_GMD_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LoginStr.Instance.API_QZSPEED(),
                TradeIP = LoginStr.Instance.Counter_1_API_QZSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_QZSPEED_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName = LoginStr.Instance.API_HH(),
                TradeIP = LoginStr.Instance.Counter_1_API_HH_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_HH_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LoginStr.Instance.API_DAZHI(),
                TradeIP = LoginStr.Instance.Counter_1_API_DAZHI_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_DAZHI_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LoginStr.Instance.API_HJ(),
                TradeIP = LoginStr.Instance.Counter_1_API_HJ_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_HJ_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LoginStr.Instance.API_BLQH(),
                TradeIP = LoginStr.Instance.Counter_1_API_BLQH_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_BLQH_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 11,
                ApiName = LoginStr.Instance.API_JS(),
                TradeIP = LoginStr.Instance.Counter_1_API_JS_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_JS_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 12,
                ApiName = LoginStr.Instance.API_SH(),
                TradeIP = LoginStr.Instance.Counter_1_API_SH_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_SH_IP_MarketData()
            });
            // ApiID 13 is at index 12, and the ApiID = index + 1 pattern holds through the last
            // ordered entry.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 13,
                ApiName = LoginStr.Instance.API_DELAY_YB(),
                TradeIP = LoginStr.Instance.Counter_1_API_DELAY_YB_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_DELAY_YB_IP_MarketData()
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 14,
                ApiName = LoginStr.Instance.API_SP(),
                TradeIP = LoginStr.Instance.Counter_1_API_SP_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_SP_IP_MarketData()
            });
            // After this Add, counter 1 holds 15 entries; it reaches 16 only at the very end of
            // the constructor.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID=15,
                ApiName = LoginStr.Instance.API_QTDLYB(),
                TradeIP = LoginStr.Instance.Counter_1_API_QTDLYB_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_QTDLYB_IP_MarketData()

            });

            //第2个柜台的API
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            // Counter 2's ApiIDs restart at 1 in its own list, so ApiID 1 here is the ZD entry,
            // while ApiID 1 on counter 1 is the ESUNNY_2 entry.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 1,
                ApiName = LoginStr.Instance.API_ZD(),
                TradeIP = LoginStr.Instance.Counter_2_API_ZD_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ZD_IP_MarketData()
            });
            // Counter 2's entries are also added in ID order, so its ApiInfos[i].ApiID equals i +
            // 1, from 1 at index 0 to 10 at index 9.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 2,
                ApiName = LoginStr.Instance.API_COMSTAR(),
                TradeIP = LoginStr.Instance.Counter_2_API_COMSTAR_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_COMSTAR_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 3,
                ApiName = LoginStr.Instance.API_WY_XD(),
                TradeIP = LoginStr.Instance.Counter_2_API_WY_XD_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_WY_XD_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 4,
                ApiName = LoginStr.Instance.API_YEAR(),
                TradeIP = LoginStr.Instance.Counter_2_API_YEAR_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_YEAR_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 5,
                ApiName = LoginStr.Instance.API_THYSIT(),
                TradeIP = LoginStr.Instance.Counter_2_API_THYSIT_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_THYSIT_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 6,
                ApiName = LoginStr.Instance.API_ONETOALL(),
                TradeIP = LoginStr.Instance.Counter_2_API_ONETOALL_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ONETOALL_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 7,
                ApiName =  LoginStr.Instance.API_ZZSPEED(),
                TradeIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_MarketData()
            });

            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 8,
                ApiName = LoginStr.Instance.API_QZSPEED_2(),
                TradeIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_MarketData()
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 9,
                ApiName = LoginStr.Instance.API_GMD_2(),
                TradeIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_MarketData()
            });
            // Tenth and last entry for counter 2; nothing later in the constructor adds to
            // CounterList[1], so its count stays 10.
            this.CounterList[1].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 10,
                ApiName = LoginStr.Instance.API_ZKD(),
                TradeIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_2_API_ZZSPEED_IP_MarketData()
            });

            // This Add follows counter 2's block, so the entry lands at the end of counter 1's
            // list: index 15 with ApiID 16, for a final count of 16. Searching counter 1 by ApiID
            // finds it, and iterating that list reaches it last.
            this.CounterList[0].ApiInfos.Add(new ApiInfo()
            {
                ApiID = 16,
                ApiName = LoginStr.Instance.API_SH(),
                TradeIP = LoginStr.Instance.Counter_1_API_DAZHI_FG_IP_Trade(),
                QuoteIP = LoginStr.Instance.Counter_1_API_DAZHI_FG_IP_MarketData()
            });

        }
    }
}
