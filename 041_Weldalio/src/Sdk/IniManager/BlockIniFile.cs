using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.Sdk.IniManager
{
    /// <summary>
    /// Block 板块
    /// </summary>
    public static class BlockIniFile
    {
        /// <summary>
        /// Root key of the sector category tree; the block_content_* keys below name its category
        /// nodes, so renaming any of them detaches that category.
        /// </summary>
        internal static readonly string block_tree = "block_tree";

        /// <summary>
        /// Key for the security code entries inside a sector node, kept apart from the
        /// block_content_* category keys.
        /// </summary>
        internal static readonly string securityNode = "SecurityCode";

        /// <summary>
        ///     找涨放量
        /// </summary> 
        internal static readonly string block_content_zr = "block_content_zr";

        /// <summary>
        ///     常用
        /// </summary> 
        internal static readonly string block_content_util = "block_content_util";

        /// <summary>
        ///     地域
        /// </summary> 
        internal static readonly string block_content_region = "block_content_region";

        /// <summary>
        ///     其他
        /// </summary> 
        internal static readonly string block_content_other = "block_content_other";

        /// <summary>
        ///     商品-行业
        /// </summary>
        internal static readonly string block_content_mg_industry = "block_content_mg_industry";

        /// <summary>
        ///     商品-ETF基金
        /// </summary>
        internal static readonly string block_content_mg_etf = "block_content_mg_etf";

        /// <summary>
        ///     商品
        /// </summary>
        internal static readonly string block_content_mg = "block_content_mg";

        /// <summary>
        ///     行业-3级
        /// </summary>
        internal static readonly string block_content_industry3 = "block_content_industry3";

        /// <summary>
        ///     行业
        /// </summary>
        internal static readonly string block_content_industry = "block_content_industry";

        /// <summary>
        ///     港股-行业
        /// </summary>
        internal static readonly string block_content_hk_industry = "block_content_hk_industry";

        /// <summary>
        ///     港股
        /// </summary>
        internal static readonly string block_content_hk = "block_content_hk";

        /// <summary>
        ///     沪深
        /// </summary>
        internal static readonly string block_content_fs = "block_content_fs";

        /// <summary>
        ///     为您精选
        /// </summary>
        internal static readonly string block_content_every_day = "block_content_every_day";

        /// <summary>
        ///     概念
        /// </summary> 
        internal static readonly string block_content_conception = "block_content_conception";

        /// <summary>
        ///     债股联动
        /// </summary>
        internal static readonly string block_content_bond_stock_link = "block_content_bond_stock_link";

        /// <summary>
        ///     债券
        /// </summary>
        internal static readonly string block_content_bond = "block_content_bond";
    }
}
