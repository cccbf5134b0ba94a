/*
 * Managed copy of the host notification kinds, numbered like Cef.HostNotificationType.
 */
namespace ZenveFen.NET.SDK
{
    public enum HostNoticationType
    {
        SecurityChanged = 0,
        SelfStocksChanged = 1,
        OnClosing = 2
    }
}
