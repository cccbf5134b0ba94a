// ZhongJinParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class ZhongJinParam
    {
        public static string AppID => PresetTexts.Get("ZhongJinParam");
        public static string AuthCode => PresetTexts.Get("ZhongJinParam");
        public static string Category => PresetTexts.Get("ZhongJinParam");
        public static string CompanyID => PresetTexts.Get("ZhongJinParam");
        public static string CompanyName => PresetTexts.Get("ZhongJinParam");
        public static string CounterName1 => PresetTexts.Get("ZhongJinParam");
        public static string CounterName2 => PresetTexts.Get("ZhongJinParam");
        public static string PapiName => PresetTexts.Get("ZhongJinParam");
        public static string ScalpApiIP => PresetTexts.Get("ZhongJinParam");
        public static string ScalpApiIP1 => PresetTexts.Get("ZhongJinParam");
        public static string YlsuApiName => PresetTexts.Get("ZhongJinParam");
        public static string YlsuIP => PresetTexts.Get("ZhongJinParam");
        public static string YlsuIP1 => PresetTexts.Get("ZhongJinParam");
    }
}
