/*
 * Maps the two exchange names shown on the option page to their fund markets for this product.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.DalteNo
{
    /// <summary>
    /// 期权
    /// </summary>
    internal class OptionPageSpecial : OptionPage
    {
        /// <summary>
        /// The collection initializer calls Add, so a duplicate name throws on construction.
        /// </summary>
        protected override Dictionary<string, Market> _marketKindDic { get; } = new()
        {
            { "上海证券交易所",Markets.ShanghaiFund},
            { "深圳证券交易所",Markets.ShenzhenFund},
        };
    }
}
