using System;

namespace Weldalio.Sdk;

/// <summary>
/// 小图多趋势正整数变化事件Args
/// </summary>
public class MultiTrendCountChangedEventArgs : EventArgs
{
    /// <summary>
    /// 发送小图多趋势设置变化的窗口ID
    /// </summary>
    public string WindowId { get; }

    /// <summary>
    /// 小图多趋势最新值
    /// </summary>
    public double NewValue { get; }
    /// <summary>
    /// Period key the change was made for; it is empty when the caller passed none, so handlers
    /// must not rely on it to pick a group.
    /// </summary>
    public string PeriodKey { get; }

    /// <summary>
    /// 构造函数初始化多趋势正整数变化事件Args
    /// </summary>
    /// <param name="windowId">发送小图多趋势设置变化的窗口ID</param>
    /// <param name="newValue">小图多趋势最新值</param>
    public MultiTrendCountChangedEventArgs(string windowId, double newValue, string periodKey = "")
    {
        WindowId = windowId;
        NewValue = newValue;
        PeriodKey = periodKey;
    }
}
