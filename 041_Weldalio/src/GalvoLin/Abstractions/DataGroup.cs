using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 数据分组
    /// </summary>
    public class DataGroup
    {
        /// <summary>
        /// 分组组名
        /// </summary>
        public string GroupName { get; set; } = string.Empty;

        /// <summary>
        /// 分组名
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 分组条件
        /// </summary>
        public Func<IVariable, Value<double>, bool> GroupCondition { get; set; }

        /// <summary>
        /// How a mark series shows the group's points; none draws nothing.
        /// </summary>
        public HashSet<DrawPointLineType> DrawPointLineTypes { get; set; } = new HashSet<DrawPointLineType>();
    }
}
