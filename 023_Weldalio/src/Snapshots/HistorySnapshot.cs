/*
 * Holds the inputs for a history snapshot request: the snapshot date, a source identifier, and the
 * securities and quote fields it covers. The internal constructor sets all four, and each one can
 * still be reassigned afterwards through its public setter.
 */
#region

using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

#endregion

namespace Snapshots {
    internal class HistorySnapshot : IHistorySnapshotParameters, ISerializer, ISecuritiesHolder, IFieldsHolder {
        internal HistorySnapshot(DateTime snapshotDate, IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields,
            string sourceId) {
            Securities = securities;
            Fields = fields;
            SnapshotDate = snapshotDate;
            SourceId = sourceId;
        }

        public DateTime SnapshotDate { get; set; }
        public string SourceId { get; set; }
        public IReadOnlyCollection<Security> Securities { get; set; }
        public IReadOnlyCollection<QuoteField> Fields { get; set; }
    }
}
