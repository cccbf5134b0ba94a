namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A trade-detail widget that can list only the big trades (the level-2 big-trade history
    /// turns it on, the super-trader pages turn it off).
    /// </summary>
    public interface ISetBigTradeDetails
    {
        bool IsBigTradeMode { set; }
    }
}
