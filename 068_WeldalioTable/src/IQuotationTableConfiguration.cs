namespace Weldalio.Table
{
    /// <summary>
    /// A quote table's business, as the pages and helpers reach it through the table widget.
    /// </summary>
    public interface IQuotationTableConfiguration
    {
        TableBusinessBase QuoteService { get; }

        /// <summary>Runs the table on this business (its columns, sort and menus).</summary>
        void ConfigureQuoteService(TableBusinessBase quoteService);

        /// <summary>Shows the header scheme of this board (the system's with <paramref name="IsGetSystem"/>).</summary>
        void ReloadedType(TableGridIdentity type, bool IsGetSystem = false);

        /// <summary>Leaves these securities and the securities of these blocks out of the list.</summary>
        void FilterSpecialStocks(System.Collections.Generic.IEnumerable<Weldalio.Core.Security> excludeSecurities, System.Collections.Generic.IEnumerable<Weldalio.Core.Block> excludeBlocks);
    }

    /// <summary>
    /// A quote table's layout settings that the pages set.
    /// </summary>
    public interface IQuotationTableStyle
    {
        int FrozenColumnCount { get; set; }
    }

    /// <summary>
    /// The parts of <see cref="IQuotationTableController"/> that name no member of their own.
    /// </summary>
    public interface IQuotationTable
    {
    }

    public interface IQuotationTableInteraction
    {
    }

    public interface IQuotationTableData
    {
    }
}
