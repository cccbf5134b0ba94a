// LuZhengText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class LuZhengText
    {
        public static string AuthCode() => PresetTexts.Get("LuZhengText");
        public static string Category() => PresetTexts.Get("LuZhengText");
        public static string CompanyID() => PresetTexts.Get("LuZhengText");
        public static string CompanyName() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api1QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api1TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api2QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api2TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api3Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api3QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api3TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api4Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api4QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api4TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api5QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api5TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api6Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api6QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api6TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api7Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api7QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api7TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api8Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api8QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api8TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api9Name() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api9QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1Api9TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter1AuthFile() => PresetTexts.Get("LuZhengText");
        public static string Counter1Name() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api1QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api1TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api2QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api2TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api3QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api3TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api4QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api4TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api5Name() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api5QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api5TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api6Name() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api6QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api6TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api7Name() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api7QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api7TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api8Name() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api8QuoteIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2Api8TradeIP() => PresetTexts.Get("LuZhengText");
        public static string Counter2BrokerID() => PresetTexts.Get("LuZhengText");
        public static string Counter2Name() => PresetTexts.Get("LuZhengText");
    }
}
