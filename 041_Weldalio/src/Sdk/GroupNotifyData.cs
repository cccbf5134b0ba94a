using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 数据分组
    /// </summary>
    public struct GroupNotifyData
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public int GropuType;
        /// <summary>
        /// 数据列表
        /// </summary>
        public List<NotifyData> DataList;
        /// <summary>
        /// 最后一条数据
        /// </summary>
        public DateTime LastestTime;
    }
}
