namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The payment pages whose result the client shows once their window closes.
    /// </summary>
    public enum WebCallBackBusinessKey
    {
        L2PaidResultWindow = 0,
        CMERealtimePaidResultWindow = 1,
    }
}
