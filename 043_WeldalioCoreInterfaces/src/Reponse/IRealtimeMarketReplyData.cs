using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Dto;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Reponse
{
    /// <summary>
    /// Reply for one realtime request; Data is keyed by security, then by field, and may be null
    /// until filled.
    /// </summary>
    public interface IRealtimeMarketReplyData : IReplyData
    {
        /// <summary>
        /// data
        /// </summary>
        IDictionary<Security, IDictionary<Field, object>>? Data { get; set; }

        /// <summary>
        /// The request model.
        /// </summary>
        IRealtimeMarketModel RequestModel { get; set; }

        /// <summary>
        /// data merge.
        /// </summary>
        /// <param name="mergedData"></param>
        void Merge(IDictionary<Security, IDictionary<Field, object>> mergedData);
    }
}
