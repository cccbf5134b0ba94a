namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// The message an option grid publishes when its columns change (OptionCommon.RiseGridHeaderChanged):
    /// the other option boards take the columns, the sender knows itself by its hash code.
    /// </summary>
    public class GridHeaderChangedEventArg
    {
        public int SenderHashCode { get; set; }

        /// <summary>The new columns, as JSON of their RelatedQuotationDefinition list.</summary>
        public string ColumnDefinitionsString { get; set; }
    }
}
