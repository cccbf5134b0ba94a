/*
 * Adds an order item that opens the arbitrage order window for the single selected security. It is
 * shown only when the security is valid and arbitrage trading is enabled.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 自定义套利交易菜单组件
/// </summary>
public class TradeDiyArbitrageMenu : SingleSecurityMenuItem
{
    #region 构造函数

    public TradeDiyArbitrageMenu() : base("LeftListWidget.Order", "") { }

    #endregion

    #region 强制实现的虚方法

    /// <summary>
    /// 判断是否应该显示菜单项
    /// </summary>
    protected override bool ShouldShowMenuItem()
    {
        // 只对有效的单个证券显示
        return !Security.IsNullOrBad(SelectedSecurity) && Jalsavan.Sdk.DiyArbitrage.DiyArbitrageHelper.IsArbitrageTradeEnable();
    }

    /// <summary>
    /// 执行菜单动作
    /// </summary>
    protected override async Task ExecuteActionAsync()
    {
        // The enable flag is read again at click time, so no window opens if it is off by then.
        // The security is passed to the trade service in its string form.
        if (Jalsavan.Sdk.DiyArbitrage.DiyArbitrageHelper.IsArbitrageTradeEnable())
        {
            AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow(SelectedSecurity.ToString());
        }

        await Task.CompletedTask;
    }

    #endregion
}
