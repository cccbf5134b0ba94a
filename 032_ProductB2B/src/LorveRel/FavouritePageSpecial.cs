
/*
 * Subclasses FavouritePage for LorveRel without changing any behaviour or state.
 */
namespace Product.B2B.LorveRel
{
    internal class FavouritePageSpecial : FavouritePage
    {
        public FavouritePageSpecial()
        {
        }
    }
}
