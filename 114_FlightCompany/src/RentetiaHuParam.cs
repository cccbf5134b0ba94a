// RentetiaHuParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class RentetiaHuParam
    {
        public static string ApiIP => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP1 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP2 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP3 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP4 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP5 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP6 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP7 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP8 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiIP9 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName1 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName2 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName3 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName4 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName5 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName6 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName7 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName8 => PresetTexts.Get("RentetiaHuParam");
        public static string ApiName9 => PresetTexts.Get("RentetiaHuParam");
        public static string AppID => PresetTexts.Get("RentetiaHuParam");
        public static string AuthCode => PresetTexts.Get("RentetiaHuParam");
        public static string BrokerID => PresetTexts.Get("RentetiaHuParam");
        public static string Category => PresetTexts.Get("RentetiaHuParam");
        public static string CompanyID => PresetTexts.Get("RentetiaHuParam");
        public static string CompanyName => PresetTexts.Get("RentetiaHuParam");
        public static string CounterName1 => PresetTexts.Get("RentetiaHuParam");
    }
}
