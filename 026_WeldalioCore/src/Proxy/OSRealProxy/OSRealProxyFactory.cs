namespace Weldalio.Core.Proxy.OSRealProxy
{
    public static class OSRealProxyFactory
    {
        /// <summary>
        /// Returns the appropriate OSRealProxyBase instance based on the current OS platform.
        /// </summary>
        public static OSRealProxyBase GetRealProxy()
        {
            var currentPlatform = OSRealProxyBase.GetOSPlatform();

            // Only Windows has a platform-specific reader; every other platform gets the base
            // implementation.
            if (currentPlatform == OSPlatformType.Windows)
                return new WindowRealProxy();

            return new OSRealProxyBase();
        }

        /// <summary>
        /// Returns the OS system proxy configuration.
        /// </summary>
        public static ProxyInfo GetProxyServer()
        {
            var proxy = GetRealProxy();
            return proxy.GetRealProxyInfo();
        }
    }
}
