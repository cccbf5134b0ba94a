namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The language an indicator is written in (built-in system indicators, formula languages, Python, Pine Script, strategies, patterns).
    /// </summary>
    public enum IndicatorLanguageType
    {
        System,
        MyLanguage,
        PineScript,
        Python,
        Strategy,
        Pattern,
    }
}
