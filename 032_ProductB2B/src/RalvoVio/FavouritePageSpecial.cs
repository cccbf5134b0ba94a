/*
 * Favourites page subclass that adds and overrides nothing.
 */
namespace Product.B2B.RalvoVio
{
    internal class FavouritePageSpecial : FavouritePage
    {
    }
}
