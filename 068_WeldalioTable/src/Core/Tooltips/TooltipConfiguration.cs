using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Core.Tooltips;

/// <summary>
/// 提示配置
/// </summary>
public class TooltipConfiguration : ITooltipConfiguration
{
    /// <summary>
    /// 提示显示模式
    /// </summary>
    public TooltipMode TooltipMode { get; set; }

    /// <summary>
    /// 仅在文本截断时显示提示
    /// </summary>
    public bool TooltipOnlyForTruncated { get; set; } = true;

    /// <summary>
    /// 单元格内边距
    /// </summary>
    public Thickness CellPadding { get; set; } = new (4);

    /// <summary>
    /// 字体族
    /// </summary>
    public FontFamily? FontFamily { get; set; }

    /// <summary>
    /// 字体大小
    /// </summary>
    public double? FontSize { get; set; }

    /// <summary>
    /// 字体粗细
    /// </summary>
    public FontWeight? FontWeight { get; set; }

    /// <summary>
    /// 内容提供者
    /// </summary>
    public ITooltipContentProvider? ContentProvider { get; set; }

    /// <summary>
    /// 自定义样式
    /// </summary>
    public TooltipStyle? CustomStyle { get; set; }

    /// <summary>
    /// 创建默认提示配置
    /// </summary>
    public ITooltipConfiguration CreateDefault()
    {
        // These factories are instance members but ignore this instance's settings and always
        // return a new object. Defaults are truncated-only tips, 4 padding on every side and no
        // font overrides.
        return new TooltipConfiguration();
    }

    /// <summary>
    /// 创建自动检测提示配置（推荐）
    /// </summary>
    public ITooltipConfiguration CreateAutoDetect()
    {
        // TooltipOnlyForTruncated is already true by default. Setting it here keeps this preset
        // fixed if the default changes.
        return new TooltipConfiguration
        {
            TooltipMode = TooltipMode.Auto,
            TooltipOnlyForTruncated = true
        };
    }

    /// <summary>
    /// 创建禁用提示配置
    /// </summary>
    public ITooltipConfiguration CreateDisabled()
    {
        // All other properties keep their defaults, including TooltipOnlyForTruncated = true.
        return new TooltipConfiguration
        {
            TooltipMode = TooltipMode.Disabled
        };
    }

    /// <summary>
    /// 创建自定义内容提示配置
    /// </summary>
    public ITooltipConfiguration CreateCustom(ITooltipContentProvider contentProvider)
    {
        // contentProvider is stored as given, with no null check.
        return new TooltipConfiguration
        {
            TooltipMode = TooltipMode.Custom,
            ContentProvider = contentProvider
        };
    }
}
