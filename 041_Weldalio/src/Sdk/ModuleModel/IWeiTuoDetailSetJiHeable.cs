namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// An order-detail widget that the bid/ask board tells the stock's trading-halt text.
    /// </summary>
    public interface IWeiTuoDetailSetJiHeable
    {
        string StopBrand { set; }
    }
}
