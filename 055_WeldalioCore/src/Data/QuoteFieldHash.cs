namespace Weldalio.Core.Data
{
    /// <summary>
    /// Quote field ids by name, as DataModelConstants.GetQuoteField takes them (the ids that
    /// QuoteFields registers its fields under).
    /// </summary>
    public static class QuoteFieldHash
    {
        /// <summary>最新价: the id of QuoteFields.latest.</summary>
        public const uint latest = 10;
    }
}
