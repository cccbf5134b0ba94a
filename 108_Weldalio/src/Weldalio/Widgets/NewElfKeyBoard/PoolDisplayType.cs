namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// Which list a pool's results are shown in (ResponseDataModel.DisPlayNames); the members are
    /// the ones the pools' creators name.
    /// </summary>
    public enum PoolDisplayType
    {
        AddWatchList,
        ElfCache
    }
}
