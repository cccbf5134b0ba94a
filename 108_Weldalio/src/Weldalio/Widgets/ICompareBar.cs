namespace Weldalio.Widgets
{
    /// <summary>
    /// The multi-stock comparison's top bar (StockCompareBar), as its declaration names it. Nothing
    /// calls a member through this interface, so it declares none.
    /// </summary>
    public interface ICompareBar
    {
    }
}
