
/*
 * Adds nothing to FavouritePage; InstanceFactory creates it for favourites.
 */
namespace Product.B2B.ZalvoVel;

internal class FavouritePageSpecial : FavouritePage
{
}
