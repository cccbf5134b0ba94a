namespace RealtimeCalcFields
{
    /// <summary>
    /// The service the V1 trend subscriptions resolve to carry out their subscribe operation
    /// (TrendSubscribeParamsV1.SubscribeOperation): SubscriptionPusher, which polls the trend and
    /// pushes it to the subscribed jobs, is registered under it.
    /// </summary>
    public abstract class SubscribeOperationV1
    {
    }
}
