namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The import window, told where its imported securities go: to the favourites or to the
    /// block list (the block manager and the watch-list grids set one of the two before showing it).
    /// </summary>
    public interface IwhereFromImport
    {
        bool IsFromToFavorite { get; set; }

        bool IsFromToBlocklist { get; set; }
    }
}
