/*
 * Distinguishes normal operation from the account-switching mode.
 */
namespace Weldalio.Sdk
{
    public enum StatusMode
    {
        Normal, SwitchAccount
    }
}
