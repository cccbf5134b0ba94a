/*
 * Builds history-snapshot request parameters from a date, securities, fields and a source id. Both
 * overloads produce a HistorySnapshotParameters.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Factory;

internal class HistorySnapshotParameterFactory : IHistorySnapshotParameterFactory
{
    /// <summary>
    /// Wraps the single security in a one-element list so it goes through the same constructor as
    /// the multi-security overload.
    /// </summary>
    public IHistorySnapshotParameters Create(DateTime snapshotDate, Security security, IReadOnlyCollection<QuoteField> fields,
            string sourceId) =>
            new HistorySnapshotParameters(snapshotDate, new List<Security> { security }, fields, sourceId);

    public IHistorySnapshotParameters Create(DateTime snapshotDate, IReadOnlyCollection<Security> securities,
        IReadOnlyCollection<QuoteField> fields, string sourceId) =>
        new HistorySnapshotParameters(snapshotDate, securities, fields, sourceId);
}
