/*
 * Push protocol versions; PushVerUnknow is zero, and the rest follow from one.
 */
namespace Weldalio.Core.Protocols
{
    public enum PushVer
    {
        PushVerUnknow = 0,
        PushVerLegacy = 1,
        PushVer10 = 2,
        PushVer11 = 3,
        PushVer20 = 4,
        PushVer30 = 5,
    }
}
