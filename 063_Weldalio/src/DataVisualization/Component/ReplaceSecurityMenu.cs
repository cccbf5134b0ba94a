/*
 * Adds a "replace with" item to the security grid's context menu. Its sub-items swap the selected
 * futures contracts for a related contract in the same market: the main, index, main-continuous or
 * continuous contract. The constructor builds one sub-item per entry of the replace-type table and
 * stores the type key in the item's Tag. A click reads that key, filters the selection, derives a
 * target security for each source, and applies the swaps to the favourites list, a custom stock
 * block or the recently browsed list. The grid is then asked to reload its block, and if the first
 * selected security was replaced the host is told to select its replacement.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using PaintGridEventType = Weldalio.Interface.PaintGridEventType;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 替换未来合约右键菜单组件
/// </summary>
public class ReplaceSecurityMenu : BaseSecurityGridMenuItem, IPaintGridFunction
{
    #region 常量定义

    /// <summary>
    /// Maps each replace type to the resource key of its sub-item header. For every type except
    /// "main" the key is also appended to the contract's kind to build the target code, so a kind
    /// of "rb" with type "8888" yields "rb8888".
    /// </summary>
    private static readonly Dictionary<string, string> _replaceItemsDic = new()
    {
        { "main", "SecurityGrid.MainContractFutures" },         // 主力
        { "8888", "SecurityGrid.IndexContractFutures" },        // 指数
        { "9999", "SecurityGrid.MainEvenContractFutures" },     // 主力连续
        { "7777", "SecurityGrid.ContinuousContractFutures" }    // 连续合约
    };

    #endregion

    #region IPaintGridFunction

    /// <summary>
    /// 组件类型
    /// </summary>
    public PaintGridComponentType ComponentType => PaintGridComponentType.ReplaceSecurityMenu;

    /// <summary>
    /// 数据提供者
    /// </summary>
    public IPaintGridOuterDataProvider DataProvider { get; set; }

    /// <summary>
    /// 是否需要反向通知
    /// </summary>
    public bool IsNeedReverseNotify { get; set; } = true;

    /// <summary>
    /// 容器
    /// </summary>
    public IPaintGridContainer Containers { get; set; }

    /// <summary>
    /// 需要的事件
    /// </summary>
    public List<PaintGridEventType> NeededEvents { get; set; }

    public ISecurityGrid SecurityGrid { get; set; }
    public event GridNotifyHostEventHandler NotifyHostEvent;
    #endregion

    #region 构造函数

    public ReplaceSecurityMenu() : base("SecurityGrid.ReplaceFuture", "")
    {
        // Sub-items are created once here, so later menu openings only change their visibility and
        // never rebuild them.
        CreateSubMenuItems();
    }

    #endregion

    #region 强制实现的虚方法

    /// <summary>
    /// 判断是否应该显示菜单项
    /// </summary>
    protected override bool ShouldShowMenuItem()
    {
        // The checks run in order: a non-empty selection, then a block kind that
        // ProcessSecurityReplacement can edit, then a quick replaceability check.
        if (SelectedSecurities.Count == 0)
            return false;

        if (!IsValidBlockForReplacement())
            return false;

        return HasReplaceableSecurities();
    }

    /// <summary>
    /// 执行菜单动作
    /// </summary>
    protected override async Task ExecuteActionAsync()
    {
        // 主菜单项本身不执行替换操作，由子菜单处理
        await Task.CompletedTask;
    }

    #endregion

    #region 私有成员

    /// <summary>
    /// 创建替换到子菜单
    /// </summary>
    private void CreateSubMenuItems()
    {
        foreach (var item in _replaceItemsDic)
        {
            // The Tag carries the replace-type key that OnReplaceMenuClick reads back to choose
            // the target contract.
            var menuItem = new MenuItem { Tag = item.Key };
            menuItem.SetHeaderText(item.Value);
            menuItem.Click += OnReplaceMenuClick;
            Items.Add(menuItem);
        }
    }

    /// <summary>
    /// 替换菜单点击事件
    /// </summary>
    private async void OnReplaceMenuClick(object sender, RoutedEventArgs e)
    {
        // The handler is async void, so any exception is caught and logged here instead of
        // escaping to the dispatcher.
        try
        {
            if (!(sender is MenuItem menuItem))
                return;

            var replaceType = menuItem.Tag.ToString();
            await ExecuteReplaceActionAsync(replaceType);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, GetType().Name + ".OnReplaceMenuClick");
        }
    }

    /// <summary>
    /// 执行替换操作
    /// </summary>
    private async Task ExecuteReplaceActionAsync(string replaceType)
    {
        // 获取可替换的证券
        var securities = GetReplaceableSecurities(replaceType);
        // Nothing happens when every selected security is filtered out. This can occur with
        // several selected, because HasReplaceableSecurities only inspects a single selection.
        if (securities.Count <= 0)
            return;

        // Only the first selected security decides whether the host gets a selection-switch
        // request. If it is null or bad the whole replacement is abandoned, even when others could
        // be replaced.
        var selectedSecurity = SelectedSecurities[0];
        if (Security.IsNullOrBad(selectedSecurity))
            return;

        // 构建替换字典
        var replaceSecurityDic = await BuildReplaceSecurityDictionary(securities, replaceType);

        // The usage action is sent only when at least one pair was built, so a click that changes
        // nothing is not recorded.
        if (replaceSecurityDic.Count > 0)
        {
            await ProcessSecurityReplacement(replaceSecurityDic, selectedSecurity);

            // 发送统计信息
            BratenorControl.SendActionInPage(25115, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "自选", "右键", "替换为");
        }
    }

    /// <summary>
    /// 获取可替换的证券列表
    /// </summary>
    private List<Security> GetReplaceableSecurities(string replaceType)
    {
        // A security is kept unless SecurityHelper.IsForbidQuamevikReplace excludes it. For the
        // continuous type "7777" index futures are also dropped, matching the sub-item being
        // hidden for a single index-future selection.
        return SelectedSecurities.Where(sec =>
            !SecurityHelper.IsForbidQuamevikReplace(sec) &&
            (replaceType != "7777" || !sec.Market.IsIndexFuture())
        ).ToList();
    }

    /// <summary>
    /// 构建替换字典
    /// </summary>
    private async Task<Dictionary<Security, Security>> BuildReplaceSecurityDictionary(List<Security> securities, string replaceType)
    {
        var replaceSecurityDic = new Dictionary<Security, Security>();
        foreach (var sec in securities)
        {
            // kind is the home-security type of the source code. It is used both to match a main
            // contract and as the prefix of a built code.
            var kind = FuturesKindTypeClass.GetHomeSecurityTypeStr(sec.Code.ToString());
            Security target;
            if (replaceType == "main")
            {
                // Main contracts come from a cache and are matched by equal kind. Find returns
                // null when no main contract shares the kind, and that source is then skipped by
                // the check below.
                var mainContracts = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
                target = mainContracts.Find(x => FuturesKindTypeClass.GetHomeSecurityTypeStr(x.Code.ToString()).Equals(kind));
            }
            else if (sec.Market.IsAvgFutures())
            {
                // Codes in the avg-futures market carry a trailing F. The F is trimmed, every
                // digit removed, and the F put back after the type, so "ABC2405F" with type "9999"
                // becomes "ABC9999F".
                kind = Regex.Replace(sec.Code.ToString()?.TrimEnd('F'), "[0-9]", "", RegexOptions.IgnoreCase).Trim();
                target = new Security(sec.Market, kind + replaceType + "F");
            }
            else
            {
                target = new Security(sec.Market, kind + replaceType);
            }

            // A pair is recorded only for a valid target that differs from its source, so a
            // contract already of the chosen type is left alone.
            if (target != null && !Security.IsNullOrBad(target) && !target.Equals(sec))
                replaceSecurityDic.Add(sec, target);
        }

        return replaceSecurityDic;
    }

    /// <summary>
    /// 处理证券替换
    /// </summary>
    private async Task ProcessSecurityReplacement(Dictionary<Security, Security> replaceSecurityDic, Security selectedSecurity)
    {
        // 根据块类型执行不同的替换策略
        foreach (var replace in replaceSecurityDic)
        {
            // The first pass places each target directly before its source. The new contract thus
            // takes the old one's position before the old one is deleted in the second pass.
            if (SecurityGrid.GridBlock.Equals(Blocks.my_favourite))
            {
                AppService.GetService<ISelfStockFun>().MoveSecuritiesBefore(replace.Key, new List<Security>() { replace.Value });
            }
            else if (SecurityGrid.GridBlock.isBlockStockId)
            {
                BlockStockManager.current.MoveSecurityBefore(SecurityGrid.GridBlock.id, replace.Key, replace.Value);
            }
            else if (SecurityGrid.GridBlock.Equals(Blocks.my_recent))
            {
                // For the recent list, any existing entry for the target is deleted first, then
                // the source's entry is updated to the target.
                UserConfig.Current.del_recent_browser_security(replace.Value);
                UserConfig.Current.update_recent_browser_security(replace.Key, replace.Value);
            }
        }

        // 删除被替换的证券
        if (SecurityGrid.GridBlock.Equals(Blocks.my_favourite))
        {
            // Sources are removed in one batch after all insertions. The recent list has no
            // removal step here.
            AppService.GetService<ISelfStockFun>().RemoveRange(replaceSecurityDic.Select(dr => dr.Key));
        }
        else if (SecurityGrid.GridBlock.isBlockStockId)
        {
            BlockStockManager.current.DelSecurityToBlock(SecurityGrid.GridBlock.id, replaceSecurityDic.Select(dr => dr.Key).ToList());
            // Custom blocks get an explicit NotifyUpdate after the deletion; the favourites branch
            // makes no such call.
            BlockStockManager.current.NotifyUpdate();
        }

        // 刷新界面
        SecurityGrid.RequestBlockSecurities(SecurityGrid.GridBlock);

        // 通知宿主
        if (replaceSecurityDic.ContainsKey(selectedSecurity))
        {
            // The grid reload is requested before this notification. The new selection is the
            // replacement of the first selected security, passed with index 0.
            NotifyHostEvent?.Invoke(PaintGridEventType.ReqeustSwitchSelectedSecurity, this,
                new SelectedSecuritiesArgs(new List<Security> { replaceSecurityDic[selectedSecurity] }, 0));
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// 判断当前块是否支持替换
    /// </summary>
    private bool IsValidBlockForReplacement()
    {
        // These are the same three block kinds that ProcessSecurityReplacement handles; any other
        // block hides the menu.
        return SecurityGrid.GridBlock.isBlockStockId ||
               SecurityGrid.GridBlock.Equals(Blocks.my_favourite) ||
               SecurityGrid.GridBlock.Equals(Blocks.my_recent);
    }

    /// <summary>
    /// 判断是否有可替换的证券
    /// </summary>
    private bool HasReplaceableSecurities()
    {
        // Only a single selection is checked up front. With two or more selected this returns
        // true, and the per-security filter runs at click time.
        if (SelectedSecurities.Count == 1)
        {
            var security = SelectedSecurities[0];
            return !Security.IsNullOrBad(security) && !SecurityHelper.IsForbidQuamevikReplace(security);
        }

        return true;
    }

    #endregion

    #region 重载方法：事件区域（PaintGridBaseComponent部分）

    public override void OnSecurityGridMenuOpening(List<Security> selectedSecurities, Block block, bool isInHeaderArea)
    {
        base.OnSecurityGridMenuOpening(selectedSecurities, block, isInHeaderArea);

        // 动态调整子菜单可见性
        foreach (MenuItem item in Items)
        {
            // Only the continuous sub-item depends on the selection. It is collapsed when exactly
            // one security is selected and that security is an index future, and the loop stops
            // once the item is found. A multi-selection keeps it visible and relies on
            // GetReplaceableSecurities to drop index futures.
            if (item.Tag.ToString() == "7777") // 连续合约菜单项
            {
                var shouldHide = selectedSecurities.Count == 1 && selectedSecurities[0].Market.IsIndexFuture();
                item.Visibility = shouldHide ? Visibility.Collapsed : Visibility.Visible;
                break;
            }
        }
    }

    public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
    {
    }

    public void RemoveComponent()
    {
    }

    #endregion
}
