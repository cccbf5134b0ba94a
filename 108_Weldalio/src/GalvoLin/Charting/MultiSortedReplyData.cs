/*
 * Holds chart reply data whose rows are kept in sorted order, each row mapping quote fields to
 * values, and can clone itself.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace GalvoLin.Charting
{
    public class MultiSortedReplyData<Row> : SeriesSortedReplyData<Row, SortedDictionary<QuoteField, double>>
    {
        public MultiSortedReplyData(SortedDictionary<Row, SortedDictionary<QuoteField, double>> data) : base(data)
        {
            Data = data;
        }

        public MultiSortedReplyData() : base()
        {
        }

        public override SeriesReplyData Clone()
        {
            // The new outer dictionary gets its own row entries, but each row's inner field
            // dictionary is still the same object the original holds.
            var clone = new MultiSortedReplyData<Row>(new SortedDictionary<Row, SortedDictionary<QuoteField, double>>(Data));
            return CopyData(clone);
        }
    }
}
