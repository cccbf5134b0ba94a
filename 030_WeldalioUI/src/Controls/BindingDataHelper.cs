/*
 * Describes a row-and-column cell layout and the attribute that drives it. A data type marks its
 * properties with DataSourceBindingAttribute, giving header, row, column, alignment and optional
 * theme brush. BTSCard reflects over these to make one BindingDataUnit per marked property and
 * groups them into a BindingDataRow per item. Each row derives its grid size from the highest Row
 * and Column indexes among its units. ConvertToTitleRow turns header units into a single header
 * row.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 绑定数据排版帮助类
    /// </summary>
    public class BindingDataRow
    {
        /// <summary>
        /// 列
        /// </summary>
        public System.Collections.Generic.List<BindingDataUnit> Units
        {
            get;
            // Init-only means the list reference is fixed after construction, but its contents can
            // still be changed, which ConvertToTitleRow relies on.
            init;
        }

        /// <summary>
        /// 列数
        /// </summary>
        public int Columns
        {
            get
            {
                // Column count is the highest column index plus one, e.g. indexes 0 to 3 give 4;
                // null or empty Units gives 1.
                return Units?.Max(t => (int?)t.Column) + 1 ?? 1;
            }
        }

        /// <summary>
        /// 行数
        /// </summary>
        public int Rows
        {
            get
            {
                // Same rule as Columns: units all on row 0 give 1, and a unit on row 1 gives 2.
                return Units?.Max(t => (int?)t.Row) + 1 ?? 1;
            }
        }

        /// <summary>
        /// Read by BTSTemplateSelector to choose the row template; the constructor defaults it to
        /// Candle.
        /// </summary>
        public BTSType BTSType
        {
            get;
            set;
        }

        public BindingDataRow(System.Collections.Generic.List<BindingDataUnit> units, BTSType type = BTSType.Candle)
        {
            this.Units = units;
            this.BTSType = type;
        }

        /// <summary>
        /// Starts a row with an empty list so ConvertToTitleRow can add units to it.
        /// </summary>
        private BindingDataRow() : this(new System.Collections.Generic.List<BindingDataUnit>(), BTSType.Candle)
        {

        }

        /// <summary>
        /// Keeps each unit whose Value is non-null and not equal to an earlier kept Value, places
        /// it on row 0 and gives it the theme's Brush.Gray8 brush. Example: Values "A", null, "A"
        /// at columns 0, 1, 2 yield one unit at column 0. Because header units carry header text,
        /// properties declared without a header produce no header cell.
        /// </summary>
        public static BindingDataRow ConvertToTitleRow(System.Collections.Generic.List<BindingDataUnit> units)
        {
            BindingDataRow dataRow = new BindingDataRow();
            foreach (var item in units)
            {
                // The duplicate check uses Equals on Value, so the first unit with a given header
                // keeps its column.
                if (item.Value != null && !dataRow.Units.Any(t => t.Value?.Equals(item.Value) == true))
                {
                    dataRow.Units.Add(new BindingDataUnit()
                    {
                        Row = 0,
                        Value = item.Value,
                        Column = item.Column,
                        HorizontalAlignment = item.HorizontalAlignment,
                        PropertyName = item.PropertyName,
                        Foreground = Theme.SolidColorBrushes["Brush.Gray8"]
                    });
                }

            }
            return dataRow;
        }
    }

    /// <summary>
    /// 单个数据绑定单元
    /// </summary>
    public class BindingDataUnit
    {
        /// <summary>
        /// 属性值
        /// </summary>
        public object Value
        {
            // Header units hold the localized header text; data units hold the source property's
            // value, which may be null.
            get;
            set;
        }

        /// <summary>
        /// 属性名
        /// </summary>
        public string PropertyName
        {
            // Links a data unit back to its source property; BTSCard matches it by exact,
            // case-sensitive name.
            get;
            set;
        }

        /// <summary>
        /// 行
        /// </summary>
        public int Row
        {
            get;
            set;
        }

        /// <summary>
        /// 列
        /// </summary>
        public int Column
        {
            get;
            set;
        }

        /// <summary>
        /// 水平排版方式
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// 前景色
        /// </summary>
        public SolidColorBrush Foreground
        {
            // May be null; BTSCard then substitutes the data item's ValueForeground.
            get;
            set;
        }
    }

    /// <summary>
    /// 数据绑定描述属性
    /// </summary>
    [DebuggerDisplay("HeaderName:{HeaderName}, Row:{Row}, Column:{Column}")]
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class DataSourceBindingAttribute : Attribute
    {
        /// <summary>
        /// 合并行名称
        /// </summary>
        public string HeaderName
        {
            get;
            init;
        }

        /// <summary>
        /// 水平方式
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get;
            init;
        }

        /// <summary>
        /// 前景色关键字
        /// </summary>
        public SolidColorBrush Foreground
        {
            // Resolved from the theme when the attribute instance is created, which happens each
            // time reflection reads the attribute, so it reflects the theme current at that read.
            get;
            set;
        }

        /// <summary>
        /// 列
        /// </summary>
        public int Column
        {
            get;
            init;
        }

        /// <summary>
        /// 行
        /// </summary>
        public int Row
        {
            get;
            init;
        }

        /// <summary>
        /// Every other constructor chains here. A null or empty brush key leaves Foreground null,
        /// and a null or empty header leaves HeaderName null. Overloads without a row argument use
        /// row 0.
        /// </summary>
        public DataSourceBindingAttribute(string header, int row, int column, HorizontalAlignment horizontal, string brush)
        {
            if (!string.IsNullOrEmpty(brush))
            {
                Foreground = Theme.SolidColorBrushes[brush];
            }
            if (!string.IsNullOrEmpty(header))
            {
                HeaderName = Theme.Languages.GetCurrentLanguageText(header, true);
            }
            this.Column = column;
            this.Row = row;
            this.HorizontalAlignment = horizontal;
        }

        public DataSourceBindingAttribute(string header, int row, int column, HorizontalAlignment horizontal)
             : this(header, row, column, horizontal, null)
        {

        }


        public DataSourceBindingAttribute(string header, int column, HorizontalAlignment horizontal, string brush)
              : this(header, 0, column, horizontal, brush)
        {
        }

        public DataSourceBindingAttribute(int column, HorizontalAlignment horizontal, string brush)
             : this(null, 0, column, horizontal, brush)
        {
        }


        public DataSourceBindingAttribute(string header, int column, HorizontalAlignment horizontal)
        : this(header, 0, column, horizontal, null)
        {
        }

        public DataSourceBindingAttribute(int column, HorizontalAlignment horizontal)
             : this(null, 0, column, horizontal, null)
        {
        }

        public DataSourceBindingAttribute(int row, int column, HorizontalAlignment horizontal)
             : this(null, row, column, horizontal, null)
        {
        }

        public DataSourceBindingAttribute(int row, int column, HorizontalAlignment horizontal, string brush)
                  : this(null, row, column, horizontal, brush)
        {
        }
    }
}
