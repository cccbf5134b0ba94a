namespace Weldalio.DataVisualization.Component
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using Weldalio.CompositeControl;
    using Weldalio.Interface;
    using Weldalio.Sdk;
    using Weldalio.UI.StandardWindows;

    /// <summary>
    /// 打开表头片段设置窗口的菜单项
    /// </summary>
    public class OpenHeaderSettingMenu : BaseSecurityGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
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
                // A kind of its own, so the grid registers it beside RemoveFavouriteMenu and the
                // header-setting icon (ColumnHeaderSetting).
                return PaintGridComponentType.MenuItem;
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
        /// 是否仅在表头处于激活状态
        /// </summary>
        protected override bool ShowOnlyInHeaderArea
        {
            get
            {
                // Limits the item to right-clicks on the column header instead of on data rows.
                return true;
            }
        }

        /// <summary>
        /// 初始化 <see cref="OpenHeaderSettingMenu"/> class.
        /// </summary>
        public OpenHeaderSettingMenu()
            : base("SecurityGrid.OpenHeaderSetting", string.Empty)
        {
        }

        /// <summary>
        /// 是否应该显示菜单
        /// </summary>
        /// <returns>菜单项</returns>
        protected override bool ShouldShowMenuItem()
        {
            return this.IsInHeaderArea;
        }

        /// <summary>
        /// 执行菜单动作
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteActionAsync()
        {
            // Only grids that expose a board type have header settings; other grids open no
            // dialog.
            var headerBoardType = (this.SecurityGrid as IBoardTypeSettable)?.GetBordType();
            if (headerBoardType is null)
            {
                return;
            }

            // The grid's window is set as owner so the modal dialog stays centred above it and
            // blocks it until closed.
            var window = new GridHeaderSettingWindow(headerBoardType.Value)
            {
                Owner = Window.GetWindow(this.SecurityGrid as DependencyObject)
            };
            window.ShowDialog();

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

        public void RemoveComponent()
        {

        }

        protected override bool CanExecuteAction()
        {
            // Always enabled; the only gate is ShouldShowMenuItem's header-area check.
            return true;
        }
    }
}
