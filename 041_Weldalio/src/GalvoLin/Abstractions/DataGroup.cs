using System;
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
    }
}
