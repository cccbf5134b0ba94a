/*
 * Empty FavouritePage subclass that keeps the base page's behaviour unchanged.
 */
namespace Product.B2B.TorbeVel
{
    class FavouritePageSpecial : FavouritePage
    {
    }
}
