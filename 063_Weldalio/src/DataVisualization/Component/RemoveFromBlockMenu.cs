/*
 * A context-menu item that deletes the selected securities from the user-defined block the grid
 * currently shows, through BlockStockManager.current. It is offered only on such blocks, and never
 * when the selection includes a security from a DIY arbitrage market. After deleting, it asks the
 * manager to announce the change so views of that block can update.
 */
namespace Weldalio.DataVisualization.Component
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Weldalio.BusinessModule;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.Interface;
    using Weldalio.Sdk;

    /// <summary>
    /// 自选块删除菜单
    /// </summary>
    public class RemoveFromBlockMenu : BaseSecurityGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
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
                // Identifies this component to the grid as the remove-from-my-blocks item.
                return PaintGridComponentType.RemoveFromMyBlocks;
            }
        }

        /// <summary>
        /// 是否需要反向通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; }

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

        /// <summary>
        /// 初始化 <see cref="RemoveFromBlockMenu"/> class.
        /// </summary>
        public RemoveFromBlockMenu()
            : base("SecurityGrid.RemoveFromMyBlocks", string.Empty)
        {
        }

        /// <summary>
        /// 是否应该显示菜单
        /// </summary>
        /// <returns>菜单项</returns>
        protected override bool ShouldShowMenuItem()
        {
            // A single DIY arbitrage security anywhere in the selection hides the item, whatever
            // block is shown.
            if (this.SelectedSecurities.Any(a => a.Market.IsDiyArbitrageMarket()))
            {
                return false;
            }

            // Shown only when the grid's block is a user stock block; an empty selection does not
            // hide it here.
            return this.SecurityGrid.GridBlock.isBlockStockId;
        }

        /// <summary>
        /// 执行菜单动作
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteActionAsync()
        {
            // Deletes by the grid block's id, so the selection is always removed from the block
            // currently displayed.
            BlockStockManager.current.DelSecurityToBlock(this.SecurityGrid.GridBlock.id, this.SelectedSecurities);
            // Called after the deletion, so anything reacting to the notification sees the block
            // without the removed securities.
            BlockStockManager.current.NotifyUpdate();
            await Task.CompletedTask;
            return;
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
        /// Nothing to release; the item keeps no subscriptions or state.
        /// </summary>
        public void RemoveComponent()
        {

        }
    }
}
