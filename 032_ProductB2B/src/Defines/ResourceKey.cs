
/*
 * Groups the string keys for page resources into one nested class per page. TitlePage keys share
 * the "TitleTag." prefix, while the ChinaMarketPage and FavouritePage keys share "Product.". A
 * member's name and its string need not match, so the literal, not the name, is the value that
 * matters when editing.
 */
namespace Product.B2B.Defines
{
    /// <summary>
    /// Instances carry no state; every key is a static member of a nested class.
    /// </summary>
    public class ResourceKey
    {
        public ResourceKey() { }


        public class TitlePage
        {
            public static  string SelfStock
            {
                get
                {
                    return "TitleTag.SelfStock";
                }
            }
            public static  string Transaction
            {
                get
                {
                    return "TitleTag.Transaction";
                }
            }
            public static  string SmartTransaction
            {
                get
                {
                    return "TitleTag.SmartTransaction";
                }
            }
            public static string Fund
            {
                get
                {
                    return "TitleTag.Fund";
                }
            }
        }

        public class ChinaMarketPage
        {
            public static  string CapitalFlow { get {return "Product.CapitalFlow"; } }
            public static  string HsA { get {return "Product.HsA"; } }
            public static  string HA { get {return "Product.HA"; } }
            public static  string SA { get {return "Product.SA"; } }
            public static  string SME { get {return "Product.SME";}}
            public static  string StartUp { get {return "Product.StartUp";}}
            /// <summary>
            /// Risk returns "Product.KCB", the same stem used by KCB_Home and KCB_Stock, rather
            /// than a key built from its own name.
            /// </summary>
            public static  string Risk { get {return "Product.KCB";}}
            public static  string KCB_Home { get {return "Product.KCB_Home";}}
            public static  string KCB_Stock { get {return "Product.KCB_Stock";}}
            /// <summary>
            /// The property names use short prefixes, while the keys spell out Security, Bond and
            /// Currency.
            /// </summary>
            public static string SOTC_Fund_Stock { get {return "Product.Security_Otc_Fund";}}
            public static string BOTC_Fund_Stock { get {return "Product.Bond_Otc_Fund";}}
            public static string COTC_Fund_Stock { get {return "Product.Currency_Otc_Fund";}}

        }

        /// <summary>
        /// Unlike the sibling classes, this one is static and uses readonly fields set once at type
        /// load instead of getters.
        /// </summary>
        public  static class FavouritePage
        {
            public static readonly string Favorite = "Product.Favorite"; 

            public static readonly string FavoriteBlock = "Product.FavoriteBlock";
        
            public static readonly string StrageItem = "Product.StrageItem";

            public static readonly string InterlligentGroupingItem = "Product.InterlligentGroupingItem"; 

            public static readonly string BlockSameColItem = "Product.BlockSameColItem"; 

            public static readonly string Recent = "Product.Recent";
        }
    }
}
