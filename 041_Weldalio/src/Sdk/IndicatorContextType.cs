namespace Weldalio.Sdk
{
    /// <summary>
    /// The kinds of indicator script whose files IndicatorFileHelper keeps (the flag of
    /// GetUserCustomIndicatorPath).
    /// </summary>
    public enum IndicatorContextType : uint
    {
        CandleIndicatorType,
        MyLangaugeType,
        PineScriptType,
    }
}
