using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Column layout for a statistics table: field, width, alignment and margin.
    /// </summary>
    public class EntiretyStyle
    {
        /// <summary>
        /// 字段信息
        /// </summary>
        public Field Field { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        public DataGridLength Width { get; set; }

        /// <summary>
        /// 格式样式
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// 布局
        /// </summary>
        public Thickness Thickness { get; set; }
    }

    /// <summary>
    /// Per-cell format and colour rules, in the SDK converters' terms (FieldTextConverter, FieldColorKeyCoverter read them).
    /// </summary>
    public class CellDataStyle
    {
        public Weldalio.Sdk.ModuleModel.FieldValueFormat FieldValueFormat { get; set; }
        public Weldalio.Sdk.ModuleModel.FieldValueColor FieldValueColor { get; set; }
    }
}
