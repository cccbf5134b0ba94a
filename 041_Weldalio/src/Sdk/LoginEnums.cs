/*
 * Two enums for a login outcome: whether it succeeded, and the phase where it failed.
 */
namespace Weldalio.Sdk
{
    public enum LoginStage
    {
        Success,
        Fail
    }

    /// <summary>
    /// Ten phases numbered 0 to 9; reordering shifts their numeric values.
    /// </summary>
    public enum LoginFailPhase
    {
        LoginPassword,
        LoginGuestAccount,
        LoginCancel,
        LoginThirdParty,
        LoginAuthCenter,
        LoginAddSalt,
        LoginDNSResolve,
        DoLoginReturn,
        DoLoginException,
        LoginFailMainFrame
    }
}
