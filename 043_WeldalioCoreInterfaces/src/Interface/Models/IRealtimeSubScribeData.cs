/*
 * Realtime push payload: a read-only map from Security to untyped field values keyed by
 * QuoteField, so consumers must cast each value.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Reponse;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Models
{
    public interface IRealtimeSubScribeData : ISubscribeDataBase, IQuerySecurityData
    {
        IDictionary<Security, IDictionary<QuoteField, object>> Data { get; }
    }
}
