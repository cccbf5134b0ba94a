/*
 * Adds a "bottom most" context-menu item that moves the selected securities to the end of the
 * favourites list or of a custom stock block. It then asks the grid to reload that block and
 * records the action. It is offered only for those two block kinds, only when no arbitrage
 * security is selected, and only under the sort condition checked below.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 设置置底右键菜单组件
/// </summary>
public class SetBottomMenu : BaseSecurityGridMenuItem, IPaintGridFunction
{
    public event GridNotifyHostEventHandler NotifyHostEvent;
    /// <summary>
    /// 构造函数
    /// </summary>
    public SetBottomMenu() : base("SecurityGrid.BottomMost", "")
    {
    }

    #region IPaintGridFunction

    /// <summary>
    /// 组件类型
    /// </summary>
    public PaintGridComponentType ComponentType => PaintGridComponentType.SetBottomMenu;

    /// <summary>
    /// 是否需要反向通知
    /// </summary>
    public bool IsNeedReverseNotify { get; set; }

    /// <summary>
    /// 数据提供者
    /// </summary>
    public IPaintGridOuterDataProvider DataProvider { get; set; }

    /// <summary>
    /// 容器
    /// </summary>
    public IPaintGridContainer Containers { get; set; }

    /// <summary>
    /// 需要的事件
    /// </summary>
    public List<PaintGridEventType> NeededEvents { get; set; }
    public ISecurityGrid SecurityGrid { get; set; }
    #endregion

    #region 强制实现的虚方法

    /// <summary>
    /// 判断是否应该显示菜单项
    /// </summary>
    protected override bool ShouldShowMenuItem()
    {
        if (SelectedSecurities.Count <= 0)
            return false;

        // Any arbitrage or custom arbitrage security in the selection hides the item for the whole
        // selection.
        if (SelectedSecurities.Any(a => a.Market.IsArbitrageMarket() || a.Market.IsDiyArbitrageMarket()))
            return false;

        if (!SecurityGrid.GridBlock.isBlockStockId && !SecurityGrid.GridBlock.Equals(Blocks.my_favourite))
            return false;

        // The item appears only while the data provider's SortField equals QuoteFields.zero and
        // the self-stock sort type is Normal. Under any other sort state it stays hidden.
        return DataProvider.SortField.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.Normal;
    }

    /// <summary>
    /// 执行菜单动作
    /// </summary>
    protected override async Task ExecuteActionAsync()
    {
        // The selection is checked again at click time. An empty one does nothing, including no
        // refresh and no recorded action.
        if (SelectedSecurities.Count <= 0)
            return;

        // Favourites are tested before custom blocks. A block that is neither is not moved, but it
        // still gets the refresh and the recorded action.
        if (SecurityGrid.GridBlock.Equals(Blocks.my_favourite))
        {
            AppService.GetService<ISelfStockFun>().MoveSecuritiesToEnd(SelectedSecurities);
        }
        else if (SecurityGrid.GridBlock.isBlockStockId)
        {
            BlockStockManager.current.ChangeSecuritiesToDown(SecurityGrid.GridBlock.id, SelectedSecurities);
        }

        // 刷新
        SecurityGrid.RequestBlockSecurities(SecurityGrid.GridBlock);

        BratenorControl.SendActionInPage(24971, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "置底", "右键");
        await Task.CompletedTask;
    }

    #endregion

    #region 重载方法：事件区域（PaintGridBaseComponent部分）

    public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
    {
    }

    public void RemoveComponent()
    {
    }

    #endregion
}
