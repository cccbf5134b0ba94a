/*
 * Derives a product-specific favourites page that adds nothing to its base.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalriVik;

internal class FavouritePageSpecial : FavouritePage;
