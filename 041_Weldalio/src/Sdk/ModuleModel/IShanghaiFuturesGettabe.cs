namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A futures grid that reports each list of futures it has fetched, so that a page can build
    /// its product buttons from the names.
    /// </summary>
    public interface IShanghaiFuturesGettabe
    {
        event futures_handler after_getting_futures;
    }
}
