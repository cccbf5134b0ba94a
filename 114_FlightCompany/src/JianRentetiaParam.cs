// JianRentetiaParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class JianRentetiaParam
    {
        public static string ApiIP => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP1 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP2 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP3 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP4 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP5 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP6 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiIP7 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName1 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName2 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName3 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName4 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName5 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName6 => PresetTexts.Get("JianRentetiaParam");
        public static string ApiName7 => PresetTexts.Get("JianRentetiaParam");
        public static string AppID => PresetTexts.Get("JianRentetiaParam");
        public static string AuthCode => PresetTexts.Get("JianRentetiaParam");
        public static string BrokerID => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2IP => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2IP1 => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2IP2 => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2IP3 => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2Name => PresetTexts.Get("JianRentetiaParam");
        public static string Capa2Name1 => PresetTexts.Get("JianRentetiaParam");
        public static string Category => PresetTexts.Get("JianRentetiaParam");
        public static string CompanyID => PresetTexts.Get("JianRentetiaParam");
        public static string CompanyName => PresetTexts.Get("JianRentetiaParam");
        public static string CounterName2 => PresetTexts.Get("JianRentetiaParam");
        public static string CounterName3 => PresetTexts.Get("JianRentetiaParam");
        public static string CounterName4 => PresetTexts.Get("JianRentetiaParam");
        public static string PapiIP => PresetTexts.Get("JianRentetiaParam");
        public static string PapiIP1 => PresetTexts.Get("JianRentetiaParam");
        public static string PapiName => PresetTexts.Get("JianRentetiaParam");
        public static string PapiName1 => PresetTexts.Get("JianRentetiaParam");
    }
}
