// WuKuangJingYiParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class WuKuangJingYiParam
    {
        public static string ApiIP => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP1 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP2 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP3 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP4 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP5 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP6 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP7 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP8 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP9 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP10 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP11 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiIP12 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName1 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName2 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName3 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName4 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName5 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName6 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName7 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName8 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName9 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName10 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName11 => PresetTexts.Get("WuKuangJingYiParam");
        public static string ApiName12 => PresetTexts.Get("WuKuangJingYiParam");
        public static string AppID => PresetTexts.Get("WuKuangJingYiParam");
        public static string AuthCode => PresetTexts.Get("WuKuangJingYiParam");
        public static string BrokerID => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2IP => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2IP1 => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2IP3 => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2Name => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2Name1 => PresetTexts.Get("WuKuangJingYiParam");
        public static string Capa2Name3 => PresetTexts.Get("WuKuangJingYiParam");
        public static string Category => PresetTexts.Get("WuKuangJingYiParam");
        public static string CompanyID => PresetTexts.Get("WuKuangJingYiParam");
        public static string CompanyName => PresetTexts.Get("WuKuangJingYiParam");
        public static string CounterName1 => PresetTexts.Get("WuKuangJingYiParam");
        public static string CounterName2 => PresetTexts.Get("WuKuangJingYiParam");
    }
}
