namespace Weldalio.Plugins
{
    /// <summary>
    /// How a ranking cell's text is made: the value as it is, or the code of the security the
    /// value names (the code column).
    /// </summary>
    internal enum SummaryRankConvertType
    {
        General,
        SecurityCode
    }
}
