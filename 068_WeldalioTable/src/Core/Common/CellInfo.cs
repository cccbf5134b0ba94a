/*
 * Describes one table cell by row index, column index and column id, with optional bounds, cell
 * data, display value and hover tip text. Equality and hashing use only the three position fields.
 * Two instances at the same position therefore compare equal whatever their bounds or values, so
 * the type works as a dictionary key and in LINQ set operations such as Except. Both non-default
 * constructors reject a null column id. IsValid further requires non-negative indices and a
 * non-empty id.
 */
using System;
using Weldalio.Table.Core.ViewModels.Data;

namespace Weldalio.Table.Core.Common
{
    /// <summary>
    /// 单元格信息类
    /// 封装单元格相关的所有信息，用于简化事件传递和提升类型安全性
    /// </summary>
    public class CellInfo : IEquatable<CellInfo>
    {
        #region 属性

        /// <summary>
        /// 行索引
        /// </summary>
        public int RowIndex { get; set; }
        
        /// <summary>
        /// 列索引
        /// </summary>
        public int ColumnIndex { get; set; }
        
        /// <summary>
        /// 列ID（用于技术表格的柔性列系统）
        /// </summary>
        public string ColumnId { get; set; } = string.Empty;

        /// <summary>
        /// 单元格边界
        /// </summary>
        public System.Windows.Rect Bounds { get; set; }

        /// <summary>
        /// Optional data behind the cell; ToString falls back to its Value when the Value property
        /// below is null.
        /// </summary>
        public CellData? CellData { get; set; }
        
        /// <summary>
        /// Display value; ToString prefers it over CellData.Value.
        /// </summary>
        public object? Value { get; set; }
        
        public string? IconHoverTipText { get; set; }


        /// <summary>
        /// 是否为有效单元格
        /// </summary>
        public bool IsValid => RowIndex >= 0 && ColumnIndex >= 0 && !string.IsNullOrEmpty(ColumnId);
        
        #endregion

        #region 构造函数

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CellInfo() { }

        /// <summary>
        /// 基本构造函数
        /// </summary>
        public CellInfo(int rowIndex, int columnIndex, string columnId)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            // A null id throws, but an empty string is accepted here and only makes IsValid false.
            ColumnId = columnId ?? throw new ArgumentNullException(nameof(columnId));
        }
        
        /// <summary>
        /// 完整构造函数
        /// </summary>
        public CellInfo(int rowIndex, int columnIndex, string columnId,
                       System.Windows.Rect bounds, CellData? cellData = null)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            // Same null check as the basic constructor; Value and IconHoverTipText are left null.
            ColumnId = columnId ?? throw new ArgumentNullException(nameof(columnId));
            Bounds = bounds;
            CellData = cellData;
        }
        #endregion

        #region IEquatable实现
        
        /// <summary>
        /// Bounds, CellData, Value and IconHoverTipText are ignored, so R2C3("Price") with
        /// different bounds or values still equals another R2C3("Price").
        /// </summary>
        public bool Equals(CellInfo? other)
        {
            return other != null &&
                   RowIndex == other.RowIndex &&
                   ColumnIndex == other.ColumnIndex &&
                   ColumnId == other.ColumnId;
        }
        
        public override bool Equals(object? obj)
        {
            return obj is CellInfo other && Equals(other);
        }
        
        public override int GetHashCode()
        {
            // Hashes exactly the fields Equals compares, so equal instances hash alike; change
            // both together.
            return HashCode.Combine(RowIndex, ColumnIndex, ColumnId);
        }
        
        public static bool operator ==(CellInfo? left, CellInfo? right)
        {
            // With a null left the result is true only when right is also null; otherwise Equals
            // returns false for a null right.
            return left?.Equals(right) ?? right is null;
        }
        
        public static bool operator !=(CellInfo? left, CellInfo? right)
        {
            return !(left == right);
        }
        
        #endregion
        
        #region 辅助方法
        
        /// <summary>
        /// 创建位置信息的副本（不包含边界信息）
        /// </summary>
        public CellInfo CreatePositionCopy()
        {
            // Only position is copied: Bounds is default and CellData, Value and tip text are
            // null, yet the copy still equals the source.
            return new CellInfo(RowIndex, ColumnIndex, ColumnId);
        }
        
        /// <summary>
        /// 获取单元格的位置字符串
        /// </summary>
        public string GetPositionString()
        {
            // For example, row 2, column 3 and id "Price" give "R2C3(Price)".
            return $"R{RowIndex}C{ColumnIndex}({ColumnId})";
        }
        
        /// <summary>
        /// 重写ToString方法，便于调试
        /// </summary>
        public override string ToString()
        {
            // Value wins, then CellData.Value, then the literal text "null".
            var valueStr = Value?.ToString() ?? CellData?.Value?.ToString() ?? "null";
            return $"CellInfo[{GetPositionString()}] = {valueStr}";
        }
        
        #endregion
    }
}
