namespace Weldalio.Sdk
{
    /// <summary>
    /// Most values are non-sequential codes that appear to match external data, so keep each number
    /// unchanged when adding members.
    /// </summary>
    public enum StockNameType
    {
        UnKnow = 0,
        SecurityName = 1,
        TrasactionCode = 116,
        EnglishName = 101,
        AnotherName = 97,
        HistoryName = 104,
        FullName = 102,
        ShowCode = 115,
        /// <summary>The name in the program's language (059's MCP tools).</summary>
        LocalizedChineseAndEnglishName = 117,
        /// <summary>An index's full name (the security header's tooltip for US indexes).</summary>
        IndexFullName = 118,
    }
}
