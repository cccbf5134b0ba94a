/*
 * Holds one global, replaceable IFavouriteInstance, which starts as a FavoriteInstanceB2C.
 */
namespace Weldalio.NanoApps
{
    /// <summary>
    /// 自选股管理类
    /// </summary>
    public class FavoriteManager
    {
        public static IFavouriteInstance Current { get; set; } = new FavoriteInstanceB2C();
    }
}
