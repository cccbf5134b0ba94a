namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A trade widget with pages (tabs) that its opener can turn to, such as the strategy
    /// management and the arbitrage trade settings that the trade client's modules make.
    /// </summary>
    public interface ISelectedIndexSettable
    {
        void SetSelectedIndex(int index);
    }
}
