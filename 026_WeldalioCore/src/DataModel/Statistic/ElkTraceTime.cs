/*
 * Implements IELKTraceTime as a plain holder of DateTime stamps for one traced request's stages,
 * from business send through session pick, request send, response receipt and parsing.
 */
#region USING命名空间
using System;
using Weldalio.Core.Interfaces.ELK;

#endregion

namespace Weldalio.Core.DataModel.Statistic
{
    /// <summary>
    ///     链路详情毫秒
    /// </summary>
    public class ElkTraceTime : IELKTraceTime
    {
        #region PUBLIC INSTANCE PROPERTYS

        /// <summary>
        /// Set to local time at construction; the other stamps stay DateTime.MinValue until
        /// assigned.
        /// </summary>
        public DateTime BusinessSendTime { get; set; } = DateTime.Now;

        public DateTime PickSessionStartTime { get; set; }

        public DateTime SendRequestStartTime { get; set; }

        public DateTime SendRequestCompletedTime { get; set; }

        public DateTime ReceivedResponseTime { get; set; }

        public DateTime ResponseParsingStartTime { get; set; }

        public DateTime ResponseParsingCompletedTime { get; set; }

        #endregion
    }
}
