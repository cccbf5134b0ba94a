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
