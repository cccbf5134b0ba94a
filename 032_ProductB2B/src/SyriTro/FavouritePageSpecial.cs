/*
 * Preselects four favourites-page tab items by string key, from Favorite through Recent.
 */
using System.Collections.Generic;

namespace Product.B2B.SyriTro
{
    internal class FavouritePageSpecial : FavouritePage
    {
        protected override List<string> DefaultSelectedTabItems { get; } =
            new List<string> { "Favorite", "LimitUpAnalyseItem", "BlockSameColItem", "Recent" };
    }
}
