using Weldalio.Core.Interfaces.Dto;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Candle reply for a single security; Data and dataEx may both be null when nothing came back.
    /// </summary>
    public interface ICandleMarketReplyData : IReplyData
    {
        /// <summary>
        /// Rows looked up by their time value, with each row mapping fields to values.
        /// </summary>
        IDictionary<FieldValue, IDictionary<Field, FieldValue>> TimeToDictionary { get; }

        /// <summary>
        /// data
        /// </summary>
         IList<IDictionary<Field, FieldValue>>? Data { get; set; }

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
