namespace Weldalio.Sdk
{
    /// <summary>
    /// The kinds of indicator script whose files IndicatorFileHelper keeps (the flag of
    /// GetUserCustomIndicatorPath). No file gives the numbers: the plain order (README, issue 26 wave 14).
    /// </summary>
    public enum IndicatorContextType : uint
    {
        CandleIndicatorType,
        MyLangaugeType,
        PineScriptType,
    }
}
