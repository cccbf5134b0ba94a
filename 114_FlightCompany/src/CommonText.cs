// CommonText: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
namespace Flight.Company
{
    public static class CommonText
    {
        public static string ApiName1() => PresetTexts.Get("CommonText");
        public static string ApiName2() => PresetTexts.Get("CommonText");
        public static string ApiName3() => PresetTexts.Get("CommonText");
        public static string ApiName4() => PresetTexts.Get("CommonText");
        public static string Category() => PresetTexts.Get("CommonText");
        public static string SafeMode() => PresetTexts.Get("CommonText");
    }
}
