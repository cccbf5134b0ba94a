using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core.Center.Center
{
    /// <summary>
    /// 缓存索引类
    /// </summary>
    public class DataIndex
    {
        /// <summary>
        /// 数据时间
        /// </summary>
        public Int64 TimeTicks { get; set; }

        /// <summary>
        /// key值
        /// </summary>
        public String Key { get; set; }

        /// <summary>
        /// Taken from the response's PushKey.SharedKey. It is null when the response has no
        /// PushKey.
        /// </summary>
        public String PushShareKey { get; set; }
    }
}
