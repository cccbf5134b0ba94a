// DalteNoLiangShiParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class DalteNoLiangShiParam
    {
        public static string AuthCode => PresetTexts.Get("DalteNoLiangShiParam");
        public static string AuthCode2 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string AuthFile => PresetTexts.Get("DalteNoLiangShiParam");
        public static string BrokerID => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1IP => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1IP1 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1IP2 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1Name => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1Name1 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Cap1QuoteIP => PresetTexts.Get("DalteNoLiangShiParam");
        public static string Category => PresetTexts.Get("DalteNoLiangShiParam");
        public static string CompanyID => PresetTexts.Get("DalteNoLiangShiParam");
        public static string CompanyName => PresetTexts.Get("DalteNoLiangShiParam");
        public static string CounterName1 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string CounterName2 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string EntrustWay => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiIP => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiIP1 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiIP1t => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiIPt => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiName => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiName1 => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiName1t => PresetTexts.Get("DalteNoLiangShiParam");
        public static string PapiNamet => PresetTexts.Get("DalteNoLiangShiParam");
    }
}
