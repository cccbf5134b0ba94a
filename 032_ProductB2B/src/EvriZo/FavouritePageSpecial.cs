/*
 * Subclasses FavouritePage and adds nothing, so it behaves as its base.
 */
namespace Product.B2B.EvriZo
{
    internal class FavouritePageSpecial : FavouritePage
    {
    }
}
