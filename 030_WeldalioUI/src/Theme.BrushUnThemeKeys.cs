namespace Weldalio.UI
{
    public partial class Theme
    {
        /// <summary>
        /// Title-bar colour keys that do not follow the theme, by indicator: the keys the packs'
        /// summary values name as strings ("boll.mid", "boll.upper": 108's BollPack, VolumeRatioPack),
        /// as 108's SaleStrengthPack names them.
        /// </summary>
        public static class BrushUnThemeKeys
        {
            public static class boll
            {
                public const string mid = "boll.mid";
                public const string upper = "boll.upper";
            }
        }
    }
}
