namespace Weldalio.Widgets
{
    /// <summary>
    /// The two panel lists of the order-detail widgets: the orders and the cancellations.
    /// WeiTuo (委托) is the order list under the entrust-detail plug-in's name; None names
    /// neither list (the plug-in closes both pause tips with it).
    /// </summary>
    public enum WrapModes
    {
        Order,
        CheDan,
        WeiTuo = Order,
        None = 2
    }
}
