
/*
 * Subclasses FavouritePage for SydeNo, adding no members or behaviour.
 */
namespace Product.B2B.SydeNo
{
    internal class FavouritePageSpecial : FavouritePage
    {
        public FavouritePageSpecial()
        {
        }
    }
}
