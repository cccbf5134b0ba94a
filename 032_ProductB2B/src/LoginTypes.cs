namespace Product.B2B
{
    /// <summary>
    /// 登录类型: what a sign-in asks for (quotes and trading, trading only, a guest's quotes, ...)
    /// and the environment it goes to. The trading login request sends it as one character
    /// (WeituoHelper's login_type): the digits in the order the callers
    /// name the kinds; the behaviour records' names (GuestView,
    /// MarketAndTrade, OnlyTrade, OnlyMarket) are the same kinds under their other names.
    /// </summary>
    public enum LoginTypes
    {
        HQAndWeituo = '0',
        OnlyWeituo = '1',
        Guest = '2',
        OnlyHQ = '3',
        Login = '4',
        Fast = '5',
        LocalAuth = '6',
        FormalEnv = '7',
        SimulatedEnv = '8',

        MarketAndTrade = HQAndWeituo,
        OnlyTrade = OnlyWeituo,
        GuestView = Guest,
        OnlyMarket = OnlyHQ,
    }
}
