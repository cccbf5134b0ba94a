namespace Weldalio.Core.StockAlert
{
    /// <summary>
    /// The user's price-alert manager (IUserBusiness.StockAlertManager).
    /// </summary>
    public interface IStockAlertManager
    {
    }
}
