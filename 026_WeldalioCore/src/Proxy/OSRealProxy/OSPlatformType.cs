/*
 * Enumerates three operating-system platforms: Windows, Linux and OSX.
 */
namespace Weldalio.Core.Proxy.OSRealProxy
{
    public enum OSPlatformType
    {
        Windows,

        Linux,

        OSX
    }
}
