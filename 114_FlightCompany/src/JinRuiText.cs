// JinRuiText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class JinRuiText
    {
        public static string AuthCode() => PresetTexts.Get("JinRuiText");
        public static string BrokerID() => PresetTexts.Get("JinRuiText");
        public static string CompanyID() => PresetTexts.Get("JinRuiText");
        public static string CompanyName() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api1Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api1QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api1TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api2Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api2QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api2TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api3Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api3QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api3TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api4Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api4QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api4TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api5Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api5QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api5TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api6Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api6QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api6TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api7Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api7QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api7TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api8Name() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api8QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Api8TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter1Name() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api1Name() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api1QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api1TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api2Name() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api2QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api2TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api3Name() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api3QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api3TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api4Name() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api4QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Api4TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter2Name() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api1Name() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api1QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api1TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api2Name() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api2QuoteIP() => PresetTexts.Get("JinRuiText");
        public static string Counter3Api2TradeIP() => PresetTexts.Get("JinRuiText");
        public static string Counter3Name() => PresetTexts.Get("JinRuiText");
    }
}
