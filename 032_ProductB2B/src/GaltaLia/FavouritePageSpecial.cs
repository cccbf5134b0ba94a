/*
 * Sets the tab items the favourites page selects by default: Favorite, BlockSameColItem and
 * Recent, in that order.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;

namespace Product.B2B.GaltaLia
{
    class FavouritePageSpecial : FavouritePage
    {
        protected override List<string> DefaultSelectedTabItems { get; } = new List<string>() { @"Favorite", @"BlockSameColItem", @"Recent" };
    }
}
