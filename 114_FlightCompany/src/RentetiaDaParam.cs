// RentetiaDaParam: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class RentetiaDaParam
    {
        public static string ApiIP => PresetTexts.Get("RentetiaDaParam");
        public static string ApiIP1 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiIP2 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiIP3 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiIP4 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiName => PresetTexts.Get("RentetiaDaParam");
        public static string ApiName1 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiName2 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiName3 => PresetTexts.Get("RentetiaDaParam");
        public static string ApiName4 => PresetTexts.Get("RentetiaDaParam");
        public static string AppID => PresetTexts.Get("RentetiaDaParam");
        public static string AuthCode => PresetTexts.Get("RentetiaDaParam");
        public static string AuthFile => PresetTexts.Get("RentetiaDaParam");
        public static string BrokerID1 => PresetTexts.Get("RentetiaDaParam");
        public static string BrokerID2 => PresetTexts.Get("RentetiaDaParam");
        public static string Capa2IP => PresetTexts.Get("RentetiaDaParam");
        public static string Capa2IP1 => PresetTexts.Get("RentetiaDaParam");
        public static string Category => PresetTexts.Get("RentetiaDaParam");
        public static string CompanyID => PresetTexts.Get("RentetiaDaParam");
        public static string CompanyName => PresetTexts.Get("RentetiaDaParam");
        public static string CounterName1 => PresetTexts.Get("RentetiaDaParam");
        public static string CounterName2 => PresetTexts.Get("RentetiaDaParam");
    }
}
