/*
 * The secure-settings type for LimitupGeneMTOptions; it declares no members.
 */
namespace Weldalio.Plugins
{
    public class LimitupGeneMTSecureSettings
    {
    }
}
