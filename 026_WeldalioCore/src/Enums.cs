using System.ComponentModel;

namespace Weldalio.Core
{
    /// <summary>
    /// Fund page codes; none_type is a negative sentinel kept apart from the real codes, which run
    /// 50 to 53.
    /// </summary>
    public enum page_type
    {
        none_type = -100,
        /// <summary>
        /// 沪深封闭基金
        /// </summary>
        sh_sz_close_fund_type = 50,
        /// <summary>
        /// T+0/LOF
        /// </summary>
        t_zeroor_lofts_fund_type = 51,
        /// <summary>
        /// ETF
        /// </summary>
        etf_fund_type = 52,
        /// <summary>
        /// 分级基金
        /// </summary>
        classification_fund_type = 53
    }

    /// <summary>
    /// Values are fixed codes, so renumbering changes what stored or sent categories mean.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// The watchlist entry is the only negative value.
        /// </summary>
        自选股 = -1,
        自定义 = 0,
        概念 = 1,
        地域 = 2,
        行业 = 3,
        其他 = 4,
        /// <summary>An exchange's own block (the block-name reply's type code 0).</summary>
        StockExchange = 5,
        /// <summary>The same categories under the names 108's belongs widget gives them.</summary>
        MyFavourite = 自选股,
        CustomBlock = 自定义,
        idea = 概念,
        region = 地域,
        industry = 行业,
        /// <summary>The names 108 Module.SecurityBelongs gives them, by the block list each opens (CSRC: the industry list, Industry: the concept list).</summary>
        CSRC = 行业,
        Regional = 地域,
        Industry = 概念,
    }

    /// <summary>
    /// Primary is 0, so a default value selects the primary group.
    /// </summary>
    public enum DataServerGroupPriority
    {
        Primary,
        Secondary,
        // The same two priorities under the names other callers give them (the main station's
        // group and the ordinary ones).
        Main = Primary,
        Ordinary = Secondary,
    }
}
