namespace Weldalio.Plugins
{
    /// <summary>
    /// Secure settings of a plugin.
    /// </summary>
    public class KeyStatisticsMTSecureSettings
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public KeyStatisticsMTSecureSettings()
        {
        }
    }
}
