/*
 * Draws a mini trend chart over each displayed row of a grid's MiniTrend column, placing each
 * chart in a Grid container laid onto the parent grid. LocateMiniTrend events are debounced, so
 * only the last of a burst causes a redraw, 100 ms after it. On each redraw, the containers from
 * the previous pass are detached and returned to two queues, paired with their widgets. Then one
 * pooled or new container and widget is placed per valid displayed security. RemoveComponent stops
 * any pending redraw, detaches all overlays and empties both pools.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 零轴迷你图组件
    /// 特点：
    /// 1. 通过防抖机制优化触发频率（100ms 内多次触发只执行最后一次）
    /// 2. 对象池化管理 Grid 和 MiniTrend 控件，减少创建/销毁开销
    /// </summary>
    internal class MiniTrendFunction :
        IPaintGridFunction,
        IPaintGridDataProvider,
        IPaintGridContainerProvider,
        IPaintGridFunctionEventRegister
    {
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.MIN_TREND_FUNCTION; }
        }

        public IPaintGridOuterDataProvider DataProvider { get; set; }
        public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// The timer is restarted on every event, so it ticks once, 100 ms after the last event of
        /// a burst.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _debounceTimer;
        /// <summary>
        /// This is true from the first event of a burst until the tick. It tells a later event that
        /// an earlier one is still waiting.
        /// </summary>
        private bool _isLocatePending = false;

        // 对象池：复用 Grid 容器和 MiniTrend 控件
        private readonly Queue<Grid> _containerPool = new Queue<Grid>();
        /// <summary>
        /// This queue and the container queue are filled in pairs by ReturnToPool. Their items are
        /// reused independently of each other.
        /// </summary>
        private readonly Queue<Widget> _miniTrendPool = new Queue<Widget>();
        /// <summary>
        /// These are the containers currently added to the parent grid. Each redraw and
        /// RemoveComponent empty the list.
        /// </summary>
        private readonly List<Grid> _activeContainers = new List<Grid>();

        public MiniTrendFunction()
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.LocateMiniTrend);

            // A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // the redraw runs on that thread.
            _debounceTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            _debounceTimer.Interval = TimeSpan.FromMilliseconds(100);
            _debounceTimer.Tick += OnDebounceTimerTick;
        }

        private void OnDebounceTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped so that it fires once per burst rather than every 100 ms.
            _debounceTimer.Stop();
            _isLocatePending = false;
            LocateMiniTrendInternal();
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            if (type == PaintGridEventType.LocateMiniTrend)
            {
                DebounceLocateMiniTrend();
            }
        }

        private void DebounceLocateMiniTrend()
        {
            // A repeated event within the window removes the current charts at once.
            // RemoveComponent also resets the flag and the timer, and both are set again below.
            if (_isLocatePending)
            {
                // 立即清除本组件的迷你图，避免被拉伸
                RemoveComponent();
            }

            _isLocatePending = true;
            // Stop followed by Start resets the interval. Events at 0, 60 and 120 ms give a single
            // redraw at about 220 ms.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        /// <summary>
        /// 从对象池获取 Grid 容器
        /// </summary>
        private Grid GetPooledContainer(double height, double width)
        {
            // A reused container only gets a new size. Its alignment and hit-test setting are kept
            // from when it was created.
            if (_containerPool.Count > 0)
            {
                var pooled = _containerPool.Dequeue();
                pooled.Height = height;
                pooled.Width = width;
                return pooled;
            }
            return new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false,
                Height = height,
                Width = width
            };
        }

        /// <summary>
        /// 从对象池获取 MiniTrend 控件
        /// </summary>
        private Widget GetPooledMiniTrend()
        {
            if (_miniTrendPool.Count > 0)
            {
                var miniTrend = _miniTrendPool.Dequeue();
                ((ISecuritySettable)miniTrend).Security = null; // 清空安全标示符
                return miniTrend;
            }

            // The widget is created by the module host and cast with as. The setup lines below
            // assume the cast succeeds.
            var newMiniTrend = ModuleHost.CreateWidget(WidgetKeys.FuturesMiniTrendNew) as Widget;
            newMiniTrend.HorizontalAlignment = HorizontalAlignment.Stretch;
            newMiniTrend.VerticalAlignment = VerticalAlignment.Stretch;
            newMiniTrend.SetBackgroundKey(BrushKeys.Transparent);

            return newMiniTrend;
        }

        /// <summary>
        /// 将 Grid 和 MiniTrend 返回到对象池
        /// </summary>
        private void ReturnToPool(Grid container, Widget miniTrend)
        {
            // Removing the child frees the widget so that it can be added to another container
            // later.
            container.Children.Clear();
            container.Margin = new Thickness(0);
            _containerPool.Enqueue(container);
            _miniTrendPool.Enqueue(miniTrend);
        }

        private void LocateMiniTrendInternal()
        {
            // While the panel is hidden the method returns early, and existing overlays are left
            // in place.
            if (!Containers.GetPaintPanel().IsVisible)
            {
                return;
            }

            // If the header areas have no MiniTrend column, all overlays are cleared.
            if (!DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.MiniTrend, out var columnValueArea))
            {
                RemoveComponent();
                return;
            }

            // 移除旧的迷你图并返回池
            foreach (var container in _activeContainers)
            {
                // Only containers that hold a widget are detached and pooled.
                if (container.Children.Count > 0 && container.Children[0] is Widget miniTrend)
                {
                    Containers.GetParentGrid().Children.Remove(container);
                    ReturnToPool(container, miniTrend);
                }
            }
            _activeContainers.Clear();

            // 计算迷你图的位置和属性
            var headerHeight = DataProvider.HeaderHeight;
            int displayedRowIndex = 0;

            // The redraw iterates a copy, so a change to the grid's list during the loop does not
            // affect it.
            var displayedSecurities = new List<Security>(SecurityGrid.DisplayedSecurities);

            foreach (var security in displayedSecurities)
            {
                // Skipped rows still advance the row index, so later charts stay aligned with
                // their rows.
                if (Security.IsNullOrBad(security))
                {
                    displayedRowIndex++;
                    continue;
                }

                // A column that starts under the frozen area without exactly matching its width
                // gets no charts.
                if (columnValueArea.Left < Containers.FrozonColumnWidth && columnValueArea.Width != Containers.FrozonColumnWidth)
                {
                    displayedRowIndex++;
                    continue;
                }

                // 从对象池获取容器和控件
                var container = GetPooledContainer(DataProvider.RowHeight, columnValueArea.Width);
                var miniTrend = GetPooledMiniTrend();

                // Example: with a header height of 30, a row height of 24 and row index 2, top =
                // 30 + 24 × 2 = 78.
                var top = headerHeight + DataProvider.RowHeight * displayedRowIndex++;

                container.Children.Add(miniTrend);
                ((ISecuritySettable)miniTrend).Security = security;
                // The margin places the container at the column's left edge and the row's top,
                // because the container is aligned left and top in the parent grid.
                container.Margin = new Thickness(columnValueArea.Left, top, 0, 0);
                Containers.GetParentGrid().Children.Add(container);

                _activeContainers.Add(container);
            }
        }

        public void RemoveComponent()
        {
            _debounceTimer.Stop();
            _isLocatePending = false;

            // 移除迷你图容器
            foreach (var container in _activeContainers)
            {
                if (container.Children.Count > 0 && container.Children[0] is Widget miniTrend)
                {
                    Containers.GetParentGrid().Children.Remove(container);
                    // 返回到对象池，而不是销毁
                    ReturnToPool(container, miniTrend);
                }
            }
            _activeContainers.Clear();

            // 清理对象池（可选）
            _containerPool.Clear();
            _miniTrendPool.Clear();
        }
    }
}
