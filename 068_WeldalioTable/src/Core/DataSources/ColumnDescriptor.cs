using System;

namespace Weldalio.Table.Core.DataSources
{
    /// <summary>
    /// 列描述
    /// </summary>
    public class ColumnDescriptor
    {
        /// <summary>
        /// 列ID
        /// </summary>
        public string ColumnId { get; set; } = string.Empty;

        /// <summary>
        /// 列显示名称
        /// </summary>
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>
        /// 数据类型
        /// </summary>
        public Type DataType { get; set; } = typeof(object);
    }
}
