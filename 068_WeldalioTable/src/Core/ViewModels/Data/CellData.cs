namespace Weldalio.Table.Core.ViewModels.Data;

/// <summary>
/// 表格单元格数据结构，表示表格中的单个数据点
/// </summary>
public struct CellData
{
    /// <summary>
    /// 单元格的值
    /// </summary>
    public object? Value { get; set; }

    /// <summary>
    /// 格式化文本
    /// </summary>
    private string? _formattedText;

    /// <summary>
    /// 是否有工具提示
    /// </summary>
    public bool HasTooltip { get; set; }

    /// <summary>
    /// 提示文本内容
    /// </summary>
    public string? TooltipText { get; set; }

    /// <summary>
    /// 单元格状态
    /// </summary>
    public CellState State { get; set; }

    /// <summary>
    /// 来源对象（如绑定来源）
    /// </summary>
    public RowData? SourceObject { get; set; }

    /// <summary>
    /// 检查单元格是否为空
    /// </summary>
    /// <returns>如果单元格值为空则返回true，否则返回false</returns>
    public readonly bool IsEmpty => Value is null || (Value is string s && string.IsNullOrEmpty(s));

    /// <summary>
    /// 检查单元格是否被选中
    /// </summary>
    /// <returns>如果单元格状态为选中则返回true，否则返回false</returns>
    public readonly bool IsSelected => State == CellState.Selected;

    /// <summary>
    /// 获取显示文本
    /// </summary>
    /// <returns>单元格显示的文本</returns>
    public readonly string GetDisplayText()
    {
        // A formatted text, when given, is used as is. Otherwise a null Value yields an empty
        // string, and any other value uses its own ToString, so numbers follow the current culture.
        return _formattedText ?? Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// 获取工具提示文本
    /// </summary>
    /// <returns>单元格提示的文本</returns>
    public readonly string GetTooltipText()
    {
        // Only a null TooltipText falls back to the display text. An explicit empty string is
        // returned as is.
        return TooltipText ?? GetDisplayText();
    }

    /// <summary>
    /// 创建空的单元格数据
    /// </summary>
    /// <returns>空的CellData实例</returns>
    public static CellData Empty => new()
    {
        Value = null,
        State = CellState.Normal
    };

    /// <summary>
    /// 创建包含值的单元格数据
    /// </summary>
    /// <param name="value">单元格值</param>
    /// <param name="formattedText">格式化文本</param>
    /// <param name="sourceObject">来源对象</param>
    /// <returns>创建的CellData实例</returns>
    public static CellData Create(object? value, string? formattedText = null, RowData? sourceObject = null)
    {
        // HasTooltip stays false and TooltipText null here, so GetTooltipText returns the display
        // text.
        return new CellData
        {
            Value = value,
            _formattedText = formattedText,
            State = CellState.Normal,
            SourceObject = sourceObject
        };
    }

    /// <summary>
    /// 重写ToString以提供调试信息
    /// </summary>
    /// <returns>单元格数据的字符串表示</returns>
    public readonly override string ToString()
    {
        // For example, Value 42 in the Normal state gives "Cell[42] State: Normal".
        return $"Cell[{GetDisplayText()}] State: {State}";
    }
}
