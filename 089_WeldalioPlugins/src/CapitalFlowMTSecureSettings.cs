/*
 * Holds no settings; the class declares only an empty constructor.
 */
namespace Weldalio.Plugins
{
    public class CapitalFlowMTSecureSettings
    {
        public CapitalFlowMTSecureSettings() 
        {

        }
    }
}
