namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// How order levels are grouped (by level, by price, merged).
    /// </summary>
    public enum OrderLevelsType
    {
        OrderByLevel = 0,
        OrderByPrice = 1,
        Merge = 2,
        /// <summary>089's new bid/ask board's name for the orders at one price (it sets the price).</summary>
        PItem = OrderByPrice,
    }
}
