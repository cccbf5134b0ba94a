namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Write-only switches for the big-trade warning subscription.
    /// </summary>
    public interface IBigTradeWaringSub
    {
        /// <summary>
        /// Marks whether this is the first subscription.
        /// </summary>
        bool IsFirstDoSub { set; }
        /// <summary>
        /// Marks whether the subscription is being cancelled.
        /// </summary>
        bool IsCancel { set; }
    }
}
