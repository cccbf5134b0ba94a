namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Where a browser stands in injecting a page adapter's scripts: nothing injected for the shown
    /// address yet, one script injected and the page's "onClientHook" notice awaited before the
    /// next, or every script injected.
    /// </summary>
    internal enum JSInjectType
    {
        BEFORE_INJECT,
        INJECT_WAIT_NOTIFY,
        AFTER_INJECT,
    }
}
