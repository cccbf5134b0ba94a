/*
 * JalbeRio favourites page, inherits all behaviour from FavouritePage.
 */
namespace Product.B2B.JalbeRio
{
	class FavouritePageSpecial : FavouritePage
	{
	}
}
