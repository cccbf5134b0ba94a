using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The paint grids' component agent (SecurityGridHelper asks for it under WidgetKeys.PaintGridComponent):
    /// it makes the grid functions and context-menu entries of the kinds a page chooses, binds the menu
    /// to the grid and registers the functions on it. It makes the kinds whose functions this build
    /// holds; a kind without one is left out.
    /// </summary>
    public class PaintGridComponentAgent : IPaintGridComponentAgent
    {
        /// <summary>
        /// The jump to the quotation page is on unless a page turns it off (SecurityGridHelper); every
        /// grid asks for its securities (its GetSecurities raises RequestSecurities) and can be told to
        /// find a security (its DealLocation raises LocateSecurity) and sorts by a header click (its panel raises
        /// PreColumnSort), so those three functions are always made.
        /// </summary>
        public List<PaintGridComponentType> DefaultComponentList => new List<PaintGridComponentType>
        {
            PaintGridComponentType.GoToQuotationButton,
            PaintGridComponentType.RequestSecuritiesFunction,
            PaintGridComponentType.LOCATE_SECURITY_FUNCTION,
            PaintGridComponentType.ColumnSort,
        };

        /// <summary>
        /// The inquiry entries, which a page without inquiries takes off (SecurityGridHelper); the
        /// self-stock and block entries (add to or remove from the self-stocks or a block, to the top or
        /// bottom of the list, "replace with"), each of which shows itself only where it applies; and the
        /// marks of the chosen securities.
        /// </summary>
        public List<PaintGridMenuType> DefaultMenuList => new List<PaintGridMenuType>
        {
            PaintGridMenuType.Sell5, PaintGridMenuType.Buy5,
            PaintGridMenuType.JoinFavourite, PaintGridMenuType.RemoveFavourite, PaintGridMenuType.JoinMyBlock,
            PaintGridMenuType.RemoveFromBlock, PaintGridMenuType.SetTop, PaintGridMenuType.SetBottom,
            PaintGridMenuType.ReplaceSecurity, PaintGridMenuType.Mark,
        };

        public void InitGridFunctionByType(HashSet<PaintGridComponentType> componentTypes,
            Dictionary<PaintGridComponentType, GridComponentBaseParams> componentParams, ref List<IPaintGridFunction> functions)
        {
            functions ??= new List<IPaintGridFunction>();
            foreach (PaintGridComponentType type in componentTypes ?? new HashSet<PaintGridComponentType>())
            {
                GridComponentBaseParams parameters = null;
                componentParams?.TryGetValue(type, out parameters);
                IPaintGridFunction function = CreateFunction(type, parameters);
                if (function != null && !functions.Any(it => it.ComponentType == function.ComponentType))
                {
                    functions.Add(function);
                }
            }
        }

        private static IPaintGridFunction CreateFunction(PaintGridComponentType type, GridComponentBaseParams parameters)
        {
            switch (type)
            {
                case PaintGridComponentType.IconAdd:
                    return new IconAddFunction();
                case PaintGridComponentType.MIN_TREND_FUNCTION:
                    return new MiniTrendFunction();
                case PaintGridComponentType.DataGridFilterFunction:
                    return new WatchListFilterFunction();
                case PaintGridComponentType.RequestSecuritiesFunction:
                    return new RequestSecuritiesFunction();
                case PaintGridComponentType.LOCATE_SECURITY_FUNCTION:
                    return new LocateSecurityFunction();
                case PaintGridComponentType.ColumnSort:
                    return new ColumnSortFunction();
                case PaintGridComponentType.GoToQuotationPage:
                    return new GoToQuotationPageFunction(parameters as GoToQuatationPageParam);
                case PaintGridComponentType.ColumnHeaderSetting:
                    return new ColumnHeaderSettingFunction();
                case PaintGridComponentType.ColumnSortRestore:
                    return new ColumnSortRestoreFunction();
                case PaintGridComponentType.BidAskColumnClick:
                    // the option grids' click-to-trade works through their trade manager, which the page hands in
                    return parameters is CompositeControl.OptionControl.BidAskColumnClickStrategyParam bidAsk && bidAsk.CtlManager != null
                        ? new BidAskColumnClickStrategyFunction(bidAsk.CtlManager) { SupportFieldList = bidAsk.SupportFieldList }
                        : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Puts the chosen entries into the grid's context menu (made when it has none) and hands them
        /// on as functions; before the menu opens, each entry is told the selection, the grid's block
        /// and whether the menu opened over the header.
        /// </summary>
        public void BindSecurityGridContextMenu(ISecurityGrid grid, List<PaintGridMenuType> menuList, ref List<IPaintGridFunction> functions)
        {
            functions ??= new List<IPaintGridFunction>();
            if (!(grid is FrameworkElement element) || menuList == null)
            {
                return;
            }
            foreach (PaintGridMenuType menuType in menuList.Distinct())
            {
                MenuItem item = CreateMenuItem(menuType);
                if (item == null)
                {
                    continue;
                }
                if (element.ContextMenu == null)
                {
                    element.ContextMenu = new ContextMenu();
                    element.ContextMenuOpening += (sender, e) => OnGridMenuOpening(grid, element);
                }
                element.ContextMenu.Items.Add(item);
                if (item is IPaintGridFunction function)
                {
                    functions.Add(function);
                }
            }
        }

        private static MenuItem CreateMenuItem(PaintGridMenuType menuType)
        {
            switch (menuType)
            {
                case PaintGridMenuType.Order:
                    return new FutureOrderMenu();
                case PaintGridMenuType.GridScroll:
                    return new SmallWindowScrollMenu();
                case PaintGridMenuType.SchemeButton:
                    return new OpenHeaderSettingMenu();
                case PaintGridMenuType.ReplaceSecurity:
                    return new ReplaceSecurityMenu();
                case PaintGridMenuType.Mark:
                    return new MarkMenu();
                case PaintGridMenuType.JoinFavourite:
                    return new JoinFavouriteMenu();
                case PaintGridMenuType.RemoveFavourite:
                    return new RemoveFavouriteMenu();
                case PaintGridMenuType.JoinMyBlock:
                    return new JoinMyBlockMenu();
                case PaintGridMenuType.RemoveFromBlock:
                    return new RemoveFromBlockMenu();
                case PaintGridMenuType.SetTop:
                    return new SetTopMenu();
                case PaintGridMenuType.SetBottom:
                    return new SetBottomMenu();
                case PaintGridMenuType.Charts:
                    // the multi-chart page of the chosen securities (also the grid's multi-stock hot keys)
                    return new MultiStockPageMenu();
                default:
                    return null;
            }
        }

        private static void OnGridMenuOpening(ISecurityGrid grid, FrameworkElement element)
        {
            var selected = (grid as ISecurityGridSelectionInterface)?.SelectedSecurities;
            double mouseY = Mouse.GetPosition(element).Y;
            foreach (var item in element.ContextMenu.Items.OfType<IPaintGridMenuItem>())
            {
                int headerHeight = (item as IPaintGridDataProvider)?.DataProvider?.HeaderHeight ?? 0;
                item.OnSecurityGridMenuOpening(selected, grid.GridBlock, mouseY < headerHeight);
            }
        }

        /// <summary>Registers on the grid each function whose kind it does not hold yet.</summary>
        public void RegisterFunctionByComponentType(ISecurityGrid grid, List<IPaintGridFunction> functions)
        {
            if (!(grid is ISecurityGridEventNotifier notifier) || functions == null)
            {
                return;
            }
            var registered = (grid as ISecurityGridFunGettable)?.PaintGridComponentDic;
            foreach (IPaintGridFunction function in functions)
            {
                if (registered == null || !registered.ContainsKey(function.ComponentType))
                {
                    notifier.RegisterFunction(function);
                }
            }
        }
    }

    /// <summary>
    /// Registers the component agent under its key (WidgetPluginService.Start injects every module of
    /// the assembly), so that SecurityGridHelper finds it.
    /// </summary>
    public class PaintGridComponentAgentModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.PaintGridComponent;

        public override object CreateObject()
        {
            return new PaintGridComponentAgent();
        }
    }
}
