namespace Weldalio.NanoApps
{
    /// <summary>
    /// What the favourites page's tabs are made by: <see cref="FavoriteManager.Current"/> holds one,
    /// <see cref="FavoriteInstanceB2C"/> is the one the program sets.
    /// </summary>
    public interface IFavouriteInstance
    {
        Weldalio.NanoApps.LegacyPages.LimitUpAnalysePage CreatelimitUpAnalyseGridCtrl { get; }
    }
}
