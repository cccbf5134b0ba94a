using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using System;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 表格列特性
    /// </summary>
    public class GridColumn
    {
        /// <summary>
        /// Colunm特性
        /// </summary>
        public GridColumnAttribute ColumnAttribute { get; set; }
        /// <summary>
        /// Every column holds a reference to the same class-level attribute, so its FontSize is
        /// shared by all cells.
        /// </summary>
        public GridAttribute GridAttribute { set; get; }

        /// <summary>
        /// 列排序字段
        /// </summary>
        public int Order { set; get; }

        /// <summary>
        /// 列绑定属性名称
        /// </summary>
        public string PropertyName { set; get; }

    }


    /// <summary>
    /// 表格列属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class GridColumnAttribute : Attribute
    {
        /// <summary>
        /// 头部文本内容
        /// </summary>
        public string HeaderText { get; set; }

        /// <summary>
        /// 表格列的宽度
        /// </summary>
        public double Width { get; set; }


        /// <summary>
        /// 最大宽度
        /// </summary>
        public double MaxWidth { set; get; }

        /// <summary>
        /// 列水平对齐方式
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// 列宽度单位
        /// </summary>
        public GridUnitType UnitType { get; set; }
        /// <summary>
        /// The colour rule is passed to FieldColorKeyCoverter, which picks each cell's foreground
        /// key.
        /// </summary>
        public FieldValueColor Color { get; set; } = FieldValueColor.None;

        /// <summary>
        /// 列排序字段
        /// </summary>
        public int Order { set; get; }

        /// <summary>
        /// 数据转化方式
        /// </summary>
        public FieldValueFormat Format { set; get; }

        /// <summary>
        /// The default of int.MaxValue means text is never cut. Any smaller value truncates the
        /// text and adds a tooltip.
        /// </summary>
        public int MaxWords { set; get; } = int.MaxValue;
        /// <summary>
        /// 绑定的FieldID
        /// </summary>
        public uint BingdingFieldID { set; get; }
    }
}
