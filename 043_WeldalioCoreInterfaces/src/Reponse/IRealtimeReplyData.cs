using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Reponse
{
    /// <summary>
    /// Realtime snapshot reply: field values by security.
    /// </summary>
    public interface IRealtimeReplyData : IReplyData, IQuerySecurityData
    {
        IDictionary<Security, IDictionary<QuoteField, object>> Data { get; set; }

        IRealtimeQuoteParameters RequestModel { get; set; }

        void Merge(IDictionary<Security, IDictionary<QuoteField, object>> mergedData);
    }
}
