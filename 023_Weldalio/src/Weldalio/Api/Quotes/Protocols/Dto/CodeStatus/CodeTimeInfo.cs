using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus
{
    /// <summary>
    /// Trading-hours record for one date; Ranges maps a key to its list of time ranges and may be
    /// null.
    /// </summary>
    public class CodeTimeInfo : ICodeTimeInfo
    {
        /// <summary>
        /// 时间标识
        /// </summary>
        public int TimeIndex { get; set; }

        /// <summary>
        ///时区
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        ///整数型日期
        /// </summary>
        public int TradeDate { get; set; }

        /// <summary>
        ///时间段的键值对
        /// </summary>
        public IDictionary<string, IList<ICodeTimeRange>> Ranges { get; set; }
    }
}
