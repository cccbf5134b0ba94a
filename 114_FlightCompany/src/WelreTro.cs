/*
 * Builds the connection profile for a third company in the constructor, reading all values from
 * Util.Config.Instance keys with the GF prefix. Two server counters share one broker ID and auth
 * code; the first gets twenty-eight ApiInfo endpoints and the second ten, each list numbered from
 * 1. In every entry the name and host keys carry the same exchange and suffix, and TradeIP and
 * QuoteIP share one host. Values are read once per instance, so later config edits reach only
 * objects built afterwards.
 */
using System.Collections.Generic;
namespace Flight.Company
{
    /// <summary>
    /// 广发数字单元
    /// </summary>
    public class WelreTro : ICompany
    {
        private string category;
        private string companyId;
        private string companyName;
        private List<Counter> counterList;
        /// <summary>
        /// Plain get/set properties with no checks; replacing or nulling CounterList drops both
        /// counters built below.
        /// </summary>
        public string Category { get => category; set => category = value; }
        public string CompanyID { get => companyId; set => companyId = value; }
        public string CompanyName { get => companyName; set => companyName = value; }
        public List<Counter> CounterList { get => counterList; set => counterList = value; }
        /// <summary>
        /// GFAppID is also the initial AppID of HaiTong and HuaTai, so all three profiles begin
        /// with this one value.
        /// </summary>
        private string appId = Util.Config.Instance.GFAppID;
        public string AppID { get => appId; set => appId = value; }
        /// <summary>
        /// Starts as CompanyType.Crack like the other profiles; only the setter changes it.
        /// </summary>
        private CompanyType companyType = CompanyType.Crack;
        public CompanyType CompanyType { get => companyType; set => companyType = value; }
        /// <summary>
        /// Runs after the two field initializers; the order inside matters because the ApiInfos
        /// assignments index CounterList[0] and CounterList[1], which exist only after both Add
        /// calls.
        /// </summary>
        public WelreTro()
        {
            // CompanyID, Category and CompanyName each read a GF-prefixed key, whereas HuaTai's
            // category key is shared with HaiTong.
            this.CompanyID = Util.Config.Instance.GFCompanyID;
            this.Category = Util.Config.Instance.GFCategory;
            this.CompanyName = Util.Config.Instance.GFCompanyName;
            // A fresh list per instance, so counters added here are not shared between WelreTro
            // objects.
            this.CounterList = new List<Counter>();
            // First counter, CounterID 1 at index 0, named from the _L6 key; it receives the
            // twenty-eight-entry list below.
            this.CounterList.Add(new Counter
            {
                CounterID = 1,
                CounterName = Util.Config.Instance.GFCounterName_L6,
                CounterType = Base.CounterType.Server,
                BrokerID = Util.Config.Instance.GFBrokerID,
                AuthCode = Util.Config.Instance.GFAuthCode,
            });
            // Second counter, CounterID 2 at index 1, named from the _SIM key but sharing
            // GFBrokerID and GFAuthCode with the first, so both counters carry identical broker
            // values.
            this.CounterList.Add(new Counter
            {
                CounterID = 2,
                CounterName = Util.Config.Instance.GFCounterName_SIM,
                CounterType = Base.CounterType.Server,
                BrokerID = Util.Config.Instance.GFBrokerID,
                AuthCode = Util.Config.Instance.GFAuthCode,
            });
            // ApiInfos is assigned here before any Add; the Counter initializers above do not set
            // it.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // Within ApiIDs 1 to 12 entries come in pairs per exchange in the order SHFE, DCE,
            // CZCE, CFFEX, INE, XXX, with odd IDs on L12Q and even IDs on 17270Q; ApiID 7 gives
            // (7+1)/2 = 4, the fourth exchange CFFEX, and being odd it is L12Q.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 1,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_SHFE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 2,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_SHFE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 3,
                ApiName = Util.Config.Instance.GFApiName_6_DCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_DCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 4,
                ApiName = Util.Config.Instance.GFApiName_6_DCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_DCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_DCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 5,
                ApiName = Util.Config.Instance.GFApiName_6_CZCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 6,
                ApiName = Util.Config.Instance.GFApiName_6_CZCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_CZCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 7,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_CFFEX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 8,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_CFFEX_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_CFFEX_17270Q,
            });
            // ApiIDs 9 and 10 are the INE pair, (9+1)/2 = 5; HuaTai reads the same GFApiName_6_INE
            // keys as names for its ApiIDs 11 and 12.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 9,
                ApiName = Util.Config.Instance.GFApiName_6_INE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_INE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_INE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 10,
                ApiName = Util.Config.Instance.GFApiName_6_INE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_INE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_INE_17270Q,
            });
            // ApiIDs 11 and 12 use the _6_XXX keys, which HuaTai reads as names for its ApiIDs 13
            // and 14.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 11,
                ApiName = Util.Config.Instance.GFApiName_6_XXX_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_XXX_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_XXX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 12,
                ApiName = Util.Config.Instance.GFApiName_6_XXX_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_6_XXX_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_6_XXX_17270Q,
            });
            // ApiIDs 13 to 24 repeat the same six-exchange pairing with SIM_ keys, so subtract 12
            // and apply the same rule: ApiID 19 gives 7, then (7+1)/2 = 4, CFFEX, odd, L12Q.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 13,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_SHFE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 14,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_SHFE_17270Q,
            });
            // Several SIM name keys in this group, this one included, are also read by HuaTai for
            // its own entries, so renaming them in config affects both profiles.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 15,
                ApiName = Util.Config.Instance.GFApiName_SIM_DCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_DCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 16,
                ApiName = Util.Config.Instance.GFApiName_SIM_DCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_DCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_DCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 17,
                ApiName = Util.Config.Instance.GFApiName_SIM_CZCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 18,
                ApiName = Util.Config.Instance.GFApiName_SIM_CZCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_CZCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 19,
                ApiName = Util.Config.Instance.GFApiName_SIM_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_CFFEX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 20,
                ApiName = Util.Config.Instance.GFApiName_SIM_CFFEX_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_CFFEX_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_CFFEX_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 21,
                ApiName = Util.Config.Instance.GFApiName_SIM_INE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_INE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_INE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 22,
                ApiName = Util.Config.Instance.GFApiName_SIM_INE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_INE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_INE_17270Q,
            });
            // ApiIDs 23 and 24 use the SIM_XXX keys, which neither HaiTong nor HuaTai reads.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 23,
                ApiName = Util.Config.Instance.GFApiName_SIM_XXX_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_XXX_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_XXX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 24,
                ApiName = Util.Config.Instance.GFApiName_SIM_XXX_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_XXX_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_XXX_17270Q,
            });
            // ApiIDs 25 to 28 break the odd/even pattern: they pair SHFE and INE with the 970114
            // and 161660_SA2 suffixes, in the order SHFE 970114, SHFE 161660_SA2, INE 970114, INE
            // 161660_SA2.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 25,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_970114,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_SHFE_970114,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_SHFE_970114,
            });
            // The 161660_SA2 keys are read only by this profile among the three.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 26,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_161660_SA2,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_SHFE_161660_SA2,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_SHFE_161660_SA2,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 27,
                ApiName = Util.Config.Instance.GFApiName_SIM_INE_970114,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_INE_970114,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_INE_970114,
            });
            // Last entry of the first counter, leaving twenty-eight items before the second
            // counter's list is started.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 28,
                ApiName = Util.Config.Instance.GFApiName_SIM_INE_161660_SA2,
                TradeIP = Util.Config.Instance.GFApiHost_SIM_INE_161660_SA2,
                QuoteIP = Util.Config.Instance.GFApiHost_SIM_INE_161660_SA2,
            });
            // The second counter's list restarts at ApiID 1, so an ApiID alone does not tell which
            // counter's endpoint is meant; ApiID 1 here reads a 7270 host key, not the _6_ key of
            // the first counter's ApiID 1.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            // These ten entries follow the same odd/even pairing over SHFE, DCE, CZCE, CFFEX and
            // INE only, with no XXX pair; ApiID 9 gives (9+1)/2 = 5, INE, odd, L12Q.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 1,
                ApiName = Util.Config.Instance.GFApiName_7270_SHFE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_SHFE_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 2,
                ApiName = Util.Config.Instance.GFApiName_7270_SHFE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_SHFE_17270Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 3,
                ApiName = Util.Config.Instance.GFApiName_7270_DCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_DCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_DCE_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 4,
                ApiName = Util.Config.Instance.GFApiName_7270_DCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_DCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_DCE_17270Q,
            });
            // HuaTai's second counter stops at five entries, while this list goes on to cover
            // CZCE, CFFEX and INE.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 5,
                ApiName = Util.Config.Instance.GFApiName_7270_CZCE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_CZCE_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 6,
                ApiName = Util.Config.Instance.GFApiName_7270_CZCE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_CZCE_17270Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 7,
                ApiName = Util.Config.Instance.GFApiName_7270_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_CFFEX_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 8,
                ApiName = Util.Config.Instance.GFApiName_7270_CFFEX_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_CFFEX_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_CFFEX_17270Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 9,
                ApiName = Util.Config.Instance.GFApiName_7270_INE_L12Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_INE_L12Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_INE_L12Q,
            });
            // Final entry; the second counter ends with ten items, and ApiID 10 is INE 17270Q,
            // checked by (10+1)/2 = 5 with integer division and an even ID.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 10,
                ApiName = Util.Config.Instance.GFApiName_7270_INE_17270Q,
                TradeIP = Util.Config.Instance.GFApiHost_7270_INE_17270Q,
                QuoteIP = Util.Config.Instance.GFApiHost_7270_INE_17270Q,
            });
        }
    }
}
