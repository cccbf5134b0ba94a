namespace Weldalio.Plugins
{
    /// <summary>
    /// Has no members; it fills the secure settings type argument.
    /// </summary>
    public class PerformanceTrendMTSecureSettings
    { }
}
