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
        // The Level-2 sign-in by the trade client's id (EvriZo's login box): Ruling 3, the next free number.
        Clientid = 3,
        // The Level-2 sign-in by the fund account (LantaZo's login box): Ruling 3, the next free number.
        FUND_CODE = 4
    }
}
