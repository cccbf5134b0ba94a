// Category_Paraments: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class Category_Paraments
    {
        public static class DormeRen
        {
            public static string BrokerID => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenAuthCode => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenCompanyID => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenCompanyName => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenMobileAuthCode => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenMobileCounterName => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string DormeRenPCCounterName => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string MobileBrokerID => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_50Name => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_50_DormeRenPCQuoteIP => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_50_DormeRenPCTradeIP => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_63Name => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_63_DormeRenMobileQuoteIP => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string sopt_63_DormeRenMobileTradeIP => PresetTexts.Get("Category_Paraments.DormeRen");
            public static string test => PresetTexts.Get("Category_Paraments.DormeRen");
        }

        public static class GaldaTia
        {
            public static string BrokerID => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaAndroidDashiCounterName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaAppleDashiCounterName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaAuthCode => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaCompanyID => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaCompanyName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaMobileCounterName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string GaldaTiaPCCounterName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLinkName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_AppleDashiName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_GaldaTiaAppleDashiQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_GaldaTiaAppleDashiTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_LiteName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_Lite_GaldaTiaAndroidDashiQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string ctp_py_StarLink_Lite_GaldaTiaAndroidDashiTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_63Name => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_63_GaldaTiaMobileQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_63_GaldaTiaMobileTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_63_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_63_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_65Name => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_65_GaldaTiaMobileQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_65_GaldaTiaMobileTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_65_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_65_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515Name => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_GaldaTiaAppleDashiQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_GaldaTiaAppleDashiTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_ystName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_yst_GaldaTiaMobileQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_yst_GaldaTiaMobileTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_yst_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6515_yst_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6520Name => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6520_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6520_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6534Name => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6534_GaldaTiaMobileQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6534_GaldaTiaMobileTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6534_GaldaTiaPCQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_6534_GaldaTiaPCTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_LiteName => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_Lite_GaldaTiaAndroidDashiQuoteIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string sopt_Lite_GaldaTiaAndroidDashiTradeIP => PresetTexts.Get("Category_Paraments.GaldaTia");
            public static string test => PresetTexts.Get("Category_Paraments.GaldaTia");
        }

        public static class GuanTong
        {
            public static string BrokerID => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string GuanTongAuthCode => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string GuanTongCompanyID => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string GuanTongCompanyName => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string GuanTongMobileCounterName => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string GuanTongWindowsCounterName => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_50Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_50_GuanTongMobileQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_50_GuanTongMobileTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_53Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_53_GuanTongMobileQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_53_GuanTongMobileTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6515_1005Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6515_1005_GuanTongQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6515_1005_GuanTongTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6519Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6519_GuanTongMobileQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6519_GuanTongMobileTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6522Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6522_GuanTongMobileQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string sopt_6522_GuanTongMobileTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string test => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_1015Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_1015_GuanTongQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_1015_GuanTongTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_py_StarLinkName => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_py_StarLink_GuanTongQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_py_StarLink_GuanTongTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_qh_py_StarLink_485Name => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_qh_py_StarLink_485_GuanTongQuoteIP => PresetTexts.Get("Category_Paraments.GuanTong");
            public static string ustp_qh_py_StarLink_485_GuanTongTradeIP => PresetTexts.Get("Category_Paraments.GuanTong");
        }

        public static class GuoFu
        {
            public static string BrokerID => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string GuoFuAuthCode => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string GuoFuCompanyID => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string GuoFuCompanyName => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string GuoFuCounterName => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string sopt_50_GuoFuQuoteIP => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string sopt_50_GuoFuTradeIP => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string test => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string ustp_1015_GuoFuQuoteIP => PresetTexts.Get("Category_Paraments.GuoFu");
            public static string ustp_1015_GuoFuTradeIP => PresetTexts.Get("Category_Paraments.GuoFu");
        }

        public static class GuoJun
        {
            public static string AuthCode => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string BrokerID => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string GuoJunCompanyID => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string GuoJunCompanyName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string GuoJunMobileCounterName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string GuoJunPCCounterName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_StarLink_RZRKName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_StarLink_RZRK_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_StarLink_RZRK_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_py_StarLinkName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_py_StarLink_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ctp_py_StarLink_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string fm_ustp_py_StarLink_485Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string fm_ustp_py_StarLink_485_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string fm_ustp_py_StarLink_485_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_50Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_50_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_50_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_53Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_53_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_53_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_54Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_54_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_54_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515_CPName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515_CP_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515_CP_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6515_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6519Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6519_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6519_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6522Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6522_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6522_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534_SP2Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534_SP2_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_6534_SP2_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_RZRKName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_RZRK_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string sopt_RZRK_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string test => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1015Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1015_GGuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1015_GGuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1022Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1022_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_1022_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_6534_SP2Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_6534_SP2_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_6534_SP2_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_RZRKName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_RZRK_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_RZRK_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_py_StarLinkName => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_py_StarLink_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string ustp_py_StarLink_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_StarLink_1022_round2Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_StarLink_1022_round2_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_StarLink_1022_round2_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_fm_ustp_py_StarLink_946_570Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_fm_ustp_py_StarLink_946_570_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_fm_ustp_py_StarLink_946_570_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_ustp_py_StarLink_845Name => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_ustp_py_StarLink_845_GuoJunQuoteIP => PresetTexts.Get("Category_Paraments.GuoJun");
            public static string wszx_ustp_py_StarLink_845_GuoJunTradeIP => PresetTexts.Get("Category_Paraments.GuoJun");
        }

        public static class TorlaRio
        {
            public static string BrokerID => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string TorlaRioAuthCode => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string TorlaRioCompanyID => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string TorlaRioCompanyName => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string TorlaRioCounterName => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1015CP_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1015CP_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1015_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1015_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1019_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string fmustp_1019_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_50_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_50_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_63_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_63_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_65Test_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_65Test_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_65_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_65_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6515_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6515_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6519_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6519_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6522_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string sopt_6522_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string test => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1015_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1015_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1019CP_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1019CP_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1019_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1019_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1022_TorlaRioQuoteIP => PresetTexts.Get("Category_Paraments.TorlaRio");
            public static string ustp_1022_TorlaRioTradeIP => PresetTexts.Get("Category_Paraments.TorlaRio");
        }
    }
}
