/*
 * Pack kind: Auth at zero, the default, or Normal at one.
 */
namespace Weldalio.Core.Protocols
{
    public enum PackType
    {
        Auth = 0,
        Normal = 1,
    }
}
