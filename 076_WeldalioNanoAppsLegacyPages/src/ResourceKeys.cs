/*
 * Groups fixed string keys into nested classes by page. TitlePage keys start with "TitleTag." and
 * the keys of the other two classes start with "Product.". No state is held and no call order
 * matters, since every member just hands back a fixed string.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    public class ResourceKeys
    {
        /// <summary>
        /// Each getter returns a string literal, so every read yields the same interned value.
        /// Being properties rather than constants, these keys cannot appear in switch case labels
        /// or attribute arguments.
        /// </summary>
        public class TitlePage
        {
            public static string SelfStock
            {
                get
                {
                    return "TitleTag.SelfStock";
                }
            }

            public static string Transaction
            {
                get
                {
                    return "TitleTag.Transaction";
                }
            }

            public static string SmartTransaction
            {
                get
                {
                    return "TitleTag.SmartTransaction";
                }
            }

            public static string ShanghaiShenzhen
            {
                get
                {
                    return "TitleTag.ShanghaiShenzhen";
                }
            }

            public static string HKStock
            {
                get
                {
                    return "TitleTag.HKStock";
                }
            }

            public static string USAStock
            {
                get
                {
                    // The key text spells UsaStock, not USAStock, so the property name is not a
                    // reliable guide to the key's casing.
                    return "TitleTag.UsaStock";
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

        /// <summary>
        /// As in TitlePage, each getter returns a literal and nothing is cached or computed.
        /// </summary>
        public class ChinaMarketPage
        {
            public static string CapitalFlow
            {
                get
                {
                    return "Product.CapitalFlow";
                }
            }
            public static string HsA
            {
                get
                {
                    return "Product.HsA";
                }
            }

            public static string HA
            {
                get
                {
                    return "Product.HA";
                }
            }

            public static string SA
            {
                get
                {
                    return "Product.SA";
                }
            }

            public static string SME
            {
                get
                {
                    return "Product.SME";
                }
            }

            public static string StartUp
            {
                get
                {
                    return "Product.StartUp";
                }
            }

            public static string Risk
            {
                get
                {
                    // Risk yields the Product.KCB key, which shares its prefix with KCB_Home and
                    // KCB_Stock below; those two are separate keys.
                    return "Product.KCB";
                }
            }

            public static string KCB_Home
            {
                get
                {
                    return "Product.KCB_Home";
                }
            }

            public static string KCB_Stock
            {
                get
                {
                    return "Product.KCB_Stock";
                }
            }
            public static string SOTC_Fund_Stock
            {
                get
                {
                    // The key text for this and the next two members spells out Security, Bond and
                    // Currency, while the property names shorten these to a single letter.
                    return "Product.Security_Otc_Fund";
                }
            }
            public static string BOTC_Fund_Stock
            {
                get
                {
                    return "Product.Bond_Otc_Fund";
                }
            }
            public static string COTC_Fund_Stock
            {
                get
                {
                    return "Product.Currency_Otc_Fund";
                }
            }
        }

        /// <summary>
        /// Unlike the two classes above, this one is static and mostly uses const fields. Their
        /// values are copied into calling code at compile time, so changing one means rebuilding
        /// any assembly that references it.
        /// </summary>
        public static class FavouritePage
        {
            public const string Favorite = "Product.Favorite";

            public const string FavoriteBlock = "Product.FavoriteBlock";

            public const string HoldStock = "Product.HoldStock";

            public const string StrageItem = "Product.StrageItem";

            public const string InterlligentGroupingItem = "Product.InterlligentGroupingItem";

            public const string BlockSameColItem = "Product.BlockSameColItem";

            /// <summary>
            /// The name part of this key starts with a lowercase l, unlike its neighbours, so its
            /// text cannot be derived from the field name.
            /// </summary>
            public const string LimitUpAnalyseItem = "Product.limitUpAnalyse";

            public const string LimitUpReviewItem = "Product.LimitUpReviewItem";

            public const string MarketCloudMapItem = "Product.MarketCloudMap";

            public const string Recent = "Product.Recent";

            public const string MarketView = "Product.MarketView";

            public const string HSJ = "Product.HSJ";

            //默认热点板块
            public const string HotBlock = "Product.HotBlock";

            //港股大市
            public const string SsHk = "Product.SsHk";

            //龙虎榜系统
            public const string LeftLHB = "Product.Left.LHB";

            //问政密码
            public const string WZMM = "Product.WZMM";

            /// <summary>
            /// The last two fields of the class are static readonly rather than const. Their values
            /// are read at run time, and they cannot serve as case labels.
            /// </summary>
            public const string HkHome = "Product.HkHome";

            public const string AllHK = "Product.AllHK";

            public const string UsaHome = "Product.UsaHome";

            public const string AllUsa = "Product.AllUsa";

            // 藏在云影里
            public static readonly string YunYing = "Product.YunYing";

            // 主动竞价
            public static readonly string AuctionInitiativeItem = "Product.AuctionInitiative";
        }
    }
}
