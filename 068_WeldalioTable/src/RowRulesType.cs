namespace Weldalio.Table
{
    /// <summary>
    /// How a quote table lays out its rows: Normal (NormalType, the same rule) spreads equal rows
    /// over the table's height, Rolling places the rows of the custom models the business gives,
    /// Smart and Border are the row styles the newer table view models ask for.
    /// </summary>
    public enum RowRulesType
    {
        Normal,
        NormalType = Normal,
        Rolling,
        Smart,
        Border,
    }
}
