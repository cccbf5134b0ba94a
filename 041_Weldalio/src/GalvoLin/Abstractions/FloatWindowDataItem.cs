using System;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 悬浮框数据项
    /// </summary>
    public class FloatWindowDataItem
    {
        /// <summary>
        /// 项目名
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 项目条件
        /// </summary>
        public Func<double, double, string> ItemCondition { get; set; }
    }
}
