/*
 * FavouritePage subclass with an empty constructor, so base behaviour applies.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.LorroZa
{
	internal class FavouritePageSpecial : FavouritePage
	{
		public FavouritePageSpecial()
		{
		}
	}
}
