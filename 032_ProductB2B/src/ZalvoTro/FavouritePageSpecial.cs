/*
 * Empty FavouritePage subclass that keeps the base page's behaviour unchanged.
 */
namespace Product.B2B.ZalvoTro
{
    class FavouritePageSpecial : FavouritePage
    {
    }
}
