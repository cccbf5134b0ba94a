namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A futures grid that reports each batch of futures quotes it received, with the block they
    /// belong to (the futures page builds its product buttons from them).
    /// </summary>
    public interface IShanghaiFuturesGettabe
    {
        event futures_handler after_getting_futures;
    }
}
