namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Timeouts and limits of the binary pack client and its sessions.
    /// </summary>
    public static class BinaryPackClientDefines
    {
        /// <summary>Milliseconds to open the TCP connection to a quote server.</summary>
        public const int ConnectTimeout = 5000;

        /// <summary>Seconds a send may block (the client multiplies by 1000).</summary>
        public const int SendTimeout = 5;

        /// <summary>Milliseconds to wait for the login reply after connecting.</summary>
        public const int LoginResponseTimeout = 5000;

        /// <summary>
        /// Milliseconds to wait for a request's reply; below the 5000 that auction requests are raised to.
        /// </summary>
        public const int ResponseTimeout = 3000;

        /// <summary>Packs longer than this many bytes are handled off the receiving thread.</summary>
        public const int AsyncLimitSize = 64 * 1024;

        /// <summary>Milliseconds the session watchdog waits before its first check.</summary>
        public const int WatchSessionDogStartWaitTime = 10000;
    }
}
