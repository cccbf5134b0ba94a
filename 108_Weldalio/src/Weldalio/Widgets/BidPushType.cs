namespace Weldalio.Widgets
{
    /// <summary>The store a push landed in: orders (委托) or cancellations (撤单).</summary>
    public enum BidPushType
    {
        WeiTuo,
        Chedan,
        Weituo = WeiTuo,
    }
}
