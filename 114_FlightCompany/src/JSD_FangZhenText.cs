// JSD_FangZhenText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class JSD_FangZhenText
    {
        public static string AuthCode() => PresetTexts.Get("JSD_FangZhenText");
        public static string BrokerID() => PresetTexts.Get("JSD_FangZhenText");
        public static string CompanyID() => PresetTexts.Get("JSD_FangZhenText");
        public static string CompanyName() => PresetTexts.Get("JSD_FangZhenText");
        public static string Counter1Api1IP() => PresetTexts.Get("JSD_FangZhenText");
        public static string Counter1Api1Name() => PresetTexts.Get("JSD_FangZhenText");
        public static string Counter1Name() => PresetTexts.Get("JSD_FangZhenText");
    }
}
