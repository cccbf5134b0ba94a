using Weldalio.Core;
using Weldalio.NanoApps;


namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// 自选股页
    /// </summary>
    internal class FavouritePageSpecial : FavouritePage
    {
    }
}
