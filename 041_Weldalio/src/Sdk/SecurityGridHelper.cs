/*
 * Builds a security grid widget from a SecurityGridModel. First it gets a component agent and a
 * grid agent from ModuleHost, and asks the grid agent for a grid of the requested paint grid type.
 * The grid is then configured in three steps: basic properties, then board type with default sort,
 * then components and context menu. In the last step the component set and the menu list are
 * derived from the model's flags and handed back to the component agent for binding and function
 * registration. A missing agent or grid, or any exception, ends in a null result, and exceptions
 * are logged. CleanupGrid disposes a grid only if it implements IDisposable.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.Sdk;

/// <summary>
/// 证券Grid SDK工具类
/// 统一处理Grid创建、事件绑定和组件化菜单注册逻辑，供三个页面复用
/// </summary>
public class SecurityGridHelper
{
    /// <summary>
    /// 根据类型创建证券显示Grid
    /// </summary>
    /// <param name="configViewModel">Grid配置信息</param>
    /// <returns>创建的Grid对象</returns>
    public static Widget CreateSecurityGridByType(SecurityGridModel configViewModel)
    {
        // Any exception during creation or during any configuration step lands in the catch below,
        // so callers only ever see a widget or null.
        try
        {
            // The component agent is fetched first; if it or the grid agent is missing, no grid is
            // created at all.
            var componentAgent = ModuleHost.CreateObject(WidgetKeys.PaintGridComponent, null) as IPaintGridComponentAgent;
            if (componentAgent == null)
            {
                return null;
            }
            var paintGridAgent = ModuleHost.CreateObject(WidgetKeys.SecurityPaintGridAgent, null) as IPaintGridAgent;
            if (paintGridAgent == null)
            {
                return null;
            }
            // The result is also null when the created object is not a Widget.
            var grid = paintGridAgent.CreateSecurityPaintGrid(configViewModel.CurrentPaintGridType) as Widget;
            if (grid == null)
            {
                return null;
            }
            // 转换为接口类型
            var gridInterface = grid as ISecurityGrid;
            // These casts are not checked for null. The configure methods use them directly, so a
            // grid lacking one of these interfaces makes configuration throw, and the catch then
            // returns null.
            var scrollBar = grid as ISecurityGridScrollBar;
            var viewInterface = grid as ISecurityGridViewInterface;
            var boardTypeSettable = grid as IBoardTypeSettable;
            //通用功能配置
            ConfigureGridBasicProperties(gridInterface, scrollBar, viewInterface, configViewModel);
            // 可选功能
            ConfigureBoardTypeAndSorting(boardTypeSettable, configViewModel.BoardType, configViewModel.SortField, configViewModel.SortOrder);
            //配置组件菜单及注册事件
            ConfigureComponentsAndMenu(componentAgent, gridInterface, configViewModel);
            // The grid is returned only after all three configuration steps have completed.
            return grid;
        }
        catch (Exception ex)
        {
            // The message includes the exception text; the caller receives null and no exception.
            APMLogger.AddQuoteExceptionAndLocal(ex, $"创建证券表格失败: {ex.Message}");
            return null;
        }
    }
    /// <summary>
    /// 配置Grid基本属性（滚动条、冻结列等）
    /// </summary>
    private static void ConfigureGridBasicProperties(ISecurityGrid grid, ISecurityGridScrollBar scrollBar, ISecurityGridViewInterface viewInterface, SecurityGridModel config)
    {
        // Copies display name and request block first, then builds the business config that tells
        // the grid which menu items and scenarios apply.
        grid.DisplayName = config.GridDisplayName;
        grid.GridBlock = config.ReqBlock;
        
        var secConfig = new PaintGridConfig()
        {
            CurrentWatchListType = config.CurrentWatchListType,
            // 控制组建菜单项的添加方式
            IsSupportColumnHeaderSetting = config.IsSupportColumnSet,
            IsSupportAddArbitrageMenuItem = config.IsSupportAddArbitrageMenuItem,
            IsSupportAddSecurityMenuIten = config.IsSupportAddSecurityMenuItem,
            IsSupportMarkSortMenuItem = config.IsSupportMarkSortMenuItem,
            IsSupportSecurityRepeatable = config.IsSupportSecurityRepeat,
            IsFromMainContractPage = config.IsFromMainContractPage,
            IsFromDiyWidget = config.IsFromDiyPageWidget,
            IsFromFuturesSmallWindow = config.IsFromSmallWindow,
            IsSupportSmallWindowGridScroll = config.IsSupportScrollGrid,
            IsSupportModifyBlock = config.IsSupportModifyBlock,
            IsFromMultipleGridPage = config.IsFromMultipleGridPage,
            ShouldRequestWhenInvisible = config.ShouldRequestWhenInvisible
        };
        (grid as IPaintGridBusinessConfig)!.CurrentSecurityGridConfig = secConfig;
        
        ((Widget)grid).CastGroup = WidgetGroups.InLayout;
        ((Widget)grid).CastGroupType = config.WidgetGroupType;
        // The float flag is applied through the scroll-bar interface of the same grid object.
        scrollBar.IsFloatHorizontalScrollbar = config.IsFloatHorizontalScrollbar;
        // A frozen-column count saved for this board type in GridHeaderSchemeManager takes
        // priority. Otherwise the model's DefaultFrozenColumnCount is used, which is 5 unless the
        // caller changed it.
        if (GridHeaderSchemeManager.Instance.TryGetBoardFrozonCount(config.BoardType, true, out var frozenCount))
        {
            // 从配置文件读取冻结列数
            viewInterface.FrozenColumnCount = frozenCount;
        }
        else
        {
            // 使用传入的默认冻结列数
            viewInterface.FrozenColumnCount = config.DefaultFrozenColumnCount;
        }
    }

    /// <summary>
    /// 配置市场类型和排序
    /// </summary>
    private static void ConfigureBoardTypeAndSorting(IBoardTypeSettable boardTypeSettable, board_type boardType, QuoteField orderField, SortOrder order)
    {
        // The board type is set before the default sort field and order are applied.
        boardTypeSettable.SetBoardType(boardType);
        boardTypeSettable.SetDefaultFields(orderField, order);
    }

    /// <summary>
    /// 配置Grid组件及菜单
    /// 从右键菜单触发源切换，但功能由Grid统一实现
    /// </summary>
    private static void ConfigureComponentsAndMenu(IPaintGridComponentAgent componentAgent, ISecurityGrid grid, SecurityGridModel config)
    {
        // ==========第一部分：收集组件功能==========

        // 获取默认组件列表
        var defaultComponents = new HashSet<PaintGridComponentType>(componentAgent.DefaultComponentList);

        // 根据配置添加组件
        if (config.IsSupportColumnRestore)
        {
            // The set is a HashSet, so adding a component that is already in the defaults has no
            // effect. Restore is on by default in the model.
            defaultComponents.Add(PaintGridComponentType.ResetSchemeButton);
        }
        if (config.IsSupportColumnSet)
        {
            defaultComponents.Add(PaintGridComponentType.SchemeButton);
        }
        if (config.IsSupportLocateSecurity)
        {
            defaultComponents.Add(PaintGridComponentType.CodeSearchBox);
        }
        if (config.IsSupportSecurityFilter)
        {
            defaultComponents.Add(PaintGridComponentType.SecurityFilterSet);
        }
        // GoToQuotationButton is the only default component that can be removed. It is removed
        // only when the flag is false; the model's default of true keeps it.
        if (!config.IsSupportGoToQuotationPage)
        {
            defaultComponents.Remove(PaintGridComponentType.GoToQuotationButton);
        }
        if (config.IsSupportAddSecurityIcon)
        {
            defaultComponents.Add(PaintGridComponentType.SecurityIcon);
        }
        if (config.IsSupportMiniTrend)
        {
            defaultComponents.Add(PaintGridComponentType.MiniTrend);
        }

        // 添加自定义组件
        if (config.CustomComponentParams != null)
        {
            // Only the keys go into the set here; the matching parameter objects reach the agent
            // through the call below.
            foreach (var componentParam in config.CustomComponentParams)
            {
                defaultComponents.Add(componentParam.Key);
            }
        }

        // 通过Agent返回的组件功能
        var gridFunctions = new List<IPaintGridFunction>();
        // The agent fills gridFunctions, passed by ref, for the chosen components using the custom
        // parameters.
        componentAgent.InitGridFunctionByType(
            defaultComponents,
            config.CustomComponentParams,
            ref gridFunctions
        );

        // ==========第二部分：配置菜单项（根据页面场景灵活配置）==========
         
        // 根据配置设置菜单项
        var menuList = componentAgent.DefaultMenuList;
        // 先决定是否隐藏委托菜单，然后插入委托菜单，保证委托菜单指令起到
        if (config.IsSupportOrderMenuItem)
        {
            // Order is inserted at the front of the list so it appears as the first menu entry.
            menuList.Insert(0, PaintGridMenuType.Order);
        }
        if (!config.IsSupportInquiryMenuItem)
        {
            // Inquiry defaults to true, so the five-level buy and sell entries are removed only
            // when a caller turns it off.
            menuList.Remove(PaintGridMenuType.Sell5);
            menuList.Remove(PaintGridMenuType.Buy5);
        }

        // 特殊场景菜单调整
        if (config.IsFromArbitrageRightMeun)
        {
            // The arbitrage scenario replaces the list outright, which discards the Order insert
            // and the inquiry removal above. It is checked before the option-watch scenario, so if
            // both flags are set, this list wins.
            menuList = new List<PaintGridMenuType>
            {
                PaintGridMenuType.Sell1,
                PaintGridMenuType.OneKeyBuy,
                PaintGridMenuType.OneKeySell,
                PaintGridMenuType.HistoyTransaction,
                PaintGridMenuType.ExpandCode,
                PaintGridMenuType.DelPricingPlan
            };
        }else if (config.IsFromOptionWatchRightMenu)
        {
            menuList = new List<PaintGridMenuType>
            {
                PaintGridMenuType.Order,
                PaintGridMenuType.Matching,
                PaintGridMenuType.Charts, 
                PaintGridMenuType.Quotation,
                PaintGridMenuType.FastTrade,
                PaintGridMenuType.ExpandCode,
            };
        }
        
        // The scroll and scheme entries are appended after the scenario choice, so they are also
        // added to the replacement lists.
        if (config.IsSupportScrollGrid)
        {
            menuList.Add(PaintGridMenuType.GridScroll);
        }

        if (config.IsSupportColumnSet)
        {
            // IsSupportColumnSet has three effects: it adds the SchemeButton component, this menu
            // entry, and the column-header setting in the grid config.
            menuList.Add(PaintGridMenuType.SchemeButton);
        }
        // ==========第三部分：将菜单绑定到Grid（让Grid的组件功能生效）==========
        
        componentAgent.BindSecurityGridContextMenu(grid, menuList, ref gridFunctions);
        
        // 设置引用之后，立即合并自定脚本函数，使主动注册的脚本功能生效
        componentAgent.RegisterFunctionByComponentType(grid, gridFunctions);
    }

    /// <summary>
    /// 清理Grid资源（可选）
    /// </summary>
    /// <param name="securityGrid">要清理的Grid</param>
    public static void CleanupGrid(Widget securityGrid)
    {
        // A null grid is ignored.
        if (securityGrid == null) return;
        // Grids that do not implement IDisposable are left untouched.
        switch (securityGrid)
        {
            case IDisposable disposableGrid:
                disposableGrid.Dispose();
                break;
        }
    }
}
