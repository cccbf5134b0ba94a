/*
 * A context-menu item that removes the selected securities from the self-selected stock list held
 * by the ISelfStockFun service. Whether it is shown depends on how many rows are selected, whether
 * they are in that list and whether the grid shows the favourites block. Running it removes them
 * in one call, asks the host grid to refresh and records a tracking action.
 */
namespace Weldalio.DataVisualization.Component
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Weldalio.Bratenor;
    using Weldalio.Core;
    using Weldalio.Interface;
    using Jalsavan.Sdk;
    using Weldalio.Sdk;
    using Weldalio.DataModel.Business;
    using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
    using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

    /// <summary>
    /// 从自选股删除菜单
    /// </summary>
    public class RemoveFavouriteMenu : BaseSecurityGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// 内容区菜单事件通知集
        /// </summary>
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 菜单标识
        /// </summary>
        public PaintGridComponentType ComponentType
        {
            get
            {
                // Identifies this component to the grid as the remove-from-favourites item.
                return PaintGridComponentType.RemoveFromMyFavourite;
            }
        }

        /// <summary>
        /// 公共数据类
        /// </summary>
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 容器
        /// </summary>
        public IPaintGridContainer Containers { get; set; }

        /// <summary>
        /// 所需事件
        /// </summary>
        public List<PaintGridEventType> NeededEvents { get; set; }

        /// <summary>
        /// 证券表对象
        /// </summary>
        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 初始化 <see cref="RemoveFavouriteMenu"/> class.
        /// </summary>
        public RemoveFavouriteMenu()
            : base("SecurityGrid.RemoveFromMyFavourite", "Delete")
        {
        }

        /// <summary>
        /// 是否应该显示菜单
        /// </summary>
        /// <returns>菜单项</returns>
        protected override bool ShouldShowMenuItem()
        {
            // No selection hides the item, and one security shows it only if listed. Several
            // securities in the favourites block show it unchecked; elsewhere every one must be
            // listed. For example, three selected in another block with one unlisted hide it.
            if (SelectedSecurities.Count <= 0)
                return false;
            if (SelectedSecurities.Count == 1)
                return AppService.GetService<ISelfStockFun>().Contains(SelectedSecurities[0]);
            if (CurrentBlock.Equals(Blocks.my_favourite))
                return true;
            return !HasUnfavoriteStock();
        }

        /// <summary>
        /// 执行菜单动作
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteActionAsync()
        {
            // All selected securities are removed in one call; in the favourites block this can
            // include unlisted ones, since they were not checked.
            AppService.GetService<ISelfStockFun>().RemoveRange((IEnumerable<Security>)SelectedSecurities);
            // Asks the host to refresh the page after removal, with no event data; with no
            // subscriber nothing is refreshed.
            NotifyHostEvent?.Invoke(PaintGridEventType.RefreshPage, null, null);
            
            // Records the removal as a user action with a fixed id and two text tags.
            BratenorControl.SendActionInPage(
                25004,
                BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown,
                new string[] { "删除自选股", "右键" });
            await Task.CompletedTask;
            return;
        }

        /// <summary>
        /// True when any selected security is not in the list; the check stops at the first such
        /// security.
        /// </summary>
        private bool HasUnfavoriteStock()
        {
            return SelectedSecurities.Any(sec => !AppService.GetService<ISelfStockFun>().Contains(sec));
        }

        /// <summary>
        /// 事件通知
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="e">事件数据</param>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
        }

        /// <summary>
        /// Nothing to release; the item holds no state of its own.
        /// </summary>
        public void RemoveComponent()
        {
        }
    }
}
