/*
 * Tab item carrying a warning category number and a tab type that defaults to Normal.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.StockWarn.UI.Views;

/// <summary>
/// 目前仅扩展自定义页签类型
/// </summary>

public class WarnTabItem : LineTopTabItem
{
    /// <summary>
    /// 预警类型
    /// </summary>
    public int Category { get; set; }

    /// <summary>
    /// 页签类型。
    /// </summary>
    public WarnTabItemType TabType { get; set; } = WarnTabItemType.Normal;

    public WarnTabItem()
    {
        // Implicit styles are looked up by the element's own type, so the base type's style is
        // referenced explicitly.
        SetResourceReference(StyleProperty, typeof(LineTopTabItem));
    }
}
