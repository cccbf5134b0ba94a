namespace Weldalio.Plugins
{
    /// <summary>
    /// Secure settings of a plugin.
    /// </summary>
    public class IntelligentDiagnosisMTSecureSettings
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public IntelligentDiagnosisMTSecureSettings()
        {
        }
    }
}
