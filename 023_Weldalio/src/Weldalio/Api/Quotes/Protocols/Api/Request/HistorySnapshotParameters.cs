/*
 * Holds the inputs of a historical snapshot request: the snapshot date, the securities, the quote
 * fields and a source id. The internal constructor sets all four, and the interface exposes them
 * for reading and writing.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;


namespace Weldalio.Api.Quotes.Protocols.Api.Request
{
    internal class HistorySnapshotParameters : IHistorySnapshotParameters
    {
        /// <param name="securities">指定数据对应的证券。数据可以和证券无关。</param>
        /// <param name="field">要请求的字段。</param>
        internal HistorySnapshotParameters(DateTime snapshotDate, IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> field, string sourceId)
        {
            Securities = securities;
            Fields = @field;
            SnapshotDate = snapshotDate;
            SourceId = sourceId;
        }
        public DateTime SnapshotDate { get; set; }
        public string SourceId { get; set; }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

    }


}
