/*
 * Secure settings type for the plugin; it holds no values.
 */
namespace Weldalio.Plugins
{
    public class TransactionDetailsMTSecureSettings
    {

    }
}
