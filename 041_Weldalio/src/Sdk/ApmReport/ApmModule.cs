namespace Weldalio.Sdk.ApmReport
{
    /// <summary>
    /// The area an APM performance record is filed under.
    /// </summary>
    internal enum ApmModule
    {
        Login = 0,
        HTTP = 1,
        TCP = 2,
        Web = 3,
        Error = 4,
        Business = 5,
    }
}
