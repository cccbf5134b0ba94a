namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Separators of the script parser's lists: a comma, as the indicators' parameter lists are
    /// joined.
    /// </summary>
    public static class WeldalioSeperator
    {
        /// <summary>Splits one "RealtimeFieldList" entry into its three parts.</summary>
        public const char ParaListSeparator = ',';
    }
}
