namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The trading session of a US security that a chart shows.
    /// </summary>
    public enum USATradingState
    {
        Day,
        PreTrading,
        AfterTrading,
        PRE_AFTER_TRADING,
        UnderwayBefore,
        UnderwayAfter,
        EAft,
        NonTradingTime,
    }
}
