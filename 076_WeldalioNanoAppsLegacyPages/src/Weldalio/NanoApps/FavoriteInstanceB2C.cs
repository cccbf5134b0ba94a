/*
 * Default favourites instance used by FavoriteManager; each read of CreatelimitUpAnalyseGridCtrl
 * constructs a new LimitUpAnalysePage.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Weldalio.NanoApps
{
    /// <summary>
    /// 自选股实例
    /// </summary>
    public class FavoriteInstanceB2C : IFavouriteInstance
    {
        public LimitUpAnalysePage CreatelimitUpAnalyseGridCtrl => new LimitUpAnalysePage();
    }
}
