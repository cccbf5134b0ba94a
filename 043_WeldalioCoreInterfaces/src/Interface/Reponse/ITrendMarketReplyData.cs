using Weldalio.Core.Interfaces.Dto;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Trend reply for a single security; Data holds concrete Dictionary rows rather than
    /// IDictionary ones, unlike the candle reply.
    /// </summary>
    public interface ITrendMarketReplyData : IReplyData
    {
        /// <summary>
        /// Rows looked up by their time value, with each row mapping fields to values.
        /// </summary>
        IDictionary<FieldValue, IDictionary<Field, FieldValue>> TimeToDictionary { get; }

        /// <summary>
        /// data
        /// </summary>
         IList<Dictionary<Field, FieldValue>>? Data { get; set; }

        /// <summary>
        /// data-ex
        /// </summary>
         IDictionary<Field, FieldValue>? dataEx { get; set; }

        /// <summary>
        /// The security of this record.
        /// </summary>
        Security Security { get; set; }
    }
}
