/*
 * Numbers the two device request kinds: public key 0, data 1.
 */
namespace Weldalio.Core
{
    public enum DeviceRequsetType
    {
        DeviceRequestTypePublicKey = 0,
        DeviceRequestTypeData = 1,
    }
}
