namespace Weldalio.Widgets
{
    /// <summary>
    /// The multi-stock comparison's top bar (StockCompareBar), as its declaration names it. No file
    /// calls a member through this interface, so it declares none; written from that declaration.
    /// </summary>
    public interface ICompareBar
    {
    }
}
