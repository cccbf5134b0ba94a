/*
 * Holds the settings shared by behaviour tracking: endpoint URLs derived on each read from a
 * settable BaseUrl, event and behaviour identifiers, an event whitelist, a login-type string map,
 * and two page-name sets built lazily from BratenorData navigation nodes and then cached. BaseUrl
 * must be assigned before any URL property is read, since each getter calls TrimEnd on it.
 */
using Weldalio.Sdk;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Product.B2B.BehaviorAnalysis
{
    public static class BehaviorConstants
    {
        /// <summary>
        /// Every URL getter trims trailing slashes, so a base ending in one or more slashes and one
        /// without yield the same endpoint; a null value makes those getters throw.
        /// </summary>
        public static string BaseUrl { get; set; }

        public static string BindProfileUrl
        {
            get
            {
                return BaseUrl.TrimEnd('/') + "/cbasums/v2/ums/profile.do";
            }
        }

        public static string BehaviorUrl
        {
            get
            {
                return BaseUrl.TrimEnd('/') + "/cbasums/v2/ums/event.do";
            }
        }
        public static string HeartbreakingTestUrl
        {
            get
            {
                return BaseUrl.TrimEnd('/') + "/cbasums/v2/ums/test";
            }
        }

        public static string ConfigUrl
        {
            get
            {
                return BaseUrl.TrimEnd('/') + "/cbasums/v2/ums/getOnlineConfiguration";
            }
        }

        public static string BehaviorAnalysisCacheTempFolder
        {
            get
            {
                // The path is recomputed and passed through AppPath on every read rather than
                // cached.
                return AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.TempCacheFolder, "BehaviorAnalysis"));
            }
        }
        public static readonly string LibVersion = "1.0";
        public static readonly int PageBehaviorId = 24578;
        internal const string Common_Event_Behavior_Id = "pc_hq_common";
        internal const string App_Start_Behavior_Id = "pc_start";
        internal const string App_Close_Behavior_Id = "pc_end";
        internal const string Page_View_Behavior_Id = "pc_page_view";

        /// <summary>
        /// As a public const, its value is copied into calling assemblies at compile time, so
        /// changing it requires rebuilding them.
        /// </summary>
        public const string SEPARATOR = "_";

        /// <summary>
        /// Membership is checked against a List, so lookups scan linearly, and repeated ids such as
        /// 25114 and 25098 do not change results.
        /// </summary>
        public static readonly List<int> EventWhiteListFilter = new List<int>()
        {
            24894,24951,24931,25039,25029,24999,25152,25153,25151,25150,25154,24916,25004,24995,24945,24970,24944,
            24986,24980,24985,24905,24971,25018,24921,24989,24925,24941,25121,25129,25132,25131,25136,
            25137,25050,25113,24884,25003,25051,25114,25114,25032,25098,25098,24941,24914,24968,24987,25125,
            25124,25123,25155,25108,25156,25158,25157,25159,25163,25162,25025,24879,24966,24979,24834,24926,
         24896,24915,25042,25160,25161,25164,
          //自采资讯事件
          28928,
          28929,
          28930,
          28931,
          28932,
          28933,
          28934,
          28935,
          28936,
          28937,
          28938,
          28939,
          28940,
          28941,
          28942,
          28943,
          28944,
          28945,
          28946,
          28947,
        }; //事件白名单

        /// <summary>
        /// Only four login types have entries; looking up any other value with the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<LoginTypes, string> LoginTypesStringMap =
            new Dictionary<LoginTypes, string> {
                { LoginTypes.GuestView, "guest_view" },
                { LoginTypes.MarketAndTrade, "market_and_trade" },
                { LoginTypes.OnlyTrade, "only_trade" },
                { LoginTypes.OnlyMarket, "only_market" }
            };

        private static HashSet<string> _endNodePageSet;
        /// <summary>
        /// Built once on first read and cached, so later changes to BratenorData are not reflected.
        /// </summary>
        public static HashSet<string> EndNodePageInfoSet
        {
            get
            {
                if (_endNodePageSet == null)
                {
                    // First-level pages contribute their dictionary keys while second- and
                    // third-level pages contribute DisplayName, so the set mixes both kinds of
                    // string.
                    var firstLevelEndNodePages = BratenorData.FirstNavigationPathNodes.Where(p =>  p.Value.IsEndNodePage).Select(page => page.Key);
                    var secondAndThirdLevelEndNodePages = BratenorData.SecondAndThirdNavigationPathNodes.Where(p => p.Value.IsEndNodePage).Select(page => page.Value.DisplayName);
                    _endNodePageSet = new HashSet<string>(firstLevelEndNodePages.Concat(secondAndThirdLevelEndNodePages).Distinct());
                }
                return _endNodePageSet;
            }
        }

        /// <summary>
        /// Entries join navigation levels with an underscore, the same character as SEPARATOR.
        /// </summary>
        public static readonly List<string> NotEndNodePages = new List<string>()
        {
            "港股_全部港股",
            "沪深_沪深指数",
            "沪深_沪深A股",
            "沪深_科创板",
            "沪深_沪深B股",
            "沪深_场外基金",
            "期货_上能源_上能源",
            "期货_郑商所_郑商所",
            "期货_大商所_大商所",
        };

        private static HashSet<string> _staticPageSet;
        public static HashSet<string> StaticPageSet
        {
            get
            {
                if (_staticPageSet == null)
                {
                    // Same construction as EndNodePageInfoSet without the IsEndNodePage filter, so
                    // every end-node name is also in this set; it is likewise built once and
                    // cached.
                    var firstLevelNavigationPathNodes = BratenorData.FirstNavigationPathNodes.Select(page => page.Key);
                    var secondAndThirdLevelNavigationPathNodes = BratenorData.SecondAndThirdNavigationPathNodes.Select(page => page.Value.DisplayName);
                    _staticPageSet = new HashSet<string>(firstLevelNavigationPathNodes.Concat(secondAndThirdLevelNavigationPathNodes).Distinct());
                }

                return _staticPageSet;
            }
        }
    }
}
