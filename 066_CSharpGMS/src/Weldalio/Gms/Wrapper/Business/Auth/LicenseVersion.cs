/*
 * Fixes the license versions at the integers 3 and 4, and no other value has a name.
 */
namespace Weldalio.Gms.Wrapper.Business.Auth {
    internal enum LicenseVersion {
        V3 = 3,
        V4 = 4
    }
}
