namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// The handle of a generic field subscription (a list of securities and fields); its pushes
    /// carry GenericSubscribePushData.
    /// </summary>
    public class GenericSubscriptor : Subscriptor
    {
        internal GenericSubscriptor(SubscriptionArgs args, Subscription impl)
            : base(args, impl)
        {
        }
    }
}
