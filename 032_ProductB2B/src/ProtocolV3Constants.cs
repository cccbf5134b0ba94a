/*
 * Copies the app id and secret from B2BProduct.Config once, when the type initializes.
 */
namespace Product.B2B
{
    internal static class ProtocolV3Constants
    {
        public static readonly string Appid = B2BProduct.Config.WatchListAppId;
        public static readonly string Appsecret = B2BProduct.Config.WatchListAppSecret;
    }
}
