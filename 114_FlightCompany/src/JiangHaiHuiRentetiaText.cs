// JiangHaiHuiRentetiaText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class JiangHaiHuiRentetiaText
    {
        public static string CompanyID() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string CompanyName() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1Api1IP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1Api2IP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1Api3IP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1Api4IP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1AuthCode() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1AuthFile() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1EntrustWay() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter1Name() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api1Name() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api1QuoteIP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api1TradeIP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api2Name() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api2QuoteIP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Api2TradeIP() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2AuthCode() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2BrokerID() => PresetTexts.Get("JiangHaiHuiRentetiaText");
        public static string Counter2Name() => PresetTexts.Get("JiangHaiHuiRentetiaText");
    }
}
