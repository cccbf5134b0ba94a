
/*
 * Favourite page for this product with no overrides; the factory returns it, so the base behaviour
 * applies.
 */
namespace Product.B2B.ValvoLin
{
  internal class FavouritePageSpecial : FavouritePage
  {
  }
}
