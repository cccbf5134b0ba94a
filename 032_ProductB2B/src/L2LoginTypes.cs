#pragma warning disable 1591

namespace Product.B2B
{
    /// <summary>
    /// Login modes for level-2 access; zero means no level-2 login.
    /// </summary>
    public enum L2LoginTypes
    {
        LoginNoLevel2 = 0,
        LoginByAccount = 1,
        LoginByAuto = 2,
        // The Level-2 sign-in by the trade client's id (EvriZo's login box).
        Clientid = 3,
        // The Level-2 sign-in by the fund account (LantaZo's login box).
        FUND_CODE = 4,
        // The Level-2 sign-in of NorreTix's stock accounts and of GaltaLia's direct-connect ETF sign-in
        // (041's L2LoginTypes.大池 is 5).
        Stock = 6,
        直连登录ETF = 7,
        // The B2B sign-in's names (AuthCenterTcpB2B) for the same two Level-2 sign-ins (aliases): by the
        // passport's Level-2 session (the automatic one asks for it) and by the Level-2 account.
        BySessionId = LoginByAuto,
        ByAccount = LoginByAccount
    }
}
