/*
 * Adds a checkable context-menu item that turns automatic scrolling on or off while the grid is in
 * small-window mode. The host reports that mode through a ReqeustSmallModePerformWheel
 * notification, which sets the mini flag that controls whether the item is shown. The on/off
 * choice and the speed are kept in SmallWindowConfig under the Scolling and Speed keys. While
 * scrolling is on, a timer fires repeatedly and each tick sends the host a synthetic mouse-wheel
 * event through NotifyHostEvent. RemoveComponent and Dispose stop and release the timer.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.FuturePro;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Timer = System.Timers.Timer;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 小窗口滚动右键菜单组件
/// </summary>
public class SmallWindowScrollMenu : BaseSecurityGridMenuItem, IPaintGridFunction, IDisposable
{
    #region 字段和属性

    /// <summary>
    /// Created in the constructor and set to null by RemoveComponent. Its Interval is set from the
    /// Speed value each time it is started.
    /// </summary>
    private Timer _wheelTimer;
    /// <summary>
    /// Set only by the host's ReqeustSmallModePerformWheel notification. Until one arrives with
    /// IsChecked true, the menu item stays hidden.
    /// </summary>
    private bool _isMiniPattern;

    #endregion

    #region IPaintGridFunction

    /// <summary>
    /// 组件类型
    /// </summary>
    public PaintGridComponentType ComponentType => PaintGridComponentType.SmallWindowScrollMenu;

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
    public List<PaintGridEventType> NeededEvents { get; set; } = new List<PaintGridEventType>()
    {
        PaintGridEventType.ReqeustSmallModePerformWheel
    };

    public ISecurityGrid SecurityGrid { get; set; }
    public bool IsNeedReverseNotify { get; set; } = true;
    public event GridNotifyHostEventHandler NotifyHostEvent;
    #endregion

    #region 构造函数

    public SmallWindowScrollMenu() : base("SecurityGrid.ScrollGrid", "")
    {
        InitializeTimer();
    }

    #endregion

    #region 强制实现的虚方法

    /// <summary>
    /// 判断是否应该显示菜单项
    /// </summary>
    protected override bool ShouldShowMenuItem()
    {
        // 只在小窗口时显示
        return _isMiniPattern;
    }

    /// <summary>
    /// 执行菜单动作
    /// </summary>
    protected override async Task ExecuteActionAsync()
    {
        // The new state is the inverse of IsChecked, which the opening handler synced with the
        // stored Scolling value. The bool is saved as its ToString text, which bool.TryParse in
        // IsMiniScrollingEnabled reads back.
        var newState = !IsChecked;

        // 保存配置
        SmallWindowConfig.Instance.SetValue(ConfigureKeys.Scolling, newState.ToString());

        // 控制计时器
        var hasSpeed = double.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.Speed), out var speed) && speed > 0;

        if (newState && hasSpeed)
        {
            // Speed is stored in seconds, so 2.5 gives an interval of 2500 ms. If the stored value
            // fails to parse or is not positive, the timer is not started, since System.Timers.Timer
            // rejects an interval of zero or less with an exception.
            _wheelTimer.Interval = speed * 1000;
            _wheelTimer.Start();
        }
        else
        {
            _wheelTimer.Stop();
        }

        await Task.CompletedTask;
    }

    #endregion

    #region 重载方法：事件区域（PaintGridBaseComponent部分）

    public override void OnSecurityGridMenuOpening(List<Security> selectedSecurities, Block block, bool isInHeaderArea)
    {
        // The check mark is refreshed after the base handler on every opening. It shows the stored
        // Scolling value, or checked when none is stored.
        base.OnSecurityGridMenuOpening(selectedSecurities, block, isInHeaderArea);

        // 同步复选框状态
        IsChecked = IsMiniScrollingEnabled();
    }

    #endregion

    #region 私有成员

    /// <summary>
    /// 初始化定时器
    /// </summary>
    private void InitializeTimer()
    {
        // AutoReset keeps its default of true, so once started the timer raises Elapsed every
        // Interval until stopped.
        _wheelTimer = new Timer();
        _wheelTimer.Elapsed += OnWheelTimerElapsed;
    }

    /// <summary>
    /// 定时器事件处理
    /// </summary>
    private void OnWheelTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed runs on a thread-pool thread, so the work is queued onto the component's
        // dispatcher at ApplicationIdle priority. The returned operation is not awaited.
        _ = Dispatcher.InvokeAsync(() =>
        {
            // The synthetic event has timestamp 0 and a wheel delta of -1, the WPF sign for
            // rolling toward the user, which scrolls down. It goes to the host as a
            // PreviewMouseWheel event with IsChecked false.
            var wheelArgs = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, -1)
            {
                RoutedEvent = Mouse.PreviewMouseWheelEvent
            };
            NotifyHostEvent?.Invoke(PaintGridEventType.ReqeustSmallModePerformWheel, sender,
                new GridMouseWheelArgs(wheelArgs, false));
        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    #endregion

    #region 重载方法：事件区域（PaintGridBaseComponent部分）

    public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
    {
        // The same event type is used in both directions. On the way in, its IsChecked flag tells
        // whether the grid is in small-window mode.
        if (type != PaintGridEventType.ReqeustSmallModePerformWheel)
            return;

        if (e is GridMouseWheelArgs args)
        {
            _isMiniPattern = args.IsChecked;

            // Leaving small-window mode always stops the timer, whatever the stored setting.
            if (!_isMiniPattern)
            {
                _wheelTimer.Stop();
                return;
            }

            // 根据当前菜单状态控制计时器
            if (IsMiniScrollingEnabled()
                && double.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.Speed), out var speed)
                && speed > 0)
            {
                // Entering the mode starts the timer only when scrolling is enabled and Speed
                // parses to a positive number. Otherwise the timer keeps its current state.
                _wheelTimer.Interval = speed * 1000;
                _wheelTimer.Start();
            }
        }
    }

    #endregion

    #region 获取数据

    /// <summary>
    /// 检查小窗口滚动是否启用
    /// </summary>
    private static bool IsMiniScrollingEnabled()
    {
        // A missing or unparsable Scolling value counts as enabled, so scrolling stays on until
        // "False" is stored.
        if (bool.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.Scolling), out var enabled))
            return enabled;

        return true; // 默认启用
    }

    #endregion

    #region 清理与释放资源

    /// <summary>
    /// 移除组件
    /// </summary>
    public void RemoveComponent()
    {
        // The null check makes a second call, for example from Dispose after RemoveComponent, do
        // nothing.
        if (_wheelTimer != null)
        {
            _wheelTimer.Stop();
            _wheelTimer.Elapsed -= OnWheelTimerElapsed;
            _wheelTimer.Dispose();
            _wheelTimer = null;
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Dispose()
    {
        RemoveComponent();
        GC.SuppressFinalize(this);
    }

    #endregion
}
