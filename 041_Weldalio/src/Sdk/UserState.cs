namespace Weldalio.Sdk
{
    /// <summary>
    /// Sign-in state. Offline means a user who was online has lost the session, which differs from
    /// never having logged in.
    /// </summary>
    public enum UserState
    {
        NotLoggedIn = 0,
        LoggingIn = 1,
        Online = 2,
        Offline = 3,
    }
}
