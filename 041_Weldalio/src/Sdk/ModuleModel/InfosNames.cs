/*
 * Holds four fixed name strings as static readonly fields, read at run time, so they cannot be
 * used as switch case labels.
 */
namespace Weldalio.Sdk.ModuleModel
{
    public static class InfosNames
    {
        public static readonly string UnlistedInfos = " UnlistedInfos";//注意加空格避免与其他小部件重复  

        public static readonly string DiyChartGroup = "DiyChartGroup";
        public static readonly string SecondaryStock = "SecondaryStock";
        
        public static readonly string UnlistedStock = "UnlistedStock";
       
    }
}
