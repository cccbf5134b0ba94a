/*
 * Builds the connection profile for a second company in the constructor from Util.Config.Instance.
 * It creates two server counters that share one broker ID and auth code, gives the first forty
 * ApiInfo endpoints and the second five, and numbers the ApiIDs of each list from 1, so an ApiID
 * only identifies an endpoint together with its counter. Endpoint hosts all come from HTF-prefixed
 * keys, while many display names are read from GF-prefixed keys that WelreTro also uses. Values
 * are read once per instance; later config edits reach only new instances.
 */
using System.Collections.Generic;
namespace Flight.Company
{
    /// <summary>
    /// 华泰数字单元
    /// </summary>
    public class HuaTai : ICompany
    {
        private string category;
        private string companyId;
        private string companyName;
        private List<Counter> counterList;
        /// <summary>
        /// Plain properties with no validation; a caller can replace CounterList, or set it to
        /// null, and the two counters built in the constructor are then gone.
        /// </summary>
        public string Category { get => category; set => category = value; }
        public string CompanyID { get => companyId; set => companyId = value; }
        public string CompanyName { get => companyName; set => companyName = value; }
        public List<Counter> CounterList { get => counterList; set => counterList = value; }
        /// <summary>
        /// Read from GFAppID, the same key used by WelreTro and HaiTong, so this profile starts
        /// with their AppID unless a caller overrides it through AppID.
        /// </summary>
        private string appId = Util.Config.Instance.GFAppID;
        public string AppID { get => appId; set => appId = value; }
        /// <summary>
        /// New instances start as CompanyType.Crack, matching the other two profiles.
        /// </summary>
        private CompanyType companyType = CompanyType.Crack;
        public CompanyType CompanyType { get => companyType; set => companyType = value; }
        /// <summary>
        /// The body runs after the appId and companyType initializers and fills in everything else;
        /// the steps must keep their order because later lines index CounterList[0] and
        /// CounterList[1] directly.
        /// </summary>
        public HuaTai()
        {
            this.CompanyID = Util.Config.Instance.HTFCompanyID;
            // Category is read from HTCategory, the key HaiTong also reads, while CompanyID and
            // CompanyName use HTF-prefixed keys of their own.
            this.Category = Util.Config.Instance.HTCategory;
            this.CompanyName = Util.Config.Instance.HTFCompanyName;
            // A fresh list per instance, so the counters below belong to this object alone.
            this.CounterList = new List<Counter>();
            // First counter, CounterID 1, named from the _L6 key; it ends up at index 0 and
            // receives the forty-entry list below.
            this.CounterList.Add(new Counter
            {
                CounterID = 1,
                CounterName = Util.Config.Instance.HTFCounterName_L6,
                CounterType = Base.CounterType.Server,
                BrokerID = Util.Config.Instance.HTFBrokerID,
                AuthCode = Util.Config.Instance.HTFAuthCode,
            });
            // Second counter, CounterID 2 at index 1, named from the _SIM key; it reuses
            // HTFBrokerID and HTFAuthCode, so both counters carry identical broker ID and auth
            // code values.
            this.CounterList.Add(new Counter
            {
                CounterID = 2,
                CounterName = Util.Config.Instance.HTFCounterName_SIM,
                CounterType = Base.CounterType.Server,
                BrokerID = Util.Config.Instance.HTFBrokerID,
                AuthCode = Util.Config.Instance.HTFAuthCode,
            });
            // Both counters exist by now, so index 0 is valid; ApiInfos is assigned here before
            // the first Add because the Counter initializers above leave it out.
            this.CounterList[0].ApiInfos = new List<ApiInfo>();
            // Entries 1 to 12 read hosts with the _6_ infix: 1 to 6 are the L12Q hosts for SHFE,
            // DCE, CZCE, CFFEX, SC and SQ, and 7 to 12 the 17270Q hosts for the same six, in that
            // order.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 1,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SHFE_L12Q,
            });
            // This ApiName comes from a GF-prefixed key that WelreTro also reads, so renaming such
            // a key in config changes entries in both profiles at once.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 2,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_DCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 3,
                ApiName = Util.Config.Instance.GFApiName_6_DCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 4,
                ApiName = Util.Config.Instance.GFApiName_6_DCE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_CFFEX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 5,
                ApiName = Util.Config.Instance.GFApiName_6_CZCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SC_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SC_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 6,
                ApiName = Util.Config.Instance.GFApiName_6_CZCE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SQ_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SQ_L12Q,
            });
            // ApiIDs 7 and 8 take their names from HTF-prefixed keys; the entries on either side
            // take theirs from GF-prefixed ones.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 7,
                ApiName = Util.Config.Instance.HTFApiName_6_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SHFE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 8,
                ApiName = Util.Config.Instance.HTFApiName_6_DCE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_DCE_17270Q,
            });
            // Within entries 1 to 12 the host's exchange is item (ApiID-1) mod 6 of SHFE, DCE,
            // CZCE, CFFEX, SC, SQ, and the suffix is L12Q up to 6 and 17270Q after; ApiID 9 gives
            // (9-1) mod 6 = 2, CZCE, with 17270Q, matching the host key read below.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 9,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_CZCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 10,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_CFFEX_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_CFFEX_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 11,
                ApiName = Util.Config.Instance.GFApiName_6_INE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SC_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SC_17270Q,
            });
            // ApiID 12 is the last entry whose name key has the _6_ infix with a named exchange;
            // 13 and 14 use the _6_XXX name keys.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 12,
                ApiName = Util.Config.Instance.GFApiName_6_INE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_6_SQ_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_SQ_17270Q,
            });
            // Entries 13 to 24 repeat that host pattern with SIM_ in place of _6_, so ApiID 13 + k
            // uses the same exchange and suffix as ApiID 1 + k; for example ApiID 16 pairs with
            // ApiID 4, both CFFEX L12Q hosts.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 13,
                ApiName = Util.Config.Instance.GFApiName_6_XXX_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 14,
                ApiName = Util.Config.Instance.GFApiName_6_XXX_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_DCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_DCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 15,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CZCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 16,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
            });
            // ApiIDs 17 to 22 take names from GF-prefixed SIM keys shared with WelreTro, while
            // ApiIDs 15, 16, 23 and 24 use HTF-prefixed names.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 17,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SC_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SC_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 18,
                ApiName = Util.Config.Instance.GFApiName_SIM_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SQ_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SQ_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 19,
                ApiName = Util.Config.Instance.GFApiName_SIM_DCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 20,
                ApiName = Util.Config.Instance.GFApiName_SIM_DCE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_DCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 21,
                ApiName = Util.Config.Instance.GFApiName_SIM_CZCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 22,
                ApiName = Util.Config.Instance.GFApiName_SIM_CZCE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_17270Q,
            });
            // ApiIDs 23 and 24 complete the SIM 17270Q set with SC and SQ, which WelreTro does not
            // read keys for.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 23,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SC_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SC_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SC_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 24,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SQ_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SQ_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SQ_17270Q,
            });
            // Entries 25 to 30 take names from keys ending in 970114, one per exchange in the
            // order SHFE, DCE, CZCE, CFFEX, SC, SQ.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 25,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SHFE_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_970114,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_970114,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 26,
                ApiName = Util.Config.Instance.HTFApiName_SIM_DCE_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_6_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_6_DCE_17270Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 27,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CZCE_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_970114,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_970114,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 28,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CFFEX_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_970114,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_970114,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 29,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SC_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SC_970114,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SC_970114,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 30,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SQ_970114,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
            });
            // Entries 31 to 40 read name keys ending in _SJ: 31 to 36 are L12Q for the six
            // exchanges in the same order, and 37 to 40 are 17270Q for SHFE, DCE, CZCE and CFFEX
            // only, so there is no SC or SQ 17270Q _SJ entry.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 31,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SHFE_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_L12Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_L12Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 32,
                ApiName = Util.Config.Instance.HTFApiName_SIM_DCE_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_DCE_L12Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_DCE_L12Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 33,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CZCE_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_L12Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_L12Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 34,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CFFEX_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_L12Q,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 35,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SC_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SC_L12Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SC_L12Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 36,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SQ_L12Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SQ_L12Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SQ_L12Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 37,
                ApiName = Util.Config.Instance.HTFApiName_SIM_SHFE_17270Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_17270Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_SHFE_17270Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 38,
                ApiName = Util.Config.Instance.HTFApiName_SIM_DCE_17270Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_DCE_17270Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_DCE_17270Q_SJ,
            });
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 39,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CZCE_17270Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_17270Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CZCE_17270Q_SJ,
            });
            // Last entry of the first counter, leaving forty items; this list is complete before
            // the second counter's list is created.
            this.CounterList[0].ApiInfos.Add(new ApiInfo
            {
                ApiID = 40,
                ApiName = Util.Config.Instance.HTFApiName_SIM_CFFEX_17270Q_SJ,
                TradeIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_17270Q_SJ,
                QuoteIP = Util.Config.Instance.HTFApiHost_SIM_CFFEX_17270Q_SJ,
            });
            // The second counter gets its own list, numbered from 1 again, so ApiID 1 here and
            // ApiID 1 in the first counter read different host keys.
            this.CounterList[1].ApiInfos = new List<ApiInfo>();
            // All five hosts here come from keys with the 7270 infix: L12Q for SHFE, DCE and CZCE
            // at ApiIDs 1 to 3, then 17270Q for SHFE and DCE at 4 and 5.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 1,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_7270_SHFE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_7270_SHFE_L12Q,
            });
            // The names reuse GF-prefixed _6_ keys that the first counter and WelreTro also read,
            // so ApiID 2 here shows the same name as ApiID 2 of the first counter while reading a
            // 7270 host key.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 2,
                ApiName = Util.Config.Instance.GFApiName_6_SHFE_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_7270_DCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_7270_DCE_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 3,
                ApiName = Util.Config.Instance.GFApiName_6_DCE_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_7270_CZCE_L12Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_7270_CZCE_L12Q,
            });
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 4,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_L12Q,
                TradeIP = Util.Config.Instance.HTFApiHost_7270_SHFE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_7270_SHFE_17270Q,
            });
            // Final entry; the second counter ends with five items, ApiIDs 1 to 5.
            this.CounterList[1].ApiInfos.Add(new ApiInfo
            {
                ApiID = 5,
                ApiName = Util.Config.Instance.GFApiName_6_CFFEX_17270Q,
                TradeIP = Util.Config.Instance.HTFApiHost_7270_DCE_17270Q,
                QuoteIP = Util.Config.Instance.HTFApiHost_7270_DCE_17270Q,
            });
        }
    }
}
