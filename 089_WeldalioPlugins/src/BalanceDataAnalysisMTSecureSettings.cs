/*
 * Declares an empty class with no fields or behaviour.
 */
namespace Weldalio.Plugins
{
    public class BalanceDataAnalysisMTSecureSettings
    {
    }
}
