/*
 * Adds nothing to FavouritePage; InstanceFactory creates it as this edition's favourites page.
 */
using Weldalio.UI;

namespace Product.B2B.EvreRix
{
    internal class FavouritePageSpecial : FavouritePage
    {
    }
}
