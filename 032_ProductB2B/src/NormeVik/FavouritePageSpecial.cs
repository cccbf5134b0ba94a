/*
 * Sets the tabs the favourites page selects by default; the list is built once per instance and
 * keeps the order written here.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;

internal class FavouritePageSpecial : global::Product.B2B.FavouritePage {
    protected override List<string> DefaultSelectedTabItems { get; } = new List<string> {
        "Favorite",
        "ClearanceStockReview",
        "StrageItem",
        "InterlligentGroupingItem",
        "BlockSameColItem",
        "LimitUpAnalyseItem",
        "Recent",
    };
}
