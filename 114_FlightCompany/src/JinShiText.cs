// JinShiText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class JinShiText
    {
        public static string AuthCode() => PresetTexts.Get("JinShiText");
        public static string BrokerID() => PresetTexts.Get("JinShiText");
        public static string CompanyID() => PresetTexts.Get("JinShiText");
        public static string CompanyName() => PresetTexts.Get("JinShiText");
        public static string Counter1Api1QuoteIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Api1TradeIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Api2QuoteIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Api2TradeIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Api3Name() => PresetTexts.Get("JinShiText");
        public static string Counter1Api3QuoteIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Api3TradeIP() => PresetTexts.Get("JinShiText");
        public static string Counter1Name() => PresetTexts.Get("JinShiText");
    }
}
