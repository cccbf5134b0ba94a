/*
 * Builds a fixed connection profile for one company entirely inside the constructor, reading every
 * value from the Util.Config.Instance singleton. The profile holds identity strings, one server
 * counter carrying a broker ID and auth code, and fourteen ApiInfo endpoints attached to that
 * counter. Values are read once when an instance is created, so a config change made later reaches
 * only objects built after it. Callers see the result through the ICompany properties, which are
 * plain get/set wrappers with no checks.
 */
using System.Collections.Generic;
namespace Flight.Company
{
    /// <summary>
    /// 海通数字单元
    /// </summary>
    public class HaiTong : ICompany
    {
        private string category;
        private string companyId;
        private string companyName;
        private List<Counter> counterList;
        /// <summary>
        /// The setters accept any value, including null; replacing CounterList after construction
        /// discards the counter and endpoints built below.
        /// </summary>
        public string Category { get => category; set => category = value; }
        public string CompanyID { get => companyId; set => companyId = value; }
        public string CompanyName { get => companyName; set => companyName = value; }
        public List<Counter> CounterList { get => counterList; set => counterList = value; }
        /// <summary>
        /// Initialized from GFAppID, the same key WelreTro and HuaTai read, so all three profiles
        /// start with one AppID value unless a caller sets this property.
        /// </summary>
        private string appId = Util.Config.Instance.GFAppID;
        public string AppID { get => appId; set => appId = value; }
        /// <summary>
        /// Every new instance starts as CompanyType.Crack; the property is the only way to change
        /// it afterwards.
        /// </summary>
        private CompanyType companyType = CompanyType.Crack;
        public CompanyType CompanyType { get => companyType; set => companyType = value; }
        /// <summary>
        /// The field initializers for appId and companyType have already run when this body starts,
        /// so only the remaining members are filled here.
        /// </summary>
        public HaiTong()
        {
            // HTCategory is also read by HuaTai, so these two profiles share one category value
            // while their IDs and names come from separate keys.
            this.CompanyID = Util.Config.Instance.HTCompanyID;
            this.Category = Util.Config.Instance.HTCategory;
            this.CompanyName = Util.Config.Instance.HTCompanyName;
            // A fresh list per instance, so counters added here are never shared between HaiTong
            // objects.
            this.CounterList = new List<Counter>();
            // The single counter gets CounterID 1; the code below reaches it through
            // CounterList[0], which depends on this Add running before any ApiInfos assignment.
            this.CounterList.Add(new Counter
            {
                CounterID = 1,
                CounterName = Util.Config.Instance.HTCounterName,
                CounterType = Base.CounterType.Server,
                BrokerID = Util.Config.Instance.HTBrokerID,
                AuthCode = Util.Config.Instance.HTAuthCode,
            });
            // Entries here are grouped by suffix rather than by exchange. 1 to 4 are L12Q for
            // SHFE, DCE, CZCE and SH; 5 to 8 are 17270Q for the same four; 9 to 12 are the SIM
            // L12Q set; 13 and 14 are SIM 17270Q for SHFE and DCE only. The same ApiID therefore
            // means a different exchange than in the other profiles: ApiID 2 is DCE L12Q here but
            // SHFE 17270Q in WelreTro.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // ApiIDs are written by hand in ascending order with no gaps, so ApiID n ends up at
            // index n-1 of ApiInfos; for example ApiID 6 sits at index 5.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 1,
                ApiName = Util.Config.Instance.HTApiName_SHFE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SHFE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 2,
                ApiName = Util.Config.Instance.HTApiName_DCE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_DCE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 3,
                ApiName = Util.Config.Instance.HTApiName_CZCE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 4,
                ApiName = Util.Config.Instance.HTApiName_SH_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SH_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SH_L12Q,
            });
            // Each entry passes the same host key to TradeIP and QuoteIP, so editing one host in
            // config moves both the trade and the quote connection of that entry.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 5,
                ApiName = Util.Config.Instance.HTApiName_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SHFE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 6,
                ApiName = Util.Config.Instance.HTApiName_DCE_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_DCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 7,
                ApiName = Util.Config.Instance.HTApiName_CZCE_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_CZCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 8,
                ApiName = Util.Config.Instance.HTApiName_SH_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_SH_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SH_17270Q,
            });
            // The SIM entries read their own config properties, so each can point at a different
            // host from the non-SIM entry with the same exchange and suffix.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 9,
                ApiName = Util.Config.Instance.HTApiName_SIM_SHFE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_SHFE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 10,
                ApiName = Util.Config.Instance.HTApiName_SIM_DCE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_DCE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 11,
                ApiName = Util.Config.Instance.HTApiName_SIM_CZCE_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 12,
                ApiName = Util.Config.Instance.HTApiName_SIM_SH_L12Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_SH_L12Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_SH_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 13,
                ApiName = Util.Config.Instance.HTApiName_SIM_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_SHFE_17270Q,
            });
            // This is the last entry, so ApiInfos ends with fourteen items and no ApiID above 14
            // exists in this profile.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 14,
                ApiName = Util.Config.Instance.HTApiName_SIM_DCE_17270Q,
                TradeIP = Util.Config.Instance.HTApiHost_SIM_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTApiHost_SIM_DCE_17270Q,
            });
        }
    }
}
