/*
 * A begin/end pair of long time values; per the property comments, UTC values count milliseconds
 * from 1970-01-01.
 */
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Snapshots
{
    class CodeTimeRange : ICodeTimeRange
    {
        /// <summary>
        /// 开始时间，如果为UTC标准，则代表从1970年1月1日开始的的毫秒数
        /// </summary>
        public long BeginTime { get; set; }

        /// <summary>
        /// 结束时间，如果为UTC标准，则代表从1970年1月1日开始的的毫秒数
        /// </summary>
        public long EndTime { get; set; }
    }
}
