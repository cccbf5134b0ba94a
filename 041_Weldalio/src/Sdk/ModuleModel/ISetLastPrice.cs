namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget the page hands the last price of its security to (the money-making effect
    /// widget rates the market mood from it).
    /// </summary>
    public interface ISetLastPrice
    {
        double LastPrice { get; set; }
    }
}
