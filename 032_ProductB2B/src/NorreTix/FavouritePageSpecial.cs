/*
 * Sets the favourites page to start with three tabs selected: favourites, same-block items and
 * recent.
 */
using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class FavouritePageSpecial : FavouritePage
{
    protected override List<string> DefaultSelectedTabItems { get; } = new()
    {
        "Favorite",
        "BlockSameColItem",
        "Recent"
    };
}
