namespace Weldalio.Widgets
{
    /// <summary>
    /// The two panel lists of the order-detail widgets: the orders and the cancellations.
    /// </summary>
    public enum WrapModes
    {
        Order,
        CheDan
    }
}
