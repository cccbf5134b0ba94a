namespace Weldalio.Sdk.ApmReport
{
    /// <summary>
    /// Protocol version sent with APM reports.
    /// </summary>
    internal static class Constants
    {
        public const string ProxyVersion = "1.0";
    }
}
