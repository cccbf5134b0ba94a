using System.Collections.Generic;

namespace Weldalio.Table.Core.ViewModels.Data;

/// <summary>
/// 行数据模型，表示表格中的一行记录
/// </summary>
public class RowData
{
    #region 私有字段

    /// <summary>
    /// 单元格数据字典
    /// </summary>
    private readonly Dictionary<string, object?> _cellValues = [];

    #endregion

    #region 公共属性

    /// <summary>
    /// 行索引（从0开始）
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// 是否被选中
    /// </summary>
    public bool IsSelected { get; set; }

    /// <summary>
    /// 是否为偶数行
    /// </summary>
    public bool IsEvenRow => Index % 2 == 0;

    /// <summary>
    /// 是否为奇数行
    /// </summary>
    public bool IsOddRow => !IsEvenRow;

    /// <summary>
    /// 行状态
    /// </summary>
    public RowState State { get; set; }

    /// <summary>
    /// 来源对象（用于数据绑定）
    /// </summary>
    public object? SourceObject { get; set; }

    #endregion

    #region 构造函数

    /// <summary>
    /// 默认构造函数
    /// </summary>
    public RowData()
    {
    }

    #endregion

    #region 公共方法

    /// <summary>
    /// 获取单元格值
    /// </summary>
    /// <param name="columnKey">列键</param>
    /// <returns>单元格值，不存在时返回null</returns>
    public object? GetCellValue(string columnKey)
    {
        // A missing key and a key stored with null both return null. Use ContainsColumn to tell
        // them apart. A null columnKey throws.
        return _cellValues.TryGetValue(columnKey, out var value) ? value : null;
    }

    /// <summary>
    /// 设置单元格值
    /// </summary>
    /// <param name="columnKey">列键</param>
    /// <param name="value">值</param>
    public void SetCellValue(string columnKey, object? value)
    {
        // Adds or overwrites. Keys use the default string comparer, so "Name" and "name" are
        // separate columns.
        _cellValues[columnKey] = value;
    }

    /// <summary>
    /// 检查是否包含指定列
    /// </summary>
    /// <param name="columnKey">列键</param>
    /// <returns>是否包含</returns>
    public bool ContainsColumn(string columnKey)
    {
        return _cellValues.ContainsKey(columnKey);
    }

    /// <summary>
    /// 获取所有列键
    /// </summary>
    /// <returns>列键集合</returns>
    public IEnumerable<string> GetColumnKeys()
    {
        // Returns the live key collection, not a copy. Setting or clearing cells while enumerating
        // it throws InvalidOperationException.
        return _cellValues.Keys;
    }

    /// <summary>
    /// 获取所有单元格值
    /// </summary>
    /// <returns>单元格值字典的只读副本</returns>
    public IReadOnlyDictionary<string, object?> GetAllCellValues()
    {
        // This is a snapshot: later SetCellValue calls do not show in it. The values themselves
        // are shared, not cloned.
        return new Dictionary<string, object?>(_cellValues);
    }

    /// <summary>
    /// 清空所有单元格数据
    /// </summary>
    public void Clear()
    {
        _cellValues.Clear();
    }

    /// <summary>
    /// 创建行数据的副本
    /// </summary>
    /// <returns>行数据的副本</returns>
    public RowData Clone()
    {
        // Shallow copy. SourceObject and every cell value reference the same objects as the
        // original row.
        var clone = new RowData
        {
            Index = Index,
            IsSelected = IsSelected,
            State = State,
            SourceObject = SourceObject
        };

        foreach (var kvp in _cellValues)
        {
            clone.SetCellValue(kvp.Key, kvp.Value);
        }

        return clone;
    }

    /// <summary>
    /// 字符串表示
    /// </summary>
    public override string ToString()
    {
        // For example, "Row[3] - 5 cells, Selected: False".
        return $"Row[{Index}] - {_cellValues.Count} cells, Selected: {IsSelected}";
    }

    #endregion
}
