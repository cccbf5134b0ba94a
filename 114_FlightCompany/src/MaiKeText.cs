// MaiKeText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class MaiKeText
    {
        public static string AuthCode() => PresetTexts.Get("MaiKeText");
        public static string BrokerID() => PresetTexts.Get("MaiKeText");
        public static string Category() => PresetTexts.Get("MaiKeText");
        public static string CompanyID() => PresetTexts.Get("MaiKeText");
        public static string CompanyName() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api1Name() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api1QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api1TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api2Name() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api2QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api2TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api3Name() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api3QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api3TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api4Name() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api4QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Api4TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter1Name() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api1QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api1TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api2QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api2TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api3QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api3TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api4QuoteIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Api4TradeIP() => PresetTexts.Get("MaiKeText");
        public static string Counter2Name() => PresetTexts.Get("MaiKeText");
    }
}
