/*
 * Favourites page for the CyraRio edition, taking all behaviour from FavouritePage.
 */
namespace Product.B2B.CyraRio
{
    class FavouritePageSpecial : FavouritePage
    {
    }
}
