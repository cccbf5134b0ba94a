/*
 * Overrides the favourite page's default selected tab items with four fixed string keys, from
 * "Favorite" through "Recent".
 */
using System.Collections.Generic;

namespace Product.B2B.GarleVo
{
    class FavouritePageSpecial : FavouritePage
    {
        protected override List<string> DefaultSelectedTabItems { get; } = new List<string>()
        {
            "Favorite",
            "BlockSameColItem",
            "LimitUpAnalyseItem",
            "Recent"
        };
    }
}
