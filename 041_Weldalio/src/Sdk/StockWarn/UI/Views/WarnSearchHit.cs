
namespace Weldalio.Sdk.StockWarn.UI.Views;

/// <summary>
/// 统一化证券查找项结果。
/// </summary>
public sealed class WarnSearchHit
{
    public string MarketStr { get; set; }

    /// <summary>
    /// 原始证券代码。
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// 界面展示使用的证券代码。
    /// </summary>
    public string CodeDisplay { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// MarketDisplay, like CodeDisplay, is text shown in the interface, kept apart from Code.
    /// </summary>
    public string MarketDisplay { get; set; }
}
